// The library's example: one request to the site, with the cookies uid and passtoken given on the
// command line, asks the API (the stand-in in stubs/CallCenterApi) whether that user is logged in.
using System;
using CallCenterWeb.Common;

namespace CallCenter.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: mono Example.exe UID PASSTOKEN");
                return;
            }
            SiteRequest.Begin("", "uid=" + CommonHelper.escape(args[0]) + "; passtoken=" + CommonHelper.escape(args[1]));
            Console.WriteLine(CommonHelper.CheckLogin("", "") ? "logged in" : "not logged in");
        }
    }
}
