/*
 * Produces resized or cropped copies of an image held as bytes, encoded in the format that
 * WaterMark.GetImgFormat picks for the extension. Both public methods decode the image with GDI+
 * and work out a target size, using FitSize whenever the aspect ratio must be kept. They then pass
 * the source rectangle and that size to Draw, which renders and encodes the result.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Common
{
    /// <summary>
    /// 缩略图
    /// </summary>
    public class Thumbnail
    {
        /// <summary>
        /// 生成缩略图。mode为"FITZOOM"时按比例缩小到maxWidth×maxHeight以内（不放大，
        /// 本来就在框内的图片原样返回）；其他mode拉伸为maxWidth×maxHeight
        /// </summary>
        /// <param name="imageData">原图</param>
        /// <param name="fileExt">扩展名（jpg、png、gif、bmp…），决定输出格式</param>
        public static byte[] MakeThumbnailImage(byte[] imageData, string fileExt, int maxWidth, int maxHeight, string mode)
        {
            using (MemoryStream input = new MemoryStream(imageData))
            using (Image image = Image.FromStream(input))
            {
                int width = maxWidth;
                int height = maxHeight;
                if (string.Equals(mode, "FITZOOM", StringComparison.OrdinalIgnoreCase))
                {
                    if (image.Width <= maxWidth && image.Height <= maxHeight)
                    {
                        // Returning the input bytes skips re-encoding, so the result keeps its
                        // original format even if fileExt names a different one.
                        return imageData;
                    }
                    Size size = FitSize(image.Width, image.Height, maxWidth, maxHeight);
                    width = size.Width;
                    height = size.Height;
                }
                // Any mode other than FITZOOM, including null, stretches the whole image to
                // exactly maxWidth×maxHeight regardless of its aspect ratio.
                return Draw(image, new Rectangle(0, 0, image.Width, image.Height), width, height, fileExt);
            }
        }

        /// <summary>
        /// 裁剪：取原图中 (X, Y) 起、cropWidth×cropHeight 的区域（超出原图的部分截掉），
        /// 再按比例缩小到maxWidth×maxHeight以内（不放大）
        /// </summary>
        public static byte[] MakeThumbnailImage(byte[] imageData, string fileExt, int maxWidth, int maxHeight, int cropWidth, int cropHeight, int X, int Y)
        {
            using (MemoryStream input = new MemoryStream(imageData))
            using (Image image = Image.FromStream(input))
            {
                // The crop is trimmed to the image: a 300×300 request at (200, 200) on a 400×400
                // image becomes 200×200. A crop lying wholly outside the image leaves a 0×0 size,
                // and new Bitmap then throws ArgumentException.
                Rectangle crop = Rectangle.Intersect(new Rectangle(X, Y, cropWidth, cropHeight), new Rectangle(0, 0, image.Width, image.Height));
                int width = crop.Width;
                int height = crop.Height;
                if (width > maxWidth || height > maxHeight)
                {
                    Size size = FitSize(width, height, maxWidth, maxHeight);
                    width = size.Width;
                    height = size.Height;
                }
                return Draw(image, crop, width, height, fileExt);
            }
        }

        private static Size FitSize(int width, int height, int maxWidth, int maxHeight)
        {
            // The smaller ratio wins so that both sides fit: 1600×900 into 400×400 gives a scale
            // of 0.25 and a size of 400×225. Math.Max keeps a very thin image at least 1 pixel on
            // each side.
            double scale = Math.Min((double)maxWidth / width, (double)maxHeight / height);
            return new Size(Math.Max(1, (int)Math.Round(width * scale)), Math.Max(1, (int)Math.Round(height * scale)));
        }

        private static byte[] Draw(Image image, Rectangle source, int width, int height, string fileExt)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.Clear(Color.Transparent);
                    // The source rectangle is in pixels of the original, so the chosen region is
                    // scaled to fill the whole width×height of the new bitmap.
                    g.DrawImage(image, new Rectangle(0, 0, width, height), source, GraphicsUnit.Pixel);
                }
                using (MemoryStream output = new MemoryStream())
                {
                    bitmap.Save(output, WaterMark.GetImgFormat(fileExt));
                    return output.ToArray();
                }
            }
        }
    }
}
