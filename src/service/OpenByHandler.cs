using file_runner.common;
using file_runner.vo;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace file_runner.service
{
    /**
     * 打开方式
     */
    public class OpenByHandler : BaseHandler
    {
        public OpenByHandler(Config config) : base(config) { }

        public override object handle(BaseReq generalReq)
        {
            OpenByReq req = (OpenByReq)generalReq;
            string content = extractContent(req.url).Trim();
            // A null result means the content did not split into target and method, so the request
            // is rejected with the original URL in the message.
            string[] arr = CommonUtil.splitByTwoAt(content);
            if (arr == null)
            {
                throw new Exception("地址格式有误，无法打开：\r\n" + req.url);
            }
            string path = arr[0];   //文件路径
            string method = arr[1]; //打开方式
            // The name before alias replacement is kept so the error message shows what the user
            // wrote.
            string methodStr = method;
            //目标
            string srcPath = null;
            //目标文件是否需要加引号
            bool wrapTargetWithQuote = true;
            //http://,https://
            if (path.StartsWith("http://") || path.StartsWith("https://"))
            {
                srcPath = path.Trim();
            }
            //txt://
            else if (path.StartsWith("txt://"))
            {
                srcPath = (path.StartsWith("txt:///") ? path.Substring("txt:///".Length) : path.Substring("txt://".Length)).Trim();
                // The text is substituted as is into the command, without surrounding quotes.
                wrapTargetWithQuote = false;
            }
            //共用路径片段
            else
            {
                ParsePathResult parsePathResult = PathUtil.tryParseValidPath(path);
                if (!parsePathResult.succ || !parsePathResult.isFile)
                {
                    throw new Exception("文件不存在，无法打开：\r\n" + path);
                }
                srcPath = parsePathResult.validPath;
            }
            //打开方式别名的替换
            if (req.openersMap != null && req.openersMap.Keys.Contains(method))
            {
                // An alias maps to its configured method string, which then goes through the
                // photo, %1 or executable tests below.
                method = req.openersMap[method];
            }
            if ("photo" == method)
            {
                CommonCmdExecutor.openByPhotoViewer(srcPath);
                return null;
            }
            else if (method.Contains("%1"))
            {
                // Each space followed by a backslash becomes a line break. For example, "cd x
                // \copy %1" becomes the two batch lines "cd x" and "copy %1".
                string cmd = method.Replace(" \\", "\r\n");
                runCmd(cmd, srcPath, config, wrapWithQuote: wrapTargetWithQuote);
                return null;
            }
            else
            {
                ParsePathResult appPathResult = PathUtil.tryParseValidPath(method);
                if (!appPathResult.succ || !appPathResult.isFile)
                {
                    throw new Exception("未找到指定的打开方式：\r\n" + methodStr);
                }
                else
                {
                    // The resolved program's workDir becomes the working directory when it is not
                    // blank.
                    runByApp(appPathResult.validPath, appPathResult.workDir, srcPath, wrapWithQuote: wrapTargetWithQuote);
                    return null;
                }
            }
        }

        /// <summary>
        /// 将命令中的%1替换为目标后，写入临时批处理文件并执行
        /// </summary>
        private void runCmd(string cmd, string filePath, Config config, bool wrapWithQuote = true)
        {
            // For example, C:\a b.txt becomes "C:\a b.txt", so a path containing spaces stays one
            // argument.
            string target = wrapWithQuote ? "\"" + filePath + "\"" : filePath;
            cmd = cmd.Replace("%1", target);
            string batPath = CommonUtil.getRandomFilePath(config.workDir, ".bat");
            // The command is written as GBK-encoded bytes rather than through a text writer's
            // default encoding.
            File.WriteAllBytes(batPath, Encoding.GetEncoding("GBK").GetBytes(cmd));
            Process.Start(batPath);
        }

        /// <summary>
        /// 使用指定程序打开目标
        /// </summary>
        private void runByApp(string appPath, string dir, string filePath, bool wrapWithQuote = true)
        {
            string target = wrapWithQuote ? "\"" + filePath + "\"" : filePath;
            ProcessStartInfo startInfo = new ProcessStartInfo(appPath, target);
            //设置工作目录
            if (dir != null && "" != dir.Trim())
            {
                startInfo.WorkingDirectory = dir.Trim();
            }
            Process.Start(startInfo);
        }
    }
}
