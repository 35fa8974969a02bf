/*
 * Exports a picture sent as a base64 data URL. The picture is written to a temporary PNG in
 * workDir and copied into an in-memory Bitmap, the file is deleted, and ResultHandler picks the
 * target from resultFullPath.
 */
using file_runner.common;
using file_runner.vo;
using System.Drawing;
using System.IO;

namespace file_runner.service
{
    //导出图片：按resultFullPath保存到剪切板、PDF、word文档或图片文件
    public class SaveResultHandler : BaseHandler
    {
        public SaveResultHandler(Config config) : base(config)
        {
        }

        public override object handle(BaseReq generalReq)
        {
            SaveResultReq req = (SaveResultReq)generalReq;
            string imgPath = CommonUtil.getRandomFilePath(config.workDir, ".png");
            Base64ImgUtil.saveBase64Img(req.img, imgPath);
            Bitmap resultImg;
            using (Image img = Image.FromFile(imgPath))
            {
                // Copying into a new Bitmap inside the using releases the lock that Image.FromFile
                // holds on the file, which lets the Delete below succeed.
                resultImg = new Bitmap(img);
            }
            File.Delete(imgPath);
            return ResultHandler.parse(req.resultFullPath).handle(resultImg, config, req.resultFullPath);
        }
    }
}
