/*
 * Loads, resizes, composes, converts and saves GDI+ images for WinForms and WPF callers. Loading
 * reads the whole source into a memory stream before decoding, and a failed load falls back to the
 * _Blank128 resource image. ResizeImage is the shared fit-inside-a-box step that
 * ResizeImageWithColorFill and CreateImageWithNewSize build on. AddTextWatermark draws its badge
 * through GetRoundedRectPath, while SaveImageTmp flattens transparency with FillImageWhithWhite
 * and picks a codec through GetEncoder before writing. Several methods swallow exceptions and
 * return the input image, a fallback or an empty string instead.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;

namespace NordeMex.Utilities
{
    public class ImageUtils
    {
        /// <summary>
        /// Frees the GDI bitmap handle returned by GetHbitmap, because such handles are unmanaged
        /// and the garbage collector does not release them.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ConvertImageSource(System.Drawing.Bitmap bitmap)
        {
            // Each call creates a GDI bitmap handle that is released once the conversion is done.
            IntPtr hBitmap = bitmap.GetHbitmap();
            ImageSource imageSource;
            try
            {
                // Int32Rect.Empty takes the whole bitmap, and empty size options keep its pixel
                // dimensions. No palette handle is passed.
                imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
            return imageSource;
        }
        /// <summary>
        /// A null input gives a null result instead of the exception GetHbitmap would raise on a
        /// null bitmap.
        /// </summary>
        public static System.Windows.Media.ImageSource BitmapToImageSource(System.Drawing.Bitmap image)
        {
            if (image != null)
            {
                return ConvertImageSource(image);
            }
            return null;
        }
        /// <summary>
        /// Downloads the URL with a GET request and decodes the body. Any exception, including an
        /// error status that makes GetResponse throw, yields the _Blank128 resource. A null
        /// response stream leaves the result null.
        /// </summary>
        public static System.Drawing.Image GetImageFromUrl(string fileURL)
        {
            System.Drawing.Image img = null;
            Stream stream = null;
            System.Net.HttpWebResponse res = null;
            try
            {
                // Open a connection
                System.Net.HttpWebRequest HttpWRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(fileURL);
                // Request response:
                HttpWRequest.AllowWriteStreamBuffering = true;
                res = (System.Net.HttpWebResponse)HttpWRequest.GetResponse();

                // Get the data stream that is associated with the specified url.
                if ((stream = res.GetResponseStream()) != null)
                {
                    // The response is copied to a memory stream that stays alive with the image,
                    // since GDI+ may need the source stream for the image's lifetime and the
                    // response stream is closed in the finally block below.
                    MemoryStream ms = new MemoryStream();
                    stream.CopyTo(ms);
                    ms.Position = 0;
                    img = new System.Drawing.Bitmap(ms);
                }
            }
            catch
            {
                img = NordeMex.Utilities.Properties.Resources._Blank128;
            }
            finally
            {
                // Close the stream object
                if (stream != null)
                {
                    stream.Close();
                }
                //Close the response object
                if (res != null)
                {
                    res.Close();
                }
            }


            return img;
        }
        /// <summary>
        /// Opens the file read-only up to 100 times in a row with no delay, stopping at the first
        /// successful decode. A missing, locked or undecodable file ends with the _Blank128
        /// resource after the last attempt.
        /// </summary>
        public static System.Drawing.Image GetImage(string filePath)
        {
            System.Drawing.Image img = null;

            bool fileIsValid = false;
            int limit = 0;
            while (!fileIsValid && limit < 100)
            {
                try
                {
                    // This File.Open overload shares nothing, so it fails while another open
                    // handle blocks it, and the loop then retries at once.
                    using (FileStream fs = System.IO.File.Open(filePath, System.IO.FileMode.Open, FileAccess.Read))
                    {
                        // The file is copied to a memory stream that stays alive with the image,
                        // since GDI+ may need the source stream for the image's lifetime.
                        MemoryStream ms = new MemoryStream();
                        fs.CopyTo(ms);
                        ms.Position = 0;
                        img = System.Drawing.Image.FromStream(ms);
                    }
                    fileIsValid = true;
                }
                catch
                {
                    limit++;
                }
            }
            if (img == null)
            {
                img = NordeMex.Utilities.Properties.Resources._Blank128;
            }
            return img;
        }
        /// <summary>
        /// Scales the image by a percentage, so 200×100 at 50 gives 100×50. Target sizes are
        /// truncated to whole pixels, and the smaller of the two resulting ratios is applied to
        /// both sides so the aspect ratio holds after rounding. A percentage of 0 or below returns
        /// the same instance, and one small enough to give a zero side makes the Bitmap constructor
        /// throw.
        /// </summary>
        public static System.Drawing.Image ResizeImagePersentege(double sizePercentage, System.Drawing.Image imgToResize)
        {
            if (sizePercentage > 0)
            {
                // Math.Round to three places followed by the int cast truncates, so 333.5 pixels
                // becomes 333.
                int destWidth = (int)Math.Round((imgToResize.Width * (sizePercentage / 100)), 3);
                int destHeight = (int)Math.Round((imgToResize.Height * (sizePercentage / 100)), 3);

                int sourceWidth = imgToResize.Width;
                int sourceHeight = imgToResize.Height;
                float nPercent = 0;
                float nPercentW = 0;
                float nPercentH = 0;

                nPercentW = ((float)destWidth / (float)sourceWidth);
                nPercentH = ((float)destHeight / (float)sourceHeight);
                if (nPercentH < nPercentW)
                {
                    nPercent = nPercentH;
                }
                else
                {
                    nPercent = nPercentW;
                }

                int fitWidth = (int)(sourceWidth * nPercent);
                int fitHeight = (int)(sourceHeight * nPercent);

                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(fitWidth, fitHeight);

                {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(imgToResize, 0, 0, fitWidth, fitHeight);
                    }
                }
                return bitmap;
            }
            else
            {
                return imgToResize;
            }
        }
        /// <summary>
        /// Fits the image inside maxWidth×maxHeight while keeping its aspect ratio, scaling up as
        /// well as down. For example, 400×200 into 100×100 uses min(0.25, 0.5) = 0.25 and gives
        /// 100×50, and 50×50 into 100×100 gives 100×100. A null image returns null, and any
        /// exception, such as a zero-sized result, returns the input unchanged.
        /// </summary>
        public static System.Drawing.Image ResizeImage(int maxWidth, int maxHeight, System.Drawing.Image imgToResize)
        {
            try
            {
                if (imgToResize != null)
                {

                    int sourceWidth = imgToResize.Width;
                    int sourceHeight = imgToResize.Height;
                    float nPercent = 0;
                    float nPercentW = 0;
                    float nPercentH = 0;

                    nPercentW = ((float)maxWidth / (float)sourceWidth);
                    nPercentH = ((float)maxHeight / (float)sourceHeight);
                    if (nPercentH < nPercentW)
                    {
                        nPercent = nPercentH;
                    }
                    else
                    {
                        nPercent = nPercentW;
                    }

                    int destWidth = (int)(sourceWidth * nPercent);
                    int destHeight = (int)(sourceHeight * nPercent);

                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(destWidth, destHeight);

                    {
                        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                        {
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
                        }
                    }
                    return bitmap;
                }
            }
            catch { }
            return imgToResize;
        }
        /// <summary>
        /// Fits the image with ResizeImage and then centers it on a white canvas of exactly
        /// maxWidth×maxHeight.
        /// </summary>
        public static System.Drawing.Image ResizeImageWithColorFill(int maxWidth, int maxHeight, System.Drawing.Image Image)
        {
            Image = ResizeImage(maxWidth, maxHeight, Image);
            Bitmap bitmap = new Bitmap(maxWidth, maxHeight);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 0, 0, bitmap.Width, bitmap.Height);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1f;

                RectangleF clipBounds = g.VisibleClipBounds;
                // DrawImage with only a position draws at the image's physical size, so the
                // centering offset converts the size by canvas DPI over image resolution. At equal
                // resolutions a 100×50 image in a 100×100 canvas lands at (0, 25).
                float imageWidthDpi = g.DpiX * Image.Width / Image.HorizontalResolution;
                float imageHeightDpi = g.DpiY * Image.Height / Image.VerticalResolution;
                g.DrawImage(Image, (clipBounds.Width - imageWidthDpi) / 2, (clipBounds.Height - imageHeightDpi) / 2);
            }
            return bitmap;
        }

        public static System.Drawing.Image CropImage(System.Drawing.Image img, System.Drawing.Rectangle cropArea)
        {
            // Copies the image into a new Bitmap first so any Image can be cropped. The clone
            // keeps that copy's pixel format, and a crop area outside the image makes Clone throw.
            Bitmap bmpImage = new Bitmap(img);
            return bmpImage.Clone(cropArea, bmpImage.PixelFormat);
        }

        /// <summary>
        /// Replaces every pixel whose alpha is below 255 with opaque white, in place and pixel by
        /// pixel, without blending, so half-transparent edges turn fully white. SaveImageTmp calls
        /// it before writing JPEG, which has no alpha channel.
        /// </summary>
        public static void FillImageWhithWhite(System.Drawing.Bitmap image)
        {
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (image.GetPixel(x, y).A != 255)
                    {
                        image.SetPixel(x, y, System.Drawing.Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry from GetImageDecoders whose FormatID matches the format's Guid.
        /// It returns null when nothing matches or the lookup throws, and SaveImageTmp then saves
        /// with the caller's format.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            try
            {
                ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
                foreach (ImageCodecInfo codec in codecs)
                {
                    if (codec.FormatID == format.Guid)
                    {
                        return codec;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Draws img and then imgUpdate at the origin of a new 32×32 ARGB canvas at 72 DPI, so the
        /// second image overlays the first and anything past 32 pixels is clipped. The caller's
        /// reference is replaced only on success, and any failure leaves it as it was.
        /// </summary>
        public static void AddUpdateImage(ref System.Drawing.Image img, System.Drawing.Image imgUpdate)
        {
            try
            {
                Bitmap bm_dest = new System.Drawing.Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                bm_dest.SetResolution(72, 72);
                using (Graphics gr_dest = Graphics.FromImage(bm_dest))
                {
                    gr_dest.DrawImage(img, 0, 0);
                    gr_dest.DrawImage(imgUpdate, 0, 0);
                }
                if (bm_dest != null)
                {
                    img = bm_dest;
                }
            }
            catch { }
        }
        /// <summary>
        /// Draws a rounded badge with a vertical gradient and white text near the bottom-right
        /// corner of img, changing the image in place. A null font becomes Arial 12 bold. Any
        /// failure, such as an image whose pixel format Graphics.FromImage rejects, is swallowed.
        /// </summary>
        public static void AddTextWatermark(ref System.Drawing.Image img, string imgText, Font imgTextFont, System.Drawing.Color rectColor1, System.Drawing.Color rectColor2)
        {
            try
            {
                if (imgTextFont == null)
                {
                    imgTextFont = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
                }
                Graphics g = Graphics.FromImage(img);
                SizeF textSize = g.MeasureString(imgText, imgTextFont);
                bool isSmaler = false;
                // Text narrower than 50 gets a 50-wide badge and is centered in it further down.
                if (textSize.Width < 50)
                {
                    textSize.Width = 50;
                    isSmaler = true;
                }
                // For a Bitmap, PhysicalDimension is its pixel size.
                float imageHeight = img.PhysicalDimension.Height;
                float imageWidth = img.PhysicalDimension.Width;

                float textPositionWidht = 3;
                // Anchors the text one unit past the bottom and right edges. Text wider than the
                // image starts at x = 3 instead.
                float textPositionHeight = imageHeight - textSize.Height + 1;
                if (textSize.Width < imageWidth)
                {
                    textPositionWidht = imageWidth - textSize.Width + 1;
                }


                g.SmoothingMode = SmoothingMode.AntiAlias;
                // The badge starts 5 units up and to the left of the text anchor and is 3 units
                // larger than the text, which leaves a margin above and to the left.
                RectangleF rect = new RectangleF(textPositionWidht - 5, textPositionHeight - 5, textSize.Width + 3, textSize.Height + 3);
                Rectangle r = Rectangle.Round(rect);
                System.Drawing.Brush gradient = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
                rectColor1,
                rectColor2,
                            System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                var path = GetRoundedRectPath(rect, 5);
                g.FillPath(gradient, path);
                var textColor = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 255, 255));

                float textX = -2;
                if (isSmaler)
                {
                    var textWidth = g.MeasureString(imgText, imgTextFont);
                    var textWidthHalf = textWidth.Width / 2;
                    var textSizeHalf = textSize.Width / 2;
                    // Centers the real text width inside the 50-wide badge, so a 30-wide string
                    // gets 25 − 15 − 3 = 7. Otherwise the text sits at −2 from the anchor.
                    textX = textSizeHalf - textWidthHalf - 3;
                }
                g.DrawString(imgText, imgTextFont, textColor, textPositionWidht + textX, (textPositionHeight - 2));
                g.Dispose();
            }
            catch { }
        }
        /// <summary>
        /// Builds a closed outline from four quarter arcs, each inside a square of side twice the
        /// radius, going clockwise from the top-left corner at 180°. Consecutive arcs are joined by
        /// straight lines, and CloseFigure joins the last arc to the first. For (0, 0, 50, 20) with
        /// radius 5 the squares sit at (0, 0), (40, 0), (40, 10) and (0, 10). A radius of 0 gives a
        /// plain rectangle.
        /// </summary>
        public static GraphicsPath GetRoundedRectPath(RectangleF BaseRect, int cornersRadius)
        {
            System.Drawing.RectangleF arc = new RectangleF();
            GraphicsPath roundedRect = new GraphicsPath();
            GraphicsPath path = roundedRect;
            if (cornersRadius == 0)
            {
                path.AddRectangle(BaseRect);
            }
            else
            {
                arc = new RectangleF(BaseRect.Location, new System.Drawing.SizeF(cornersRadius * 2, cornersRadius * 2));
                path.AddArc(arc, 180, 90);

                arc.X = BaseRect.Right - (cornersRadius * 2);
                path.AddArc(arc, 270, 90);

                arc.Y = BaseRect.Bottom - (cornersRadius * 2);
                path.AddArc(arc, 0, 90);

                arc.X = BaseRect.Left;
                path.AddArc(arc, 90, 90);
            }
            path.CloseFigure();
            return roundedRect;
        }

        /// <summary>
        /// Reloads the file at the dialog's chosen path, fits it into a square with ResizeImage,
        /// pastes it on a white square canvas and overwrites the same path as JPEG. Only vertical
        /// centering is applied and x stays 0, so a 400×200 image sized to 100 becomes 100×50 at y
        /// = 25. GetImage decodes from an in-memory copy, so the file is not held open when it is
        /// overwritten. A missing file gets the _Blank128 image saved in its place.
        /// </summary>
        public static void CreateImageWithNewSize(System.Windows.Forms.SaveFileDialog sfd, int imageSizeSquare)
        {
            System.Drawing.Image image = ImageUtils.GetImage(sfd.FileName);
            image = ResizeImage(imageSizeSquare, imageSizeSquare, image);
            int imageHeight = image.Height;
            int yPositionOfImageInCanvas = (int)((imageSizeSquare - imageHeight) / 2.0);
            Bitmap bitmap = new Bitmap(imageSizeSquare, imageSizeSquare);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 0, 0, bitmap.Width, bitmap.Height);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImageUnscaled(image, 0, yPositionOfImageInCanvas);
            }
            bitmap.Save(sfd.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        /// <summary>
        /// Shrinks the image but never enlarges it: aspectResize starts at 1 and drops to the
        /// smaller ratio needed. For example, 200×100 into 100×100 gives 0.5 and a 100×50 image at
        /// (0, 25), while a 50×50 image stays 50×50 at (25, 25). An image that is already exactly
        /// width×height is returned as the same instance.
        /// </summary>
        public static Bitmap ScaleAndCenterImageToFit(Bitmap image, int width, int height, System.Drawing.Color backgroundColor)
        {
            Bitmap result = image;
            if (!(image.Width == width) | !(image.Height == height))
            {
                double aspectResize = 1.0;
                if (image.Width > width)
                {
                    aspectResize = width / (double)image.Width;
                }
                if (image.Height > height)
                {
                    aspectResize = Math.Min(aspectResize, height / (double)image.Height);
                }

                int resizeWidth = Convert.ToInt32(image.Width * aspectResize);
                int resizeHeight = Convert.ToInt32(image.Height * aspectResize);

                int centerX = Convert.ToInt32(width / 2.0 - resizeWidth / 2.0);
                int centerY = Convert.ToInt32(height / 2.0 - resizeHeight / 2.0);

                result = new Bitmap(width, height);

                Graphics gfx = Graphics.FromImage(result);

                // With a transparent background the canvas keeps the new bitmap's initial
                // transparent pixels.
                if (backgroundColor != System.Drawing.Color.Transparent)
                {
                    System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(backgroundColor);
                    gfx.FillRectangle(sb, 0, 0, width, height);
                }

                gfx.DrawImage(image, centerX, centerY, resizeWidth, resizeHeight);
                gfx.Save();
            }
            return result;
        }
        /// <summary>
        /// Saves a copy of the image under
        /// ApplicationData\productFolder\subProductFolder\folderSpecific, creating any missing
        /// levels. It returns the full path written, or an empty string on any failure. An existing
        /// name is never overwritten: the numbers 0, 1, 2 and onward are prefixed until a name is
        /// free, so "a.jpg" becomes "0a.jpg", then "1a.jpg". The extension stays that of sFileName
        /// whatever format is written.
        /// </summary>
        public static string SaveImageTmp(System.Drawing.Image imgTosave, string sFileName, string folderSpecific, string productFolder, string subProductFolder, ImageFormat imageFormat)
        {
            try
            {
                string path = "";
                sFileName = StringUtils.PrepareFileName(sFileName);
                path = System.IO.Path.Combine(productFolder, subProductFolder);
                path = System.IO.Path.Combine(path, folderSpecific);
                string appDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string folderPath = System.IO.Path.Combine(appDataPath, path);

                if (!System.IO.Directory.Exists(folderPath))
                {
                    // Walks the relative path one backslash-separated level at a time under
                    // ApplicationData and creates each missing folder.
                    string[] folders = path.Split('\\');
                    string parrentFolder = appDataPath;
                    for (int i = 0; i <= folders.Length - 1; i++)
                    {
                        parrentFolder = (parrentFolder + ("\\" + folders[i]));
                        if (!System.IO.Directory.Exists(parrentFolder))
                        {
                            System.IO.Directory.CreateDirectory(parrentFolder);
                        }
                    }
                }

                string FilePath = System.IO.Path.Combine(folderPath, sFileName);

                if (System.IO.File.Exists(FilePath))
                {
                    bool freeNameFound = false;
                    int index = 0;
                    while (!freeNameFound)
                    {
                        string newFile;
                        newFile = index.ToString() + sFileName;
                        FilePath = System.IO.Path.Combine(folderPath, newFile);
                        index++;
                        if (!System.IO.File.Exists(FilePath))
                        {
                            freeNameFound = true;
                        }
                    }
                }

                // Works on a Bitmap copy so that flattening transparency to white leaves the
                // caller's image unchanged.
                Bitmap bmpImage = new Bitmap(imgTosave);
                FillImageWhithWhite(bmpImage);
                if (bmpImage != null)
                {
                    try
                    {
                        ImageCodecInfo jpgEncoder = GetEncoder(ImageFormat.Jpeg);

                        if (jpgEncoder != null)
                        {
                            // Create an Encoder object based on the GUID
                            // for the Quality parameter category.
                            System.Drawing.Imaging.Encoder myEncoder =
                                System.Drawing.Imaging.Encoder.Quality;

                            // Create an EncoderParameters object.
                            // An EncoderParameters object has an array of EncoderParameter
                            // objects. In this case, there is only one
                            // EncoderParameter object in the array.
                            EncoderParameters myEncoderParameters = new EncoderParameters(1);


                            // Sets quality 100 on the 0–100 JPEG scale.
                            EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 100L);
                            myEncoderParameters.Param[0] = myEncoderParameter;
                            bmpImage.Save(FilePath, jpgEncoder, myEncoderParameters);
                        }
                        else
                        {
                            bmpImage.Save(FilePath, imageFormat);
                        }
                        return FilePath;
                    }
                    catch
                    {
                        return string.Empty;
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
