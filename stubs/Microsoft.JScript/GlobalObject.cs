// Stand-in for Microsoft.JScript.dll (.NET Framework's JScript runtime), which neither Mono nor
// NuGet serves: only GlobalObject.escape and unescape, the two members this code calls, doing
// JavaScript's global escape() and unescape().
using System;
using System.Globalization;
using System.Text;

namespace Microsoft.JScript
{
    public class GlobalObject
    {
        private const string Unescaped = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789@*_+-./";

        public static string escape(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (Unescaped.IndexOf(c) != -1)
                    sb.Append(c);
                else if (c < 256)
                    sb.Append('%').Append(((int)c).ToString("X2"));
                else
                    sb.Append("%u").Append(((int)c).ToString("X4"));
            }
            return sb.ToString();
        }

        public static string unescape(string value)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                int code;
                if (value[i] == '%' && i + 6 <= value.Length && value[i + 1] == 'u'
                    && int.TryParse(value.Substring(i + 2, 4), NumberStyles.AllowHexSpecifier, null, out code))
                {
                    sb.Append((char)code);
                    i += 5;
                }
                else if (value[i] == '%' && i + 3 <= value.Length
                    && int.TryParse(value.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, null, out code))
                {
                    sb.Append((char)code);
                    i += 2;
                }
                else
                    sb.Append(value[i]);
            }
            return sb.ToString();
        }
    }
}
