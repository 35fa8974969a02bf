/*
 * Saves the clipboard's image or file either into the requested saveDir or, for upload, into the
 * work directory before posting it with the upload token. handle picks one of four paths from the
 * img and saveToPicHost flags. Each clipboard read runs through InvokeUtil on the main form, and
 * each path throws when the clipboard holds nothing usable. Local saves return the file name.
 * Uploads return the server's data under url, and the attachment paths also return the title.
 */
using file_runner.common;
using file_runner.vo;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.IO;

namespace file_runner.service
{
    /// <summary>
    /// 将剪切板中的文件或者图片保存在一个临时目录中，再请求上传接口
    /// </summary>
    public class SaveFileFromClipboardHandler : BaseHandler
    {
        public SaveFileFromClipboardHandler(Config config) : base(config) { }

        //上传结果
        private class UploadResult
        {
            /// <summary>
            /// The upload reply is read from JSON into these properties. code "0" means success,
            /// and data then holds the uploaded address.
            /// </summary>
            public string code { get; set; }
            public string data { get; set; }
            public string errCode { get; set; }
            public string errMsg { get; set; }
        }



        public override object handle(BaseReq baseReq)
        {
            SaveFileFromClipboardReq req = (SaveFileFromClipboardReq)baseReq;
            //文件
            if (req.img && req.saveToPicHost)
            {
                // Images bound for upload are first saved into config.workDir, not req.saveDir.
                return saveImgToHost(req);
            }
            else if (req.img && !req.saveToPicHost)
            {
                return saveImgLocal(req);
            }
            else if (!req.img && req.saveToPicHost)
            {
                return saveAttToHost(req);
            }
            else if (!req.img && !req.saveToPicHost)
            {
                return saveAttLocal(req);
            }
            else
            {
                throw new Exception("未知的操作");
            }
        }

        /// <summary>
        /// 保存图片到本地
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private Hashtable saveImgLocal(SaveFileFromClipboardReq req)
        {
            Hashtable data = new Hashtable();

            string targetFileName = null;
            //上传到本地某个目录
            bool rst = (bool)InvokeUtil.autoInvokeForResult(config.mainForm, delegate () { return ClipboardUtil.trySaveImg(req.saveDir, out targetFileName); });

            // A false result from the clipboard helper means there was no image to save.
            if (!rst)
            {
                throw new Exception("未能从剪切板获取图片");
            }

            data.Add("filename", targetFileName);
            return data;
        }

        /// <summary>
        /// 保存图片到图床
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private Hashtable saveImgToHost(SaveFileFromClipboardReq req)
        {
            Hashtable data = new Hashtable();

            string targetFileName = null;
            //上传到图床
            bool rst = (bool)InvokeUtil.autoInvokeForResult(config.mainForm, delegate () { return ClipboardUtil.trySaveImg(config.workDir, out targetFileName); });

            if (!rst)
            {
                throw new Exception("未能从剪切板获取图片");
            }

            // The name returned by trySaveImg is joined to workDir, so it is taken as relative to
            // that directory.
            string srcFilePath = Path.Combine(config.workDir, targetFileName);
            string srclocalResultJson = HttpRequestHelper.uploadForJson(config.uploadImgUrl, srcFilePath, config.uploadToken);
            UploadResult uploadResult = (UploadResult)SerializeUtil.jsonStr2Obj(srclocalResultJson, typeof(UploadResult));
            // Any code other than the string "0", including a missing one, counts as failure, and
            // the server's errMsg becomes the exception message.
            if (!"0".Equals(uploadResult.code))
            {
                throw new Exception(uploadResult.errMsg);
            }

            data.Add("url", uploadResult.data);
            return data;
        }

        /// <summary>
        /// 保存附件到本地
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private Hashtable saveAttLocal(SaveFileFromClipboardReq req)
        {
            Hashtable data = new Hashtable();

            string targetFileName = null;
            string title = null;
            //上传到本地某个目录
            bool rst = (bool)InvokeUtil.autoInvokeForResult(config.mainForm, delegate () { return ClipboardUtil.trySaveFile(req.saveDir, out targetFileName, out title); });

            if (!rst)
            {
                throw new Exception("未能从剪切板获取附件");
            }

            // The clipboard title is returned alongside the saved file name for the caller to use.
            data.Add("filename", targetFileName);
            data.Add("title", title);
            return data;
        }

        /// <summary>
        /// 保存附件到图床
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private Hashtable saveAttToHost(SaveFileFromClipboardReq req)
        {
            Hashtable data = new Hashtable();

            string targetFileName = null;
            string title = null;
            //上传到图床
            bool rst = (bool)InvokeUtil.autoInvokeForResult(config.mainForm, delegate () { return ClipboardUtil.trySaveFile(config.workDir, out targetFileName, out title); });

            if (!rst)
            {
                throw new Exception("未能从剪切板获取附件");
            }

            //原文件
            string srcFilePath = Path.Combine(config.workDir, targetFileName);

            //目标文件目录
            string targetDir = Path.Combine(config.workDir, DateTime.Now.Ticks.ToString());
            // Each call gets its own folder named by the current tick count. The temporary file is
            // then moved there under the clipboard title so it uploads with that name.
            Directory.CreateDirectory(targetDir);
            //目标文件路径
            string dstFilePath = Path.Combine(targetDir, title);
            //原文件重命名为目标文件
            File.Move(srcFilePath, dstFilePath);

            //开始上传
            string localResultJson = HttpRequestHelper.uploadForJson(config.uploadAttUrl, dstFilePath, config.uploadToken);
            // The reply is checked the same way as for images, and uploadAttUrl is used instead of
            // uploadImgUrl.
            UploadResult uploadResult = (UploadResult)SerializeUtil.jsonStr2Obj(localResultJson, typeof(UploadResult));
            if (!"0".Equals(uploadResult.code))
            {
                throw new Exception(uploadResult.errMsg);
            }

            data.Add("url", uploadResult.data);
            // The title is returned with the url so the caller has the attachment's original name.
            data.Add("title", title);
            return data;
        }
    }
}
