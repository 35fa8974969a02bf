/*
 * Settings read from config.json by Newtonsoft.Json, plus the main window, which is set at run
 * time. Program.loadConfig makes the path settings absolute and creates workDir and cacheDir.
 */
using Newtonsoft.Json;
using System.Windows.Forms;

namespace file_runner.vo
{
    //程序配置，由exe同目录下的config.json读入
    public class Config
    {
        //主窗口，剪切板和弹窗操作经它转到界面线程，不是配置项
        [JsonIgnore]
        public Form mainForm { get; set; }
        //服务监听的端口
        public int port { get; set; }
        //思维导图所在目录
        public string mapsDir { get; set; }
        //临时文件目录
        public string workDir { get; set; }
        //图标缓存目录
        public string cacheDir { get; set; }
        //各种打开方式的角标图片
        public string imgPathTxt { get; set; }
        public string imgPathPhoto { get; set; }
        public string imgPathCmd { get; set; }
        public string imgPathMenu { get; set; }
        public string imgPathFolder { get; set; }
        //图床的上传地址及令牌
        public string uploadImgUrl { get; set; }
        /// <summary>
        /// Pictures are uploaded to uploadImgUrl and other files to uploadAttUrl. The tests point
        /// both at one local host that checks uploadToken as a bearer token.
        /// </summary>
        public string uploadAttUrl { get; set; }
        public string uploadToken { get; set; }
    }
}
