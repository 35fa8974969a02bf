/*
 * Image helpers built on System.Drawing. One overlays a smaller image on a larger one and saves
 * the result; the others check that a file loads as an icon or bitmap with positive dimensions.
 * validateImgFromFile first tries the file as an icon and falls back to a bitmap, passes whichever
 * loaded to the matching validator, and disposes it afterwards. Failures are raised as plain
 * Exception with the path in the message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace file_runner.common
{
    public class ImgUtil
    {
        private ImgUtil()
        {
        }

        /// <summary>
        /// All three objects are disposed in finally, including the caller's two bitmaps, so
        /// neither can be used after this call.
        /// </summary>
        public static void cascadeImg(Bitmap bigImg, Bitmap smallImg, string targetFullPath)
        {
            Graphics gp = null;
            try
            {
                gp = Graphics.FromImage(bigImg);
                // The overlay is a square whose side is 60% of the big image's shorter side, in
                // its bottom-right corner: for 800x500 the side is 300, drawn at (500, 200).
                int min = Math.Min(bigImg.Width, bigImg.Height) * 6 / 10;
                gp.DrawImage(smallImg, bigImg.Width - min, bigImg.Height - min, min, min);
                //保存图片
                bigImg.Save(targetFullPath);
            }
            finally
            {
                CommonUtil.dispose(gp, bigImg, smallImg);
            }
        }
        public static void validateImgFromFile(string originFullpath)
        {
            // A missing file raises before any load is attempted.
            if (!File.Exists(originFullpath))
            {
                throw new Exception("图片不存在：" + originFullpath);
            }

            Icon icon = null;
            try
            {
                // Any failure to open the file as an Icon, such as a file that is not an icon, is
                // swallowed and leaves icon null, which selects the bitmap branch.
                icon = new Icon(originFullpath);
            }
            catch (Exception)
            {
            }
            if (icon != null)
            {
                try
                {
                    validateIcon(icon, originFullpath);
                }
                finally
                {
                    if (icon != null)
                    {
                        try
                        {
                            icon.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                // Unlike the icon attempt, a load failure here is not caught and propagates to the
                // caller.
                Bitmap bitmap = new Bitmap(originFullpath);
                try
                {
                    validateBitmap(bitmap, originFullpath);
                }
                finally
                {
                    if (bitmap != null)
                    {
                        try
                        {
                            bitmap.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises for a null icon or any non-positive width or height, and returns normally
        /// otherwise.
        /// </summary>
        public static void validateIcon(Icon icon, string originFullpath)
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
        /// Takes Image rather than Bitmap, so any loaded image can be checked with the same rules
        /// as icons.
        /// </summary>
        public static void validateBitmap(Image map, string originFullpath)
        {
            if (map == null)
            {
                throw new Exception("图标格式有误：" + originFullpath);
            }
            else if (map.Size == null)
            {
                throw new Exception("图标格式有误：" + originFullpath);
            }
            else if (map.Size.Width <= 0 || map.Size.Height <= 0 || map.Width <= 0 || map.Height <= 0)
            {
                throw new Exception("图标内容有误：" + originFullpath);
            }
        }
    }
}
