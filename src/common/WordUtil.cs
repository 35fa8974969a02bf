/*
 * Converts one image into a Word document through Word automation, stacking slices of the image at
 * full page width. img2Doc cuts the image with cutImgsByRate into temporary slices under workDir,
 * starts Word and creates a document with no margins. It then inserts each slice as an inline
 * picture, saves to docPath and closes the document.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace file_runner.common
{
    public class WordUtil
    {

        public static void img2Doc(string imgPath, string docPath, string workDir)
        {
            Application wordApp = null;
            Document doc = null;
            List<ImgFragmentItem> imgPaths = new List<ImgFragmentItem>();
            try
            {
                // imgPaths is passed in so the finally block knows which slices were already
                // written, even when cutting throws.
                cutImgsByRate(imgPath, A4_WIDTH_HEIGHT_RATE, workDir, imgPaths);
                //创建空白1页doc文件
                wordApp = new Application() { };
                Documents docs = wordApp.Documents;
                object missing1 = System.Type.Missing;
                object missing2 = System.Type.Missing;
                object missing3 = System.Type.Missing;
                object missing4 = System.Type.Missing;
                // The interop signature takes its optional arguments as ref object, so each
                // Type.Missing needs its own variable.
                doc = docs.Add(ref missing1, ref missing2, ref missing3, ref missing4);
                // Zero margins and gutter leave the whole page width for the pictures.
                doc.PageSetup.TopMargin = 0f;
                doc.PageSetup.BottomMargin = 0;
                doc.PageSetup.LeftMargin = 0;
                doc.PageSetup.RightMargin = 0;
                doc.PageSetup.Gutter = 0;

                InlineShapes inlineShapes;
                ImgFragmentItem path;
                object missing2Idx, missing3Idx, missing4Idx;

                // Slices are added from the last one to the first.
                for (int i = imgPaths.Count - 1; i >= 0; i--)
                {
                    path = imgPaths[i];
                    inlineShapes = doc.InlineShapes;
                    missing2Idx = System.Type.Missing;
                    missing3Idx = System.Type.Missing;
                    missing4Idx = System.Type.Missing;
                    InlineShape shape = inlineShapes.AddPicture(path.path, ref missing2Idx, ref missing3Idx, ref missing4Idx);
                    // Scaling is reset to 100% before Width and Height are set directly.
                    shape.ScaleWidth = 100;
                    shape.ScaleHeight = 100;
                    //设置图片大小
                    shape.Width = A4_WIDTH_PTS;
                    // Height follows the slice's width-to-height ratio: a full slice with rate
                    // 0.7070... gives 597.45 / 0.7070..., about 845 points, roughly one page. A
                    // shorter last slice has a larger rate and so a smaller height.
                    shape.Height = (float)(A4_WIDTH_PTS / path.rate);
                }

                // Hides page boundaries in every window that shows this document; this only
                // changes the view.
                foreach (Window window in doc.Windows)
                {
                    if (window.Document == doc)
                    {
                        window.View.DisplayPageBoundaries = false;
                    }
                }

                // Only the file name is given to SaveAs, so Word's defaults apply to the rest.
                // Each variable's number is its argument position, which is why missing9Idx is
                // declared last but passed ninth.
                missing2Idx = docPath;
                missing3Idx = System.Type.Missing;
                missing4Idx = System.Type.Missing;
                object missing5Idx = System.Type.Missing;
                object missing6Idx = System.Type.Missing;
                object missing7Idx = System.Type.Missing;
                object missing8Idx = System.Type.Missing;
                object missing10Idx = System.Type.Missing;
                object missing11Idx = System.Type.Missing;
                object missing12Idx = System.Type.Missing;
                object missing13Idx = System.Type.Missing;
                object missing14Idx = System.Type.Missing;
                object missing15Idx = System.Type.Missing;
                object missing16Idx = System.Type.Missing;
                object missing17Idx = System.Type.Missing;
                object missing9Idx = System.Type.Missing;
                doc.SaveAs(ref missing2Idx, ref missing3Idx, ref missing4Idx, ref missing5Idx, ref missing6Idx, ref missing7Idx, ref missing8Idx, ref missing9Idx, ref missing10Idx, ref missing11Idx, ref missing12Idx, ref missing13Idx, ref missing14Idx, ref missing15Idx, ref missing16Idx, ref missing17Idx);
            }
            finally
            {
                // Close errors are swallowed so that slice cleanup still runs.
                if (doc != null)
                {
                    try
                    {
                        object missing5Idx = System.Type.Missing;
                        object missing6Idx = System.Type.Missing;
                        object missing7Idx = System.Type.Missing;
                        doc.Close(ref missing5Idx, ref missing6Idx, ref missing7Idx);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The slices cut here are deleted whether or not the export succeeded (AddPicture
                // embeds them), quietly as PdfUtil does; the source image is the caller's.
                foreach (ImgFragmentItem item in imgPaths)
                {
                    if (item.path != imgPath)
                    {
                        try
                        {
                            File.Delete(item.path);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An image already as wide as A4 proportions or wider returns itself as the only item and
        /// creates no temporary files. Each slice is added to items before it is saved, so the
        /// caller can delete what was written even if cutting fails.
        /// </summary>
        private static List<ImgFragmentItem> cutImgsByRate(string imgPath, double rate, string workDir, List<ImgFragmentItem> items)
        {
            List<IDisposable> disposes = new List<IDisposable>();
            try
            {
                System.Drawing.Image img = System.Drawing.Image.FromFile(imgPath);
                disposes.Add(img);
                double _rate = (1.0 * img.Width) / img.Height;
                if (_rate >= rate)
                {
                    ImgFragmentItem itm = new ImgFragmentItem();
                    itm.path = imgPath;
                    itm.rate = _rate;
                    items.Add(itm);
                    return items;
                }

                // Slice height is the width divided by the A4 ratio, truncated: width 990 gives
                // 1400 rows.
                int h2 = (int)(img.Width / rate);
                // Slices step down by h2 and the last one holds the remainder: height 3000 with h2
                // 1400 gives 1400, 1400 and 200.
                for (int i = 0; i < img.Height; i += h2)
                {
                    int tlen = (i + h2) <= img.Height ? h2 : (img.Height - i);
                    Bitmap bg = new Bitmap(img.Width, tlen);
                    disposes.Add(bg);
                    Graphics gp = Graphics.FromImage(bg);
                    disposes.Add(gp);
                    Rectangle destRect = new Rectangle(0, 0, img.Width, tlen);
                    Rectangle rect = new Rectangle(0, i, img.Width, tlen);
                    gp.DrawImage(img, destRect, rect, GraphicsUnit.Pixel);
                    gp.Dispose();
                    string tmpPath = CommonUtil.getRandomFilePath(workDir, ".jpg");
                    ImgFragmentItem itm = new ImgFragmentItem();
                    itm.path = tmpPath;
                    // Each slice's rate is the width over its own height, so full slices are close
                    // to the A4 ratio and the remainder has a larger one, which img2Doc uses to
                    // size the picture.
                    itm.rate = (1.0 * img.Width) / tlen;
                    items.Add(itm);
                    bg.Save(tmpPath);
                }
                return items;
            }
            finally
            {
                CommonUtil.dispose(disposes);
            }

        }

        /// <summary>
        /// A4_WIDTH_PTS sets the width of every picture. A4_WIDTH_HEIGHT_RATE equals 70/99, the
        /// width-to-height ratio of A4 taken as 210 by 297 mm.
        /// </summary>
        private static readonly float A4_WIDTH_PTS = 597.45f;
        private static readonly float A4_HEIGHT_PTS = 844.965f;
        private static readonly double A4_WIDTH_HEIGHT_RATE = 0.7070707070707071;
    }


    /// <summary>
    /// One slice: the path of its image file and its width-to-height ratio.
    /// </summary>
    class ImgFragmentItem
    {
        public string path { get; set; }
        public double rate { get; set; }
    }
}
