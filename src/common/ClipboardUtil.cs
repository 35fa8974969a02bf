/*
 * Reads the Windows Forms clipboard and turns what it holds into a local file URL, a web URL, or a
 * file saved under a given directory. The two save methods check formats in a fixed order: the
 * file-drop list first, then a bitmap on the clipboard, then text. Text is tried as a local path,
 * then as a base64 image, and in trySaveImg also as a network address. Each saved file gets a
 * random name from CommonUtil.getRandomFilePath, and only the bare file name is returned through
 * the out parameter. Images opened along the way go into a list that the finally block hands to
 * CommonUtil.dispose, so every early return still releases them.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace file_runner.common
{
    public class ClipboardUtil
    {
        /// <summary>
        /// True if any of the three formats the other methods read is present, even when that
        /// content is blank or cannot be used.
        /// </summary>
        public static bool hasContent()
        {
            return Clipboard.ContainsText() || Clipboard.ContainsFileDropList() || Clipboard.ContainsImage();
        }

        //尝试从剪贴板获取本地文件名（形式为file:///C:/dir/test.m4）
        public static string getLocalFileUrl()
        {
            //全路径形式的文本
            if (Clipboard.ContainsText())
            {
                // Text is checked before the drop list, so if both are present and the text is not
                // a usable path, the result is "" and the drop list is never tried.
                string text = Clipboard.GetText();
                if (null == text || "" == text.Trim())
                {
                    return "";
                }
                // The untrimmed text goes to tryParseValidPath. Only null or whitespace-only text
                // is rejected before this call.
                ParsePathResult pr = PathUtil.tryParseValidPath(text);
                if (!pr.succ)
                {
                    return "";
                }
                return "file:///" + pr.validPath.Replace("\\", "/");
            }
            else if (Clipboard.ContainsFileDropList())
            {
                StringCollection sc = Clipboard.GetFileDropList();
                if (sc == null || sc.Count == 0)
                {
                    return "";
                }
                // Only the first dropped entry is tried. If it fails to parse, the result is ""
                // even when later entries would work.
                ParsePathResult pr = PathUtil.tryParseValidPath(sc[0]);
                if (!pr.succ)
                {
                    return "";
                }
                return "file:///" + pr.validPath.Replace("\\", "/");
            }
            return "";
        }

        //若文本以http://或https://开头则返回该URL，以www.开头则补上http://后返回，否则返回空字符串
        public static string getUrl()
        {
            if (!Clipboard.ContainsText())
            {
                return "";
            }
            string text = Clipboard.GetText();
            if (null == text || "" == text.Trim())
            {
                return "";
            }
            text = text.Trim();
            if (text.StartsWith("http://") || text.StartsWith("https://"))
            {
                return text;
            }
            if (text.StartsWith("www."))
            {
                return "http://" + text;
            }
            return "";
        }

        //尝试从剪贴板保存文件
        public static bool trySaveFile(string saveDir, out string targetFileName, out string title)
        {
            // Collects the Image objects created below so the finally block disposes them
            // whichever return is taken.
            List<IDisposable> disposeObjs = new List<IDisposable>();
            try
            {
                if (Clipboard.ContainsFileDropList())
                {
                    //该文件列表中的条目可能是文件或目录，遍历该列表，保存找到的第一个文件
                    StringCollection sc = Clipboard.GetFileDropList();
                    // Directories in the list fail File.Exists and are skipped. The first entry
                    // that is a real file is copied, and the rest are ignored.
                    foreach (string s in sc)
                    {
                        if (File.Exists(s))
                        {
                            //尝试保存文件
                            FileInfo fileInfo = new FileInfo(s);
                            string ext = fileInfo.Extension;
                            // The copy keeps the source extension, for example ".pdf". A file with
                            // no extension gets a name with no extension.
                            targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                            // CopyTo without overwrite throws if the target exists, which the
                            // random name makes unlikely. An I/O error here is not caught and
                            // reaches the caller.
                            fileInfo.CopyTo(targetFileName);

                            //使用目标文件名
                            title = fileInfo.Name;
                            // The title keeps the original name, such as "report.pdf", while
                            // targetFileName is cut from the full path down to the random file
                            // name alone.
                            targetFileName = new FileInfo(targetFileName).Name;
                            return true;
                        }
                    }
                }

                // Reached only when the drop list is absent or holds no regular file. A zero-sized
                // image falls through to the text check.
                if (Clipboard.ContainsImage())
                {
                    Console.Write("has img");
                    Image img = Clipboard.GetImage();
                    disposeObjs.Add(img);
                    if (img != null && img.Width > 0 && img.Height > 0)
                    {
                        //尝试保存文件
                        string ext = ".jpg";
                        targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                        // A clipboard bitmap is always written as JPEG under a ".jpg" name.
                        img.Save(targetFileName, System.Drawing.Imaging.ImageFormat.Jpeg);

                        //使用目标文件名
                        title = "图片";
                        targetFileName = new FileInfo(targetFileName).Name;
                        return true;
                    }
                }

                if (Clipboard.ContainsText())
                {
                    //可能是绝对路径或http开头的链接
                    string text = Clipboard.GetText().Trim();

                    //尝试解析为有效的文件路径
                    ParsePathResult parsePathResult = PathUtil.tryParseValidPath(text);
                    // The path is copied only when parsing succeeds and the result is flagged as a
                    // file. Otherwise the text is tried as base64.
                    if (parsePathResult.succ && parsePathResult.isFile)
                    {
                        //尝试保存文件
                        FileInfo fileInfo = new FileInfo(parsePathResult.validPath);
                        string ext = fileInfo.Extension;
                        targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                        fileInfo.CopyTo(targetFileName);

                        //使用目标文件名
                        title = fileInfo.Name;
                        targetFileName = new FileInfo(targetFileName).Name;
                        return true;
                    }

                    //base64内容
                    if (Base64ImgUtil.isBase64Img(text))
                    {
                        // Decoded base64 content is always named ".jpg", whatever its real image
                        // type.
                        string ext = ".jpg";
                        targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                        try
                        {
                            Base64ImgUtil.saveBase64Img(text, targetFileName);
                        }
                        catch (Exception)
                        {
                            // A decode or write failure ends the call with both out values null.
                            targetFileName = null;
                            title = null;
                            return false;
                        }
                        // A missing or zero-length output is treated as a failure.
                        if (!File.Exists(targetFileName) || new FileInfo(targetFileName).Length == 0)
                        {
                            title = null;
                            return false;
                        }

                        //保存后尝试读取为图片
                        Image imgFromFile = loadValidImgFromFile(targetFileName);
                        // The saved bytes must load as a non-empty image. If they don't, the call
                        // fails and the written file is left in place.
                        if (imgFromFile == null)
                        {
                            title = null;
                            return false;
                        }
                        // The image is loaded only to check it. Adding it to the list releases the
                        // file lock that Image.FromFile holds.
                        disposeObjs.Add(imgFromFile);

                        //使用目标文件名
                        title = "图片";
                        targetFileName = new FileInfo(targetFileName).Name;
                        return true;
                    }
                }

                //无法保存文件
                targetFileName = null;
                // Both out parameters must be assigned on every return path, so the fall-through
                // case sets them to null.
                title = null;
                return false;
            }
            finally
            {
                // Runs after every return above, including one caused by an exception.
                CommonUtil.dispose(disposeObjs);
            }
        }

        //尝试保存图片，该图片类型可能是剪贴板中的图片、文件中的图片或http url
        public static bool trySaveImg(string saveDir, out string targetFileName)
        {
            // Follows the same format order as trySaveFile, but each candidate must load as a
            // valid image, and text may also be a download address.
            List<IDisposable> disposeObjs = new List<IDisposable>();
            try
            {
                if (Clipboard.ContainsFileDropList())
                {
                    StringCollection sc = Clipboard.GetFileDropList();
                    foreach (string s in sc)
                    {
                        if (File.Exists(s))
                        {
                            // Files that do not load as images are skipped, so the first dropped
                            // file that is an image is used, not simply the first file.
                            Image img = loadValidImgFromFile(s);
                            if (img != null)
                            {
                                disposeObjs.Add(img);

                                //尝试保存文件
                                string ext = determineExt(new FileInfo(s).Extension, ".jpg");
                                // Keeps the source extension and falls back to ".jpg" only when
                                // the file has none. For example, "a.png" is saved as
                                // "<guid>.png".
                                targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                                // Save without a format argument writes the decoded image back out
                                // rather than copying the original bytes.
                                img.Save(targetFileName);

                                //使用目标文件名
                                targetFileName = new FileInfo(targetFileName).Name;
                                return true;
                            }
                        }
                    }
                }

                if (Clipboard.ContainsImage())
                {
                    Image img = Clipboard.GetImage();
                    disposeObjs.Add(img);
                    // A missing or zero-sized clipboard image falls through to the text check.
                    if (img != null && img.Width > 0 && img.Height > 0)
                    {
                        //尝试保存文件
                        string ext = ".jpg";
                        targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                        img.Save(targetFileName, System.Drawing.Imaging.ImageFormat.Jpeg);

                        //使用目标文件名
                        targetFileName = new FileInfo(targetFileName).Name;
                        return true;
                    }
                }

                if (Clipboard.ContainsText())
                {
                    //可能是绝对路径或http开头的链接
                    string text = Clipboard.GetText().Trim();

                    //尝试解析为有效的文件路径
                    ParsePathResult parsePathResult = PathUtil.tryParseValidPath(text);
                    if (parsePathResult.succ && parsePathResult.isFile)
                    {
                        // A path that exists but is not an image falls through to the URL and
                        // base64 checks below.
                        Image img = loadValidImgFromFile(parsePathResult.validPath);
                        if (img != null)
                        {
                            disposeObjs.Add(img);

                            //尝试保存文件
                            string ext = determineExt(new FileInfo(parsePathResult.validPath).Extension, ".jpg");
                            targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);
                            img.Save(targetFileName);

                            //使用目标文件名
                            targetFileName = new FileInfo(targetFileName).Name;
                            return true;
                        }
                    }

                    //可能是网络图片
                    if (text.StartsWith("http://") || text.StartsWith("https://") || text.StartsWith("ftp://") || text.StartsWith("ftps://"))
                    {
                        // Downloads are always named ".jpg", whatever the server sends. The real
                        // type is only checked by loading the file back.
                        string ext = ".jpg";
                        targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);

                        try
                        {
                            // download throws on timeout, HTTP errors or an empty body. Any such
                            // failure returns false with a null name.
                            HttpRequestHelper.download(text, targetFileName);
                        }
                        catch (Exception)
                        {
                            targetFileName = null;
                            return false;
                        }
                        if (!File.Exists(targetFileName) || new FileInfo(targetFileName).Length == 0)
                        {
                            return false;
                        }

                        //保存后尝试读取为图片
                        Image imgFromFile = loadValidImgFromFile(targetFileName);
                        // A page or other non-image response fails here, because a non-empty
                        // download alone is not enough.
                        if (imgFromFile == null)
                        {
                            return false;
                        }
                        disposeObjs.Add(imgFromFile);

                        //使用目标文件名
                        targetFileName = new FileInfo(targetFileName).Name;
                        return true;
                    }

                    //base64编码
                    if (Base64ImgUtil.isBase64Img(text))
                    {
                        // Base64 is tried only after the path and URL checks, so text starting
                        // with a URL prefix never reaches this branch.
                        string ext = ".jpg";
                        targetFileName = CommonUtil.getRandomFilePath(saveDir, ext);

                        try
                        {
                            Base64ImgUtil.saveBase64Img(text, targetFileName);
                        }
                        catch (Exception)
                        {
                            targetFileName = null;
                            return false;
                        }
                        if (!File.Exists(targetFileName) || new FileInfo(targetFileName).Length == 0)
                        {
                            return false;
                        }

                        //保存后尝试读取为图片
                        Image imgFromFile = loadValidImgFromFile(targetFileName);
                        if (imgFromFile == null)
                        {
                            return false;
                        }
                        disposeObjs.Add(imgFromFile);

                        //使用目标文件名
                        targetFileName = new FileInfo(targetFileName).Name;
                        return true;
                    }
                }

                //无法保存图像
                targetFileName = null;
                // Reached when no format produced a saved image.
                return false;
            }
            finally
            {
                CommonUtil.dispose(disposeObjs);
            }
        }

        //从文件加载可用的图片，若不存在则返回null
        private static Image loadValidImgFromFile(string path)
        {
            // Returns an open Image that the caller owns and must dispose. Any exception from
            // loading, such as a missing file or an unsupported format, turns into null.
            try
            {
                Image img = Image.FromFile(path);
                // Rejects images with a zero dimension, just as the clipboard branches do.
                if (img != null && img.Width > 0 && img.Height > 0)
                {
                    return img;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //通过图片对象确定扩展名
        private static string determineImgExt(Image img)
        {
            if (System.Drawing.Imaging.ImageFormat.Bmp == img.RawFormat)
            {
                return ".bmp";
            }
            if (System.Drawing.Imaging.ImageFormat.MemoryBmp == img.RawFormat)
            {
                return ".jpg";
            }
            if (System.Drawing.Imaging.ImageFormat.Jpeg == img.RawFormat)
            {
                return ".jpg";
            }
            if (System.Drawing.Imaging.ImageFormat.Png == img.RawFormat)
            {
                return ".png";
            }
            if (System.Drawing.Imaging.ImageFormat.Gif == img.RawFormat)
            {
                return ".gif";
            }
            if (System.Drawing.Imaging.ImageFormat.Icon == img.RawFormat)
            {
                return ".ico";
            }
            if (System.Drawing.Imaging.ImageFormat.Tiff == img.RawFormat)
            {
                return ".tiff";
            }
            if (System.Drawing.Imaging.ImageFormat.Wmf == img.RawFormat)
            {
                return ".wmf";
            }
            if (System.Drawing.Imaging.ImageFormat.Emf == img.RawFormat)
            {
                return ".emf";
            }
            if (System.Drawing.Imaging.ImageFormat.Exif == img.RawFormat)
            {
                return ".exif";
            }
            // Null when none of the comparisons above hold.
            return null;
        }

        //从ext、ext2、ext3中取出第一个非空白的，若都是空白则取空字符串
        private static string determineExt(string ext, string ext2 = null, string ext3 = null)
        {
            // For example, determineExt("", ".jpg") gives ".jpg", determineExt(" .png ") gives
            // ".png", and all-blank input gives "".
            string target = ext;
            if (string.IsNullOrWhiteSpace(target))
            {
                target = ext2;
            }
            if (string.IsNullOrWhiteSpace(target))
            {
                target = ext3;
            }
            return string.IsNullOrWhiteSpace(target) ? "" : target.Trim();
        }
    }
}
