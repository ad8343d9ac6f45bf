using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using CallCenterApi.Common;

namespace CallCenter.Tests
{
    public class Prize
    {
        public string Name;
        public int Odds;
    }

    public class ApiCommonTests
    {
        private const string Key = "1234567890abcdef";

        [Fact]
        public void AesMatchesEcbPkcs7AndRestoresPlusTurnedIntoSpace()
        {
            string cipher = CommonHelper.EncryptAES("test0", Key);
            Assert.Equal("gdDHM+eNcRR9NmnLpBZD0w==", cipher);
            Assert.Equal("test0", CommonHelper.DecryptAES(cipher.Replace("+", " "), Key));
            Assert.Equal("中文 text", CommonHelper.DecryptAES(CommonHelper.EncryptAES("中文 text", Key), Key));
            Assert.Equal("", CommonHelper.DecryptAES("", Key));
            Assert.Equal("", CommonHelper.DecryptAES(null, Key));
        }

        [Fact]
        public void Md5IsLowerHex()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CommonHelper.MD5("abc"));
        }

        [Fact]
        public void EscapeAndConversions()
        {
            Assert.Equal("a%20b%26c%u4E2D@*_+-./", CommonHelper.escape("a b&c中@*_+-./"));
            Assert.Equal("a b&c中 %zz", CommonHelper.unescape("a%20b%26c%u4E2D %zz"));
            Assert.Equal("", CommonHelper.escape(null));
            Assert.Equal("", CommonHelper.toString(null));
            Assert.Equal(42, CommonHelper.ToInt32("42"));
            Assert.Equal(0, CommonHelper.ToInt32("4x2"));
            Assert.Equal(5000000000L, CommonHelper.ToInt64("5000000000"));
            Assert.Equal(0L, CommonHelper.ToInt64(null));
        }

        [Fact]
        public void PrizeOddsPaysOnlyWhenThePoolCan()
        {
            decimal[] odds = CommonHelper.ToDecimalArray(new[] { "2", "3.5" });
            Assert.Equal(new[] { 2m, 3.5m }, odds);
            decimal[] ratios = { 1m, 1m };

            decimal[] won = CommonHelper.PrizeOdds(10m, 1000m, odds, ratios);
            Assert.Equal(odds[(int)won[0]], won[1]);
            Assert.InRange(won[2], 1m, 1000m);

            decimal[] poor = CommonHelper.PrizeOdds(10m, 19m, odds, ratios);
            Assert.Equal(0m, poor[1]);
            Assert.Equal(0m, poor[2]);

            // requests draw at the same time: the shared random numbers must stay random
            Parallel.For(0, 4, t => { for (int i = 0; i < 1500000; i++) CommonHelper.PrizeOdds(10m, 1000m, odds, ratios); });
            Assert.True(Enumerable.Range(0, 100).Select(i => CommonHelper.PrizeOdds(10m, 1000m, odds, ratios)[2]).Distinct().Count() > 1);
        }

        [Fact]
        public void UnixTimeStampsRoundTrip()
        {
            DateTime day2 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 2));
            Assert.Equal("86400", CommonHelper.GetTimeString(day2));
            DateTime now = new DateTime(2026, 12, 13, 10, 20, 30);
            Assert.Equal(now, CommonHelper.GetStringTime(CommonHelper.GetTimeString(now)));
        }

        private static DataTable Users()
        {
            DataTable dt = new DataTable("users");
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add(1, "a\"b");
            dt.Rows.Add(DBNull.Value, "c");
            return dt;
        }

        [Fact]
        public void JsonText()
        {
            Assert.Equal("\"it\\u0027s \\\"x\\\"\\n\"", JsonHelper.SerializeQuoteString("it's \"x\"\n"));
            Assert.Equal("[{\"id\":1,\"name\":\"a\\\"b\"},{\"id\":null,\"name\":\"c\"}]", JsonHelper.DataTableToJson(Users()).ToString());
            DataSet ds = new DataSet();
            ds.Tables.Add(Users());
            ds.Tables.Add(new DataTable());
            Assert.Equal("[[{\"id\":1,\"name\":\"a\\\"b\"},{\"id\":null,\"name\":\"c\"}],[]]", JsonHelper.DataSetToJson(ds).ToString());
            Assert.Equal("[{\"result\":\"1\",\"msg\":\"ok\"}]", JsonHelper.StringToJson("result:1,msg:ok").ToString());
            Assert.Equal("[[{\"a\":1}],[{\"b\":2}]]", JsonHelper.JsonSplice("[[{\"a\":1}]]", "[{\"b\":2}]").ToString());
            Assert.Equal("[{\"Name\":\"x\",\"Odds\":2}]", new JsonHelper().ListTOJson(new List<Prize> { new Prize { Name = "x", Odds = 2 } }));
        }

        [Fact]
        public void XmlText()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(Users());
            ds.Tables.Add(new DataTable());
            const string head = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            string rows = "<NewTable0><ID>1</ID><Name>a\"b</Name></NewTable0><NewTable0><ID></ID><Name>c</Name></NewTable0>";
            Assert.Equal(head + "<NewDataSet>" + rows + "</NewDataSet>", XmlFormatHelper.DataSetToXml(ds));
            Assert.Equal(head + "<NewDataSet>" + rows + "<NewTable1><tablerows>0</tablerows></NewTable1></NewDataSet>", XmlFormatHelper.DataSetToXmlTable(ds));
            Assert.Equal(head + "<Root>\r\n<result>1</result>\r\n</Root>", XmlFormatHelper.StringToXml("result:1"));
            Assert.Contains("<Name>x</Name><Odds>2</Odds>", XmlFormatHelper.ToXml(new Prize { Name = "x", Odds = 2 }));

            DataTable update = new DataTable();
            update.Columns.Add("update_time");
            update.Rows.Add("2026-12-13");
            DataSet api = new DataSet();
            api.Tables.Add(update);
            api.Tables.Add(Users());
            string xml = XmlFormatHelper.ApiGetDataSetToXml(api);
            Assert.Contains("<update_time><![CDATA[2026-12-13]]></update_time><items><item><ID><![CDATA[1]]></ID>", xml);
            Assert.EndsWith("<item><ID><![CDATA[]]></ID><Name><![CDATA[c]]></Name></item></items></document>", xml);
        }
    }
}
