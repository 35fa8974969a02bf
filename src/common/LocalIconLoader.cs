/*
 * Produces a bitmap to use as the icon of a local path, and can save it to a file.
 * extractIconByPath tries three sources in order: the file itself when it ends in .ico, the file
 * itself when it has one of the listed image extensions, and the Windows icon associated with the
 * file. The first two sources give a 32x32 bitmap and return null on any failure so the next
 * source is tried. Only the last step throws.
 */
using System;
using System.Drawing;

namespace file_runner.common
{
    public class LocalIconLoader
    {
        private LocalIconLoader()
        {
        }

        /// <summary>
        /// Compared against the lower-cased, trimmed path, so ".PNG" matches too.
        /// </summary>
        private static readonly string[] IMG_EXTS = new string[] { ".jpg", ".jpeg", ".gif", ".png", ".bmp", ".tif", ".tiff" };
        /// <summary>
        /// Disposes the bitmap after saving; if extraction throws, nothing is saved and the
        /// exception propagates.
        /// </summary>
        public static void extractIconByPath(string originFullpath, string fullpath)
        {
            Bitmap bitmap = null;
            try
            {
                bitmap = extractIconByPath(originFullpath);
                bitmap.Save(fullpath);
            }
            finally
            {
                CommonUtil.dispose(bitmap);
            }
        }

        /// <summary>
        /// The caller owns the returned bitmap and must dispose it; only the Icon from the last
        /// step is disposed here.
        /// </summary>
        public static Bitmap extractIconByPath(string originFullpath)
        {
            Icon icon = null;
            Bitmap bitmap = null;
            try
            {
                bitmap = tryLoadIconByIcoFile(originFullpath);
                if (bitmap != null)
                {
                    return bitmap;
                }
                bitmap = tryLoadIconByImgFile(originFullpath);
                if (bitmap != null)
                {
                    return bitmap;
                }
                // A null or zero-sized result is turned into an exception by validateIcon instead
                // of being returned.
                icon = Icon.ExtractAssociatedIcon(originFullpath);
                validateIcon(icon, originFullpath);
                bitmap = icon.ToBitmap();
                return bitmap;
            }
            finally
            {
                CommonUtil.dispose(icon);
            }
        }

        private static void validateIcon(Icon icon, string originFullpath)
        {
            if (icon == null)
            {
                throw new Exception("图标格式有误：" + originFullpath);
            }
            else if (icon.Size == null)
            {
                throw new Exception("图标格式有误：" + originFullpath);
            }
            else if (icon.Size.Width <= 0 || icon.Size.Height <= 0 || icon.Width <= 0 || icon.Height <= 0)
            {
                throw new Exception("图标内容有误：" + originFullpath);
            }
        }

        /// <summary>
        /// 使用ico格式文件图标
        /// </summary>
        /// <param name="originFullpath"></param>
        /// <returns></returns>
        private static Bitmap tryLoadIconByIcoFile(string originFullpath)
        {
            // The extension check ignores case and surrounding spaces; any other path returns null
            // without opening the file.
            if (!originFullpath.ToLower().Trim().EndsWith(".ico"))
            {
                return null;
            }
            Icon icon = null;
            Bitmap bg = null;
            Graphics gp = null;
            try
            {
                icon = new Icon(originFullpath);
                if (icon.Width > 0 && icon.Height > 0)
                {
                    // The icon is redrawn onto a new 32x32 bitmap so the result does not depend on
                    // the Icon, which the finally block disposes.
                    bg = new Bitmap(32, 32);
                    gp = Graphics.FromImage(bg);
                    gp.DrawIcon(icon, new Rectangle(0, 0, 32, 32));
                    gp.Dispose();
                    return bg;
                }
                return null;
            }
            catch (Exception)
            {
                // Any load or draw failure gives null, so extractIconByPath moves on to the next
                // source.
                return null;
            }
            finally
            {
                CommonUtil.dispose(icon, gp);
            }
        }

        /// <summary>
        /// 使用图片资源作为图标
        /// </summary>
        /// <param name="originFullpath"></param>
        /// <returns></returns>
        private static Bitmap tryLoadIconByImgFile(string originFullpath)
        {
            string fixPath = originFullpath.ToLower().Trim();
            bool isImg = false;
            // Matches by extension only; whether the content is really an image is left to
            // Image.FromFile.
            foreach (string ext in IMG_EXTS)
            {
                if (fixPath.EndsWith(ext))
                {
                    isImg = true;
                    break;
                }
            }
            if (!isImg)
            {
                return null;
            }

            Image image = null;
            Bitmap bg = null;
            Graphics gp = null;
            try
            {
                image = Image.FromFile(originFullpath);
                if (image.Width > 0 && image.Height > 0)
                {
                    bg = new Bitmap(32, 32);
                    gp = Graphics.FromImage(bg);
                    // The whole source is scaled into 32x32 without keeping its aspect ratio, so a
                    // 64x32 image is squeezed to half its width.
                    gp.DrawImage(image, new Rectangle(0, 0, 32, 32), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                    gp.Dispose();
                    return bg;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Disposing the source Image releases the file that Image.FromFile keeps open; the
                // returned bitmap is a separate object.
                CommonUtil.dispose(image, gp);
            }
        }
    }
}
