/*
 * Copies a rendered result bitmap to the clipboard, disposes the bitmap, and returns a title/body
 * notice for the caller to show.
 */
using file_runner.common;
using file_runner.vo;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace file_runner.service {
    class CpImgToClipboardHandler : ResultHandler {
        public override Hashtable handle(Bitmap resultImg, Config config, string resultFullPath) {
            InvokeUtil.autoInvokeForResult(config.mainForm, delegate {
                // The clipboard gets a clone, so disposing resultImg below leaves the clipboard
                // copy untouched.
                Clipboard.SetImage(resultImg.Clone() as Image);
                return null;
            });
            CommonUtil.dispose(resultImg);
            Hashtable result = new Hashtable();
            result.Add("title", "已生成截图");
            result.Add("body", "截图已保存在剪切板");
            return result;
        }

    }
}
