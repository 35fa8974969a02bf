/*
 * Converts one image into an A4 PDF with iTextSharp. The image is cut into page-proportioned
 * strips, each strip is written as a temporary file under workDir, and the strips are added in
 * order as images on zero-margin A4 pages. The public img2Pdf runs both steps and deletes every
 * temporary strip afterwards, whether or not conversion succeeded. The logger is created on the
 * first getLogger call and kept in a static field.
 */
using file_runner.service;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Rectangle = System.Drawing.Rectangle;

namespace file_runner.common
{
    public class PdfUtil
    {
        private static Logger logger;
        private static Logger getLogger()
        {
            if (logger != null)
            {
                return logger;
            }

            logger = Logger.getLogger(typeof(PdfUtil));
            return logger;
        }

        public static void img2Pdf(string imgPath, string pdfPath, string workDir)
        {
            // tmps is filled by cutImgs as each strip is written, so the finally block can delete
            // strips even when cutting or writing fails partway; delete errors are ignored.
            List<string> tmps = new List<string>();
            try
            {
                cutImgs(imgPath, workDir, tmps);
                img2Pdf(tmps.ToArray(), pdfPath);
            }
            finally
            {
                if (tmps != null)
                {
                    foreach (string s in tmps)
                    {
                        try
                        {
                            File.Delete(s);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        private static void img2Pdf(string[] imgPaths, string pdfPath)
        {
            Document doc = null;
            FileStream fss = null;
            try
            {
                // A4 pages with zero margins; FileMode.Create overwrites an existing pdfPath.
                doc = new Document(PageSize.A4, 0f, 0f, 0f, 0f);
                fss = new FileStream(pdfPath, FileMode.Create, FileAccess.Write, FileShare.None);
                PdfWriter.GetInstance(doc, fss);
                doc.Open();
                iTextSharp.text.Image img = null;
                foreach (string imgPath in imgPaths)
                {
                    img = iTextSharp.text.Image.GetInstance(imgPath);
                    // Only strips larger than the page in either dimension are scaled down,
                    // keeping their aspect ratio; smaller strips keep their size.
                    if (img.Height > iTextSharp.text.PageSize.A4.Height || img.Width > iTextSharp.text.PageSize.A4.Width)
                    {
                        img.ScaleToFit(iTextSharp.text.PageSize.A4.Width, iTextSharp.text.PageSize.A4.Height);
                    }
                    img.Alignment = Element.ALIGN_MIDDLE;

                    doc.Add(img);
                }

                // Close finishes the PDF; the finally block then disposes doc and the stream,
                // after a failure as well.
                doc.Close();
            }
            finally
            {
                CommonUtil.dispose(doc, fss);
            }
        }

        /// <summary>
        /// Cuts the image into strips of A4 height-to-width ratio at the image's width, the last
        /// strip holding the remainder. Each strip's path is added to fullpaths before it is
        /// saved, so the caller can delete what was written even if cutting fails.
        /// </summary>
        private static List<string> cutImgs(string imgPath, string workDir, List<string> fullpaths)
        {
            List<IDisposable> disposes = new List<IDisposable>();

            // A4 in points, truncated to ints: 595 by 842.
            int width = (int)iTextSharp.text.PageSize.A4.Width;
            int height = (int)iTextSharp.text.PageSize.A4.Height;
            try
            {
                System.Drawing.Image img = System.Drawing.Image.FromFile(imgPath);
                disposes.Add(img);
                // Strip height keeps the A4 ratio at the image's width: a 1190-pixel-wide image
                // gives 1190 * 842 / 595 = 1684. Images at most 595 wide use 842 rows.
                int h2 = img.Width <= width ? height : ((img.Width * height) / width);
                int lastH = img.Height;
                int baseH = 0;
                // Full strips are cut while more than h2 rows remain, and the rest becomes the
                // last strip: height 4000 with h2 1684 gives 1684, 1684 and 632. An image exactly
                // h2 tall becomes one strip through the remainder branch.
                while (lastH > h2)
                {
                    Bitmap bg = new Bitmap(img.Width, h2);
                    disposes.Add(bg);
                    Graphics gp = Graphics.FromImage(bg);
                    disposes.Add(gp);
                    Rectangle destRect = new Rectangle(0, 0, img.Width, h2);
                    Rectangle rect = new Rectangle(0, baseH, img.Width, h2);
                    gp.DrawImage(img, destRect, rect, GraphicsUnit.Pixel);
                    gp.Dispose();
                    string tmpPath = CommonUtil.getRandomFilePath(workDir, ".jpg");
                    // The path is recorded before Save so a failed save still leaves the path
                    // known to the caller's cleanup.
                    fullpaths.Add(tmpPath);
                    bg.Save(tmpPath);
                    bg.Dispose();

                    lastH -= h2;
                    baseH += h2;
                }
                if (lastH > 0)
                {
                    Bitmap bg = new Bitmap(img.Width, lastH);
                    disposes.Add(bg);
                    Graphics gp = Graphics.FromImage(bg);
                    disposes.Add(gp);
                    Rectangle destRect = new Rectangle(0, 0, img.Width, lastH);
                    Rectangle rect = new Rectangle(0, baseH, img.Width, lastH);
                    gp.DrawImage(img, destRect, rect, GraphicsUnit.Pixel);
                    gp.Dispose();
                    string tmpPath = CommonUtil.getRandomFilePath(workDir, ".jpg");
                    fullpaths.Add(tmpPath);
                    bg.Save(tmpPath);
                    bg.Dispose();
                }
            }
            finally
            {
                CommonUtil.dispose(disposes);
            }
            return fullpaths;
        }
    }
}
