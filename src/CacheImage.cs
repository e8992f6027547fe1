/*
 * Manages locally cached QSL card images and small thumbnail icons under the user's application
 * data folder, in a subfolder named by the first character of the callsign or file name.
 * Constructing an instance works out the cache file path and loads the image if the file already
 * exists. The load, icon and convert methods then reuse the same path and image field, replacing
 * the image in memory or rewriting the file as PNG or as a 64×40 JPEG. Images are always copied
 * out of the file-backed bitmap so that GDI+ releases its lock on the file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace eQSLMaster
{
    public class CacheImage
    {
        string mImagePath;
        Image mImage;
        /// <summary>
        /// Example: callsign "AB1/CD2" with ID "123" caches at qsl\A\AB1-CD2-123.png; an empty
        /// callsign throws, since the first character names the folder.
        /// </summary>
        public CacheImage(string qslID, string callsign, bool isThumbnail = false)
        {
            mImage = null;
            string call = callsign.Trim();

            // Thumbnails are named after the last "/"-separated segment, which also names the
            // file.
            if (isThumbnail && call.Contains("/"))
            {
                call = call.Substring(call.LastIndexOf("/") + 1);
            }

            string imageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "eQSLMaster", isThumbnail ? "thumbnail" : "qsl", call.Substring(0, 1));

            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }

            if (isThumbnail)
            {
                mImagePath = Path.Combine(imageFolder, call);
            }
            else
            {
                if (call.Contains("/"))
                {
                    call = call.Replace("/", "-");
                }
                if (call.Contains(@"\"))
                {
                    call = call.Replace(@"\", "-");
                }

                mImagePath = Path.Combine(imageFolder, call + "-" + qslID + ".png");
            }

            // A cached file that can't be decoded is deleted, so it is downloaded again instead of
            // failing each time.
            if (File.Exists(mImagePath))
            {
                try
                {
                    using (Bitmap bmpTemp = new Bitmap(mImagePath))
                    {
                        // The copy holds the pixels in memory, so the file is unlocked once the
                        // temporary bitmap is disposed.
                        mImage = new Bitmap(bmpTemp);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        File.Delete(mImagePath);
                    }
                    catch { }
                }
            }
        }

        public string GetImagePath()
        {
            return mImagePath;
        }

        public Image GetImage()
        {
            return mImage;
        }

        /// <summary>
        /// Disposes any previous image before reloading from the current path; returns whether an
        /// image is now loaded.
        /// </summary>
        public bool LoadImage()
        {
            if (mImage != null)
            {
                mImage.Dispose();
                mImage = null;
            }
            if (File.Exists(mImagePath))
            {
                using (Bitmap bmpTemp = new Bitmap(mImagePath))
                {
                    mImage = new Bitmap(bmpTemp);
                }
            }
            return mImage != null;
        }
        /// <summary>
        /// Points the instance at a thumbnail named by the last segment of the path and forces a
        /// .jpg extension, e.g. "x/abc.gif" becomes thumbnail\a\abc.jpg.
        /// </summary>
        public bool LoadIcon(string path)
        {
            if (mImage != null)
            {
                mImage.Dispose();
                mImage = null;
            }

            string call = path.Trim();

            if (call.Contains("/"))
            {
                call = call.Substring(call.LastIndexOf("/") + 1);
            }
            string imageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "eQSLMaster", "thumbnail", call.Substring(0, 1));
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }

            mImagePath = Path.Combine(imageFolder, call);

            if (!mImagePath.Contains(".jpg"))
            {
                mImagePath = mImagePath.Substring(0, mImagePath.LastIndexOf('.')) + ".jpg";
            }

            if (File.Exists(mImagePath))
            {
                using (Bitmap bmpTemp = new Bitmap(mImagePath))
                {
                    mImage = new Bitmap(bmpTemp);
                }
            }
            return mImage != null;
        }
        /// <summary>
        /// With an image in memory it is saved over the path; otherwise the file is moved to a .tmp
        /// name first so GDI+ can read it while the PNG is written at the original path. The
        /// extension in the path is left unchanged.
        /// </summary>
        public void ConvertToPng()
        {
            if (mImage != null)
            {
                mImage.Save(mImagePath, ImageFormat.Png);
            }
            else if (File.Exists(mImagePath))
            {
                try
                {
                    string tempImagePath = mImagePath + ".tmp";
                    File.Move(mImagePath, tempImagePath);

                    using (Bitmap bmpTemp = new Bitmap(tempImagePath))
                    {
                        bmpTemp.Save(mImagePath, ImageFormat.Png);
                        mImage = new Bitmap(bmpTemp);
                        // After the explicit Dispose the temp file is no longer held open, so it
                        // can be deleted while still inside the using block.
                        bmpTemp.Dispose();
                        File.Delete(tempImagePath);
                    }
                }
                catch (Exception) { }
            }
        }
        
        /// <summary>
        /// Shrinks to a 64×40 JPEG; only the file-based branch also switches the path's extension
        /// to .jpg.
        /// </summary>
        public void ConvertToJpegIcon()
        {
            if (mImage != null)
            {
                using (Bitmap bmpSmall = ResizeImage(mImage, 64, 40))
                {
                    bmpSmall.Save(mImagePath, ImageFormat.Jpeg);
                }
            }
            else if (File.Exists(mImagePath))
            {
                try
                {
                    string tempImagePath = mImagePath + ".tmp";
                    File.Move(mImagePath, tempImagePath);

                    using (Bitmap bmpTemp = new Bitmap(tempImagePath))
                    {
                        mImagePath = mImagePath.Substring(0, mImagePath.LastIndexOf('.'));
                        mImagePath += ".jpg";

                        using (Bitmap bmpSmall = ResizeImage(bmpTemp, 64, 40))
                        {
                            bmpSmall.Save(mImagePath, ImageFormat.Jpeg);
                            mImage = new Bitmap(bmpSmall);
                            bmpSmall.Dispose();
                        }

                        bmpTemp.Dispose();
                        File.Delete(tempImagePath);
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Stretches the image to exactly width by height without keeping its aspect ratio; the
        /// caller owns the returned bitmap.
        /// </summary>
        private static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // Mirrors edge pixels when the bicubic filter samples past the border, which
                    // keeps a faint dark fringe off the edges of the scaled image.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

    }
}
