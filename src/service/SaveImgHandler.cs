/*
 * Writes the result bitmap to resultFullPath, disposes it, and returns a title/body notice that
 * includes the saved path.
 */
using file_runner.common;
using file_runner.vo;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace file_runner.service {
    class SaveImgHandler : ResultHandler {
        public override Hashtable handle(Bitmap resultImg, Config config, string resultFullPath) {
            resultImg.Save(resultFullPath);
            // The handler owns resultImg and releases it before returning.
            CommonUtil.dispose(resultImg);
            Hashtable result = new Hashtable();
            result.Add("title", "已导出图片");
            result.Add("body", "图片已保存在: \r\n" + resultFullPath);
            return result;
        }

    }
}
