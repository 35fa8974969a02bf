/*
 * Turns a URL request into a Windows "start" command, writes it to a GBK-encoded batch file under
 * the configured work directory, and launches that file with a console window. The request is cast
 * to UrlReq, and the handler returns null once the process has been started.
 */
using file_runner.common;
using file_runner.vo;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Windows.Forms;

namespace file_runner.service
{
    public class StartProtocolHandler : BaseHandler
    {
        public StartProtocolHandler(Config config) : base(config)
        {
        }

        public override Object handle(BaseReq generalReq)
        {
            // The first quoted argument of start is a window title, and the current tick count
            // makes it differ from call to call.
            UrlReq req = (UrlReq)generalReq;
            
            //构建启动程序的shell命令行
            String shell = "start \"win_" + DateTime.Now.Ticks + "\" " + extractContent(req.url).Trim();
            // Catches a backslash after either an ASCII space or a full-width space.
            if (shell.Contains(" \\") || shell.Contains("　\\"))
            {//如果包含多行命令，控制台通过start方式启动会误认为\符号的下一行是另起一个新的命令，这是错的，先抛异常
                throw new Exception("多行命令不支持用start方式打开");
            }
            //将命令写到一个新bat文件里
            string batPath = System.IO.Path.Combine(config.workDir, DateTime.Now.Ticks + ".bat");
            System.IO.File.WriteAllText(batPath, shell, Encoding.GetEncoding("GBK"));
            //启动
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();
            start.CreateNoWindow = false;//false表示允许创建窗口,这种方式可以打开cmd界面
            start.FileName = batPath;// 批处理文件的路径  
            // Process.Start does not wait for the batch file to finish.
            System.Diagnostics.Process.Start(start);
            return null;
        }
    }
}
