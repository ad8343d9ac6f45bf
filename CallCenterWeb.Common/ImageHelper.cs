/*
 * Resizes image files on disk and writes the result to a new file with GDI+. SmallPic scales to a
 * height and keeps the aspect ratio, SmallPicBig stretches to an exact size, and the THUMB_
 * methods only forward to them. CreateThumb writes a width-bounded thumbnail next to the source
 * and centres images narrower than the target.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace CallCenterWeb.Common
{
    /// <summary>
    /// Summary description for ImageHelper.
    /// </summary>
    public class ImageHelper
    {
        /// <summary>
        /// 等比缩放画布-改变图片尺寸大小（按给定高度）
        /// </summary>
        /// <param name="strOldPic"></param>
        /// <param name="strNewPic"></param>
        /// <param name="intHeight"></param>
        public void SmallPic(string strOldPic, string strNewPic, int intHeight)
        {
            Bitmap bit = new Bitmap(strOldPic);
            // Width follows the aspect ratio with integer division, e.g. 800x600 scaled to height
            // 300 gives width 400.
            int intNewWidth = bit.Width * intHeight / bit.Height;
            // Constructor failures here or in the Bitmap above propagate, because they run before
            // the try block.
            Bitmap thumb = new Bitmap(bit, intNewWidth, intHeight);
            try
            {
                // Errors while saving are swallowed, so a caller cannot tell whether the file was
                // written.
                thumb.Save(strNewPic);
                bit.Dispose();
                thumb.Dispose();
            }
            catch
            {
            }
            finally
            { bit.Dispose(); thumb.Dispose(); }

            }

        /// <summary>
        /// 等比缩放画布-改变图片尺寸大小（按给定高度）
        /// </summary>
        /// <param name="old"></param>
        /// <param name="news"></param>
        /// <param name="size">长度</param>
        public void THUMB_IMAGES(string old, string news, int size)
        {
            SmallPic(old, news, size);
        }


        /// <summary>
        /// 画布缩放-改变图片尺寸大小（按给定宽高）
        /// </summary>
        /// <param name="strOldPic"></param>
        /// <param name="strNewPic"></param>
        /// <param name="intWidth"></param>
        /// <param name="intHeight"></param>
        public void SmallPicBig(string strOldPic, string strNewPic, int intWidth, int intHeight)
        {
            Bitmap bit = new Bitmap(strOldPic);
            // Stretches to exactly intWidth by intHeight without keeping the aspect ratio.
            Bitmap thumb = new Bitmap(bit, intWidth, intHeight);
            try
            {
                thumb.Save(strNewPic);
                bit.Dispose();
                thumb.Dispose();
            }
            catch
            {
            }
            finally
            { bit.Dispose(); thumb.Dispose(); }
        }


        /// <summary>
        /// 画布缩放-改变图片尺寸大小（按给定宽高）
        /// </summary>
        /// <param name="old"></param>
        /// <param name="news"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void THUMB_IMAGESBig(string old, string news, int width, int height)
        {
            SmallPicBig(old, news, width, height);
        }


        /// <summary>
        /// 生成缩略图-居中
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="thumbWidth"></param>
        public void CreateThumb(string filename, int thumbWidth)
        {
            // The thumbnail is written next to the source with ".thumb.jpg" appended, e.g. "a.png"
            // gives "a.png.thumb.jpg".
            string newImage = filename + ".thumb.jpg";
            Image image = Image.FromFile(filename);

            int originalWidth = image.Width;
            int originalHeight = image.Height;

            Bitmap bitmap;
            // Height keeps the aspect ratio and is rounded down, e.g. 1000x500 at width 200 gives
            // 100; decimal math avoids int overflow in the product.
            int thumbHeight = Convert.ToInt32(Math.Floor(Convert.ToDecimal(thumbWidth) * Convert.ToDecimal(originalHeight) / Convert.ToDecimal(originalWidth)));
            // Only wider images are scaled down; images no wider than thumbWidth keep their size
            // on a canvas thumbWidth wide.
            if (originalWidth > thumbWidth)
            {
                bitmap = new Bitmap(thumbWidth, thumbHeight);
            }
            else
            {
                bitmap = new Bitmap(thumbWidth, originalHeight);
            }



            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.High;

            if (originalWidth > thumbWidth)
            {
                Rectangle rectangle = new Rectangle(0, 0, thumbWidth, thumbHeight);
                graphics.DrawImage(image, rectangle, 0, 0, originalWidth, originalHeight, GraphicsUnit.Pixel);
            }
            else
            {
                // Centres the unscaled image horizontally, e.g. 100 pixels wide on a 200-pixel
                // canvas starts at x = 50, leaving the sides transparent.
                Rectangle rectangle = new Rectangle((thumbWidth - originalWidth) / 2, 0, originalWidth, originalHeight);
                graphics.DrawImage(image, rectangle, 0, 0, originalWidth, originalHeight, GraphicsUnit.Pixel);
            }
            graphics.Dispose();
            bitmap.Save(newImage);
            bitmap.Dispose();
            image.Dispose();

        }
    }
}
