/*
 * Entry point. It loads config.json from the executable's folder and shows a message box and stops
 * if the configured port is already taken; otherwise it runs MainForm until the window closes.
 * loadConfig resolves relative paths against that folder and creates the work and cache folders.
 * The test fixture calls loadConfig directly.
 */
using file_runner.common;
using file_runner.vo;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace file_runner
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            Config config = loadConfig(AppDomain.CurrentDomain.BaseDirectory);
            // Checked before any window or listener exists, so a busy port ends the program with
            // only the message.
            if (CommonUtil.isPortInUse(config.port))
            {
                MessageBox.Show("端口" + config.port + "已被占用，程序无法启动", "file_runner");
                return;
            }
            Application.Run(new MainForm(config));
        }

        //读取baseDir下的config.json，相对路径以baseDir为准，并创建缺少的工作目录和缓存目录
        public static Config loadConfig(string baseDir)
        {
            Config config = SerializeUtil.jsonStr2Obj<Config>(File.ReadAllText(Path.Combine(baseDir, "config.json"), Encoding.UTF8));
            // Null or blank paths are kept as they are. Others become absolute: with baseDir
            // C:\app\, "cache" becomes C:\app\cache, and an absolute path stays itself because
            // Path.Combine ignores baseDir then.
            Func<string, string> fullPath = path => string.IsNullOrWhiteSpace(path) ? path : Path.GetFullPath(Path.Combine(baseDir, path));
            config.mapsDir = fullPath(config.mapsDir);
            config.workDir = fullPath(config.workDir);
            config.cacheDir = fullPath(config.cacheDir);
            config.imgPathTxt = fullPath(config.imgPathTxt);
            config.imgPathPhoto = fullPath(config.imgPathPhoto);
            config.imgPathCmd = fullPath(config.imgPathCmd);
            config.imgPathMenu = fullPath(config.imgPathMenu);
            config.imgPathFolder = fullPath(config.imgPathFolder);
            // CreateDirectory does nothing for a folder that exists. A null workDir or cacheDir
            // reaches this call unchanged, since fullPath keeps nulls.
            Directory.CreateDirectory(config.workDir);
            Directory.CreateDirectory(config.cacheDir);
            return config;
        }
    }
}
