/*
 * Writes the result image to a random .jpg path in the work directory, disposes the bitmap and
 * converts the file into a PDF at resultFullPath. The temporary image is deleted in a finally
 * block, so it is removed even when conversion throws. It returns a title and body for the notice
 * shown to the user.
 */
using file_runner.common;
using System.Collections;
using System.Drawing;
using System.IO;

namespace file_runner.service
{
    class SavePdfHandler : ResultHandler
    {
        public override Hashtable handle(Bitmap resultImg, file_runner.vo.Config config, string resultFullPath)
        {
            string imgFullPath = CommonUtil.getRandomFilePath(config.workDir, ".jpg");
            resultImg.Save(imgFullPath);
            // The bitmap is disposed right after saving, so the caller must not use it after
            // handle returns.
            CommonUtil.dispose(resultImg);
            try
            {
                PdfUtil.img2Pdf(imgFullPath, resultFullPath, config.workDir);
            }
            finally
            {
                File.Delete(imgFullPath);
            }
            Hashtable outVo = new Hashtable();
            outVo.Add("title", "已导出PDF");
            outVo.Add("body", "PDF已保存在: \r\n" + resultFullPath);
            return outVo;
        }
    }
}
