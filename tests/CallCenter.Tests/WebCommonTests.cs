using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using Xunit;
using CallCenterWeb.Common;

namespace CallCenter.Tests
{
    public class WebCommonTests
    {
        [Fact]
        public void ValidEmail()
        {
            Assert.True(CommonHelper.IsValidEmail("first.last@mail-host.example"));
            Assert.False(CommonHelper.IsValidEmail("no-at-sign.example"));
            Assert.False(CommonHelper.IsValidEmail("user@nodot"));
        }

        [Fact]
        public void Md5AndTime()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CommonHelper.MD5("abc"));
            double expected = Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            Assert.InRange(CommonHelper.getUnixTimestamp(), expected, expected + 2);
            DateTime now = new DateTime(2026, 12, 13, 10, 20, 30);
            Assert.Equal(now, CommonHelper.GetStringTime(CommonHelper.GetTimeString(now)));
        }

        [Fact]
        public void XmlStringToTable()
        {
            DataSet ds = CommonHelper.xmlstringToTable("<?xml version=\"1.0\"?><Root><result>1</result><msg>ok</msg></Root>");
            Assert.Equal("1", ds.Tables[0].Rows[0][0].ToString());
            Assert.Equal("ok", ds.Tables[0].Rows[0]["msg"].ToString());
            Assert.ThrowsAny<Exception>(() => CommonHelper.xmlstringToTable("<Root>"));
        }

        [Fact]
        public void ImagesAreResized()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string source = Path.Combine(dir, "source.png");
            using (Bitmap bitmap = new Bitmap(40, 20))
                bitmap.Save(source);
            ImageHelper helper = new ImageHelper();

            helper.THUMB_IMAGES(source, Path.Combine(dir, "small.png"), 10);
            helper.THUMB_IMAGESBig(source, Path.Combine(dir, "big.png"), 30, 30);
            helper.CreateThumb(source, 20);
            Assert.Equal(new Size(20, 10), SizeOf(Path.Combine(dir, "small.png")));
            Assert.Equal(new Size(30, 30), SizeOf(Path.Combine(dir, "big.png")));
            Assert.Equal(new Size(20, 10), SizeOf(source + ".thumb.jpg"));
            helper.CreateThumb(source, 80);
            Assert.Equal(new Size(80, 20), SizeOf(source + ".thumb.jpg"));
            Directory.Delete(dir, true);
        }

        private static Size SizeOf(string file)
        {
            using (Image image = Image.FromFile(file))
                return image.Size;
        }

        [Fact]
        public void JsonText()
        {
            DataTable dt = new DataTable("users");
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add(1, "it's");
            Assert.Equal("[{'id':1,'name':'it\\u0027s'}]", JsonHelper.DataTableToJson(dt, false).ToString());
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            Assert.Equal("[[{'id':1,'name':'it\\u0027s'}]]", JsonHelper.DataSetToJson(ds).ToString());
            Assert.Equal("\"a\\\\b\\t\"", JsonHelper.SerializeQuoteString("a\\b\t"));
            Assert.Equal("[{\"result\":\"1\"}]", JsonHelper.StringToJson("result:1").ToString());
            Assert.Equal("[[{\"a\":1}],[{\"b\":2}]]", JsonHelper.JsonSplice("[[{\"a\":1}]]", "[{\"b\":2}]").ToString());
            Assert.Equal("{\"Value\":[\"a\\\"b\\u005B1\\u005D&lt;&amp;\"]}", JsonHelper.ToJson("a\"b[1]<&\r\n"));
            Assert.Equal("{\"Value\":[\"x\",\"y\"]}", JsonHelper.ToJson(new ArrayList { "x", "y" }));
            Assert.Equal("{\"Value\":[]}", JsonHelper.ToJson(new ArrayList()));

            DataTable parsed = JsonHelper.JsonToDataTable("{users:[{id:\"1\",name:\"a\"},{id:\"2\",name:\"b，c\"}]}");
            Assert.Equal("users", parsed.TableName);
            Assert.Equal(2, parsed.Rows.Count);
            Assert.Equal("name", parsed.Columns[1].ColumnName);
            Assert.Equal("b,c", parsed.Rows[1]["name"]);
        }
    }
}
