/*
 * Exports the result bitmap as a Word document. The image is first saved to a randomly named
 * temporary .jpg file in config.workDir. WordUtil.img2Doc then builds the document at
 * resultFullPath from that file.
 */
using file_runner.common;
using file_runner.vo;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace file_runner.service {
    class SaveWordHandler : ResultHandler {
        public override Hashtable handle(Bitmap resultImg, Config config, string resultFullPath) {
            string tmpImgPath = CommonUtil.getRandomFilePath(config.workDir, ".jpg");
            resultImg.Save(tmpImgPath);
            // The bitmap is released once its pixels are on disk. From here on, only the temporary
            // file is used.
            CommonUtil.dispose(resultImg);
            try {
                WordUtil.img2Doc(tmpImgPath, resultFullPath, config.workDir);
            } finally {
                // The temporary image is removed whether or not the conversion succeeds.
                File.Delete(tmpImgPath);
            }
            Hashtable result = new Hashtable();
            result.Add("title", "已导出word文档");
            result.Add("body", "文档已保存在: \r\n" + resultFullPath);
            return result;
        }

    }
}
