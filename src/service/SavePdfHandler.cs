using file_runner.common;
using System.Collections;
using System.Drawing;

namespace file_runner.service
{
    class SavePdfHandler : ResultHandler
    {
        public override Hashtable handle(Bitmap resultImg, file_runner.vo.Config config, string resultFullPath)
        {
            string imgFullPath = CommonUtil.getRandomFilePath(config.workDir, ".jpg");
            resultImg.Save(imgFullPath);
            PdfUtil.img2Pdf(imgFullPath, resultFullPath, config.workDir);
            Hashtable outVo = new Hashtable();
            outVo.Add("title", "已导出PDF");
            outVo.Add("body", "PDF已保存在: \r\n" + resultFullPath);
            return outVo;
        }
    }
}
