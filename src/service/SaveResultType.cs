/*
 * Sorts a saved output path into PDF, Word document or image by its extension, and builds a
 * matching title and message for that kind. The message body adds the path after a CRLF line
 * break.
 */
using System;

namespace file_runner.service
{
    class SaveResultType
    {
        public String resultTitle {
            get; set;
        }
        public String resultBody {
            get; set;
        }
        public bool isPdf {
            get; set;
        }
        public bool isWord {
            get; set;
        }
        public bool isImg
        {
            get; set;
        }

        /// <summary>
        /// A null path throws on Trim. For example, " Report.DOCX " is lowered to " report.docx"
        /// and trimmed to "report.docx", so it takes the Word branch, while the body still shows
        /// the untrimmed, original-case text.
        /// </summary>
        public static SaveResultType parse(String resultPath)
        {
            String resultPath1 = resultPath.Trim().ToLower();
            SaveResultType srt = new SaveResultType();
            // Each branch sets exactly one of the three flags to true and returns at once.
            if (resultPath1.EndsWith(".pdf")) {
                srt.isPdf = true;
                srt.isWord = false;
                srt.isImg = false;
                srt.resultTitle = "已导出PDF";
                srt.resultBody = "PDF已保存在: \r\n" + resultPath;
                return srt;
            }
            if (resultPath1.EndsWith(".doc") || resultPath1.EndsWith(".docx"))
            {
                srt.isPdf = false;
                srt.isWord = true;
                srt.isImg = false;
                srt.resultTitle = "已导出word文档";
                srt.resultBody = "文档已保存在: \r\n" + resultPath;
                return srt;
            }
            //其他都当作是图片
            srt.isPdf = false;
            srt.isWord = false;
            // Paths with no extension, or with any unlisted one, also end up here.
            srt.isImg = true;
            srt.resultTitle = "已导出图片";
            srt.resultBody = "图片已保存在: \r\n" + resultPath;
            return srt;
        }
    }
}
