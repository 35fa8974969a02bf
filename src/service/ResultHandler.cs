/*
 * Picks how a result image is saved from the target string, ignoring case and surrounding spaces.
 * mem or memory copies it to the clipboard, the .pdf, .doc and .docx endings pick the PDF and Word
 * savers, and anything else is saved as an image.
 */
using file_runner.common;
using System;
using System.Collections;
using System.Drawing;

namespace file_runner.service
{
    abstract class ResultHandler
    {
        public static ResultHandler parse(string resultFullPath)
        {
            string name = resultFullPath.Trim().ToLower();
            if ("mem" == name || "memory" == name)
            {
                return new CpImgToClipboardHandler();
            }
            else if (name.EndsWith(".pdf"))
            {
                return new SavePdfHandler();
            }
            else if (name.EndsWith(".doc") || name.EndsWith(".docx"))
            {
                return new SaveWordHandler();
            }
            else
            {
                return new SaveImgHandler();
            }
        }

        /// <summary>
        /// Implementations receive the bitmap, the config and the target path, and return a
        /// Hashtable. The PDF saver fills title and body entries.
        /// </summary>
        public abstract Hashtable handle(Bitmap resultImg, file_runner.vo.Config config, string resultFullPath);
    }
}
