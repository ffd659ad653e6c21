/*
 * Adds a watermark picture onto images with System.Drawing, either rewriting a file on disk or
 * returning new bytes. The two AddImagePath overloads read the picture from a mapped path into
 * memory and skip pictures under 90×26 pixels. Otherwise they redraw it onto a fresh bitmap,
 * overlay the watermark file through a colour remap and save back to the same path.
 * AddImageSignPic works on a byte array instead. It places the watermark on a 3×3 grid with a
 * scaled alpha and encodes the result to a new array, with an optional JPEG quality. All three
 * share GetImgFormat to turn a file extension into an ImageFormat.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
namespace Common
{
	/// <summary>
	/// 图片水印处理类
	/// </summary>
	public class WaterMark
	{
		/// <summary>
		/// 获取图片格式
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		internal static ImageFormat GetImgFormat(string format)
        {
			// The match is case-insensitive through ToLower, so "PNG" gives Png, while any text
			// outside the three cases, such as "jpg" or "jpeg", falls to the Jpeg default.
			switch (format.ToLower())
			{
				case "bmp":
					return ImageFormat.Bmp;
				case "png":
					return ImageFormat.Png;
				case "gif":
					return ImageFormat.Gif;
				default:
					return ImageFormat.Jpeg;
            }
        }

		#region 加图片水印
		/// <summary>
		/// 加图片水印（保存到原文件）
		/// </summary>
		/// <param name="path">原文件路径</param>
		/// <param name="wmfile">水印图片路径（一律按JPG格式处理）</param>
		/// <param name="format">水印位置格式（"topLeft":左上;"topRight":右上;"bottomLeft":左下;"bottomRight":右下;"center":中间）</param>
		/// <param name="opacity">水印透明度（0-1,值越大越不透明）</param>
		public bool AddImagePath(string path, string wmfile, string format,double opacity)
		{
			//判断原图文件是否存在
			if (!File.Exists(Utils.GetMapPath(path)))
			{
				// A missing source file returns false without touching anything; a call that runs
				// to the end returns true.
				return false;
			}
			// The picture is read into memory, so the file is not held open and the result can be
			// saved over it.
			Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(Utils.GetMapPath(path))));
			//是否加水印开关（省去图片太小不适合加水印的情况）
			bool IsWatermark = false;

			//如果图片大小合适则加水印
			if (image.Width >= 90 && image.Height >= 26)
				IsWatermark = true;

			// Pictures below 90 pixels wide or 26 high skip all drawing below and are left on disk
			// as they were.
			if (IsWatermark)
			{
				/* 如果使用原始图片画GDI+图片, 原始图片将被锁死,
				 * 不能保存为其他文件, 也不能删除, 必须在 Dispose() 之后才可以！
				 * 为了避免锁死, 所以新建一个图片来画GDI+图片.
				 */
				//新建一个和原始图片一样的图片来画GDI+图片
				Image img = new Bitmap(image.Width, image.Height);
				Graphics g = Graphics.FromImage(img);
				//设置质量
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				//第一次合并
				ImageAttributes imgAttributes = new ImageAttributes();
				ColorMap colorMap = new ColorMap();
				// The remap turns the opaque colour (254,254,254) into fully transparent white, so
				// pixels of exactly that value drop out when drawn through these attributes.
				colorMap.OldColor = System.Drawing.Color.FromArgb(255, 254, 254, 254);
				colorMap.NewColor = System.Drawing.Color.FromArgb(0, 255, 255, 255);
				ColorMap[] remapTable = { colorMap };
				imgAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);
				// First pass: the picture is copied pixel for pixel onto img through the remap
				// only.
				g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttributes);
				//设置透明
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix00 = 1.0F;
				matrix.Matrix11 = 1.0F;
				matrix.Matrix22 = 1.0F;
				// Matrix33 multiplies each pixel's alpha, so opacity 0.5 turns an opaque alpha of
				// 255 into about 128; the other diagonal entries keep red, green and blue
				// unchanged.
				matrix.Matrix33 = (float)opacity;
				matrix.Matrix44 = 1.0F;
				imgAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				// Second pass draws the picture again over the first, now through attributes
				// carrying both the remap and the alpha scale, so the result blends the two
				// layers.
				g.DrawImage(image, new Rectangle(0, 0, img.Width, img.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttributes);
				//新建一个Image对象
				Image watermark = new Bitmap(wmfile);
				//将Image转换换图片格式并从原始图片的位置复制部分图像到位图图像的一个矩形中
				Graphics wg = Graphics.FromImage(watermark);
				//二次合并
				ImageAttributes wimgAttributes = new ImageAttributes();
				ColorMap wcolorMap = new ColorMap();
				wcolorMap.OldColor = System.Drawing.Color.FromArgb(255, 254, 254, 254);
				wcolorMap.NewColor = System.Drawing.Color.FromArgb(0, 255, 255, 255);
				ColorMap[] wremapTable = { wcolorMap };
                wimgAttributes.SetRemapTable(wremapTable, ColorAdjustType.Bitmap);
				// The watermark bitmap is drawn onto itself through its own remap attributes
				// before it is laid on the picture.
				wg.DrawImage(watermark, new Rectangle(0, 0, watermark.Width, watermark.Height), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, wimgAttributes);
				//虚化变量
				UInt16 wNum = (UInt16)
				(
				(watermark.Width - watermark.Width * 1 / 1) * 3 / 1
				);
				// For any size, Width - Width*1/1 is 0, so wNum and wHum are both 0 and the
				// watermark keeps its full size in the destination rectangle.
				UInt16 wHum = (UInt16)
				(
				(watermark.Height - watermark.Height * 1 / 1) * 3 / 1
				);
				// The watermark is drawn at its full size at the corner or centre that format names;
				// any other value keeps the top-left.
				int x = 0, y = 0;
				// For an 800×600 picture and a 200×100 watermark, "bottomRight" gives x = 600, y =
				// 500, and "center" gives x = 300, y = 250.
				if (format == "topRight" || format == "bottomRight")
					x = img.Width - watermark.Width;
				if (format == "bottomLeft" || format == "bottomRight")
					y = img.Height - watermark.Height;
				if (format == "center")
				{
					x = (img.Width - watermark.Width) / 2;
					y = (img.Height - watermark.Height) / 2;
				}
				// wimgAttributes hold only the remap, so the opacity scale applies to the
				// picture's second layer and not to the watermark.
				g.DrawImage(watermark, new Rectangle(x, y, watermark.Width - wNum, watermark.Height - wHum), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, wimgAttributes);
				//保存图片到服务器路径上
				img.Save(Utils.GetMapPath(path), GetImgFormat(Path.GetExtension(path).Trim('.')));
				// Disposal releases the GDI+ handles.
				if (img != null)
					img.Dispose();
				if (image != null)
					image.Dispose();
				//释放图片文件占用的内存
				g.Dispose();
				wg.Dispose();
				watermark.Dispose();
				imgAttributes.Dispose();
				wimgAttributes.Dispose();
			}
			// A picture too small for the watermark is released here.
			image.Dispose();

			// True is returned whether or not the picture was large enough to be marked.
			return true;
		}

		#region 加图片水印,另存为其他文件
		/// <summary>
		/// 加图片水印,另存为其他文件
		/// </summary>
		/// <param name="path">原文件路径</param>
		/// <param name="wmfile">水印图片路径</param>
		/// <param name="opacity">水印透明度（0-1,值越大越不透明）</param>
		public bool AddImagePath(string path, string wmfile, double opacity)
		{
			// The picture is read into memory, so the file is not locked and the result can be
			// saved to the same path.
			System.Drawing.Image timg = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(Utils.GetMapPath(path))));
			//是否加水印开关（省去图片太小不适合加水印的情况）
			bool IsWatermark = false;

			//如果图片大小合适则加水印
			if (timg.Width >= 90 && timg.Height >= 26)
				IsWatermark = true;

			if (IsWatermark)
			{
				System.Drawing.Image img = new Bitmap(timg.Width, timg.Height);
				System.Drawing.Graphics g = Graphics.FromImage(img);
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				//第一次合并
				ImageAttributes imgAttributes = new ImageAttributes();
				ColorMap colorMap = new ColorMap();
				colorMap.OldColor = System.Drawing.Color.FromArgb(255, 254, 254, 254);
				colorMap.NewColor = System.Drawing.Color.FromArgb(0, 255, 255, 255);
				ColorMap[] remapTable = { colorMap };
				imgAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);
				g.DrawImage(timg, new Rectangle(0, 0, timg.Width, timg.Height), 0, 0, timg.Width, timg.Height, GraphicsUnit.Pixel, imgAttributes);
				//设置透明
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix00 = 1.0F;
				matrix.Matrix11 = 1.0F;
				matrix.Matrix22 = 1.0F;
				matrix.Matrix33 = (float)opacity;
				matrix.Matrix44 = 1.0F;
				imgAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				g.DrawImage(timg, new Rectangle(0, 0, img.Width, img.Height), 0, 0, timg.Width, timg.Height, GraphicsUnit.Pixel, imgAttributes);
				//新建一个Image对象
				System.Drawing.Image watermark = new System.Drawing.Bitmap(wmfile);
				//将Image转换换图片格式并从原始图片的位置复制部分图像到位图图像的一个矩形中
				System.Drawing.Graphics wg = System.Drawing.Graphics.FromImage(watermark);
				//二次合并
				ImageAttributes wimgAttributes = new ImageAttributes();
				ColorMap wcolorMap = new ColorMap();
				wcolorMap.OldColor = System.Drawing.Color.FromArgb(255, 254, 254, 254);
				wcolorMap.NewColor = System.Drawing.Color.FromArgb(0, 255, 255, 255);
				ColorMap[] wremapTable = { wcolorMap };
                wimgAttributes.SetRemapTable(wremapTable, ColorAdjustType.Bitmap);
				wg.DrawImage(watermark, new Rectangle(0, 0, watermark.Width, watermark.Height), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, wimgAttributes);
                //虚化变量
                UInt16 wNum = (UInt16)(
				(watermark.Width - watermark.Width * 1 / 1) * 3 / 1
				);
				UInt16 wHum = (UInt16)(
				(watermark.Height - watermark.Height * 1 / 1) * 3 / 1
				);
				// With no position parameter, this overload places the watermark at the top-left
				// corner at full size, since wNum and wHum are 0 here as well.
				g.DrawImage(watermark, new Rectangle(0, 0, watermark.Width - wNum, watermark.Height - wHum), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, wimgAttributes);

				//保存图片到服务器路径上
				timg.Dispose();
				// The file extension picks the format, as GetImgFormat maps it.
				img.Save(Utils.GetMapPath(path), GetImgFormat(Path.GetExtension(path).Trim('.')));
				if (img != null)
					img.Dispose();
				if (timg != null)
					timg.Dispose();
				//释放图片文件占用的内存
				g.Dispose();
				wg.Dispose();
				watermark.Dispose();
				imgAttributes.Dispose();
				wimgAttributes.Dispose();
			}
			// A picture too small for the watermark is released here.
			timg.Dispose();

			// True is returned in every finishing case, including pictures too small to mark.
			return true;
		}
		#endregion
		#endregion

		#region 加图片水印（字节）
		/// <summary>
		/// 给图片加图片水印，返回新图片的字节；原图比水印小（宽或高）或水印文件不存在时原样返回
		/// </summary>
		/// <param name="imageData">原图</param>
		/// <param name="fileExt">扩展名，决定输出格式（见GetImgFormat）</param>
		/// <param name="watermarkFile">水印图片路径（网站根目录下）</param>
		/// <param name="position">水印位置 1-9：1左上 2中上 3右上 4左中 5正中 6右中 7左下 8中下 9右下（其他值按右下）</param>
		/// <param name="quality">JPG质量 1-100（其他值用默认质量）</param>
		/// <param name="transparency">水印透明度 1-10，10为不透明（其他值按不透明）</param>
		public static byte[] AddImageSignPic(byte[] imageData, string fileExt, string watermarkFile, int position, int quality, int transparency)
		{
			// The watermark path is mapped through Utils.GetMapPath, and if no file is there the
			// input array itself is returned unchanged.
			string wmfile = Utils.GetMapPath(watermarkFile);
			if (!File.Exists(wmfile))
			{
				return imageData;
			}
			// Image.FromStream needs its stream for the image's lifetime, so input stays open
			// through the nested using blocks until the result is encoded.
			using (MemoryStream input = new MemoryStream(imageData))
			using (Image image = Image.FromStream(input))
			using (Image watermark = new Bitmap(wmfile))
			{
				// A watermark wider or taller than the picture returns the original array, so a
				// 300×200 picture with a 400×100 watermark comes back untouched.
				if (image.Width < watermark.Width || image.Height < watermark.Height)
				{
					return imageData;
				}
				// As in AddImagePath, the picture is drawn onto a new bitmap, so indexed formats
				// such as GIF can be drawn on as well.
				using (Bitmap img = new Bitmap(image.Width, image.Height))
				{
					using (Graphics g = Graphics.FromImage(img))
					using (ImageAttributes wimgAttributes = new ImageAttributes())
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
						g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
						g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
						// The picture is copied with no attributes; only the watermark is remapped
						// and faded.
						g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);

						// The watermark's near-white background drops out and its alpha is scaled,
						// as in AddImagePath.
						ColorMap wcolorMap = new ColorMap();
						wcolorMap.OldColor = System.Drawing.Color.FromArgb(255, 254, 254, 254);
						wcolorMap.NewColor = System.Drawing.Color.FromArgb(0, 255, 255, 255);
						ColorMap[] wremapTable = { wcolorMap };
						wimgAttributes.SetRemapTable(wremapTable, ColorAdjustType.Bitmap);
						ColorMatrix matrix = new ColorMatrix();
						matrix.Matrix00 = 1.0F;
						matrix.Matrix11 = 1.0F;
						matrix.Matrix22 = 1.0F;
						// Transparency 1 to 10 maps to an alpha scale of 0.1 to 1.0, so 7 gives
						// 0.7; 0 or 11 fall back to 1.0, fully opaque.
						matrix.Matrix33 = transparency >= 1 && transparency <= 10 ? transparency / 10.0F : 1.0F;
						matrix.Matrix44 = 1.0F;
						wimgAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

						// Positions 1 to 9 read row by row: column = (p-1)%3 and row = (p-1)/3, so
						// 6 gives column 2, row 1; an out-of-range value picks column 2, row 2,
						// the bottom-right.
						int column = position >= 1 && position <= 9 ? (position - 1) % 3 : 2;
						int row = position >= 1 && position <= 9 ? (position - 1) / 3 : 2;
						// Each column or row step is half the free space: with an 800×600 picture,
						// a 200×100 watermark and position 6, x = 600*2/2 = 600 and y = 500*1/2 =
						// 250.
						int x = (image.Width - watermark.Width) * column / 2;
						int y = (image.Height - watermark.Height) * row / 2;
						g.DrawImage(watermark, new Rectangle(x, y, watermark.Width, watermark.Height), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel, wimgAttributes);
					}

					using (MemoryStream output = new MemoryStream())
					{
						ImageFormat format = GetImgFormat(fileExt);
						ImageCodecInfo jpegCodec = null;
						// The loop keeps the last encoder whose FormatID is JPEG, and jpegCodec
						// stays null if none is installed.
						foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
						{
							if (codec.FormatID == ImageFormat.Jpeg.Guid)
							{
								jpegCodec = codec;
							}
						}
						// Quality applies only when the extension maps to JPEG and quality is 1 to
						// 100; a "png" extension with quality 80 still takes the plain Save below.
						if (format.Equals(ImageFormat.Jpeg) && jpegCodec != null && quality >= 1 && quality <= 100)
						{
							using (EncoderParameters parameters = new EncoderParameters(1))
							{
								parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
								img.Save(output, jpegCodec, parameters);
							}
						}
						else
						{
							img.Save(output, format);
						}
						// ToArray copies the encoded bytes out before the using blocks dispose the
						// stream and bitmaps.
						return output.ToArray();
					}
				}
			}
		}
		#endregion
	}
}
