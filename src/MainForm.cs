/*
 * Builds the main window, which shows the loopback address being served. It creates Biz from the
 * config and an HttpService over Biz, and starts listening only once the window handle exists.
 */
using file_runner.service;
using file_runner.vo;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace file_runner
{
    //主窗口：显示监听地址，窗口句柄创建后开始监听
    public class MainForm : Form
    {
        public Biz biz { get; private set; }
        private HttpService httpService;

        public MainForm(Config config)
        {
            string address = "http://127.0.0.1:" + config.port + "/";
            Text = "file_runner";
            ClientSize = new Size(360, 80);
            Controls.Add(new Label() { Text = "正在监听：" + address, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            // Set before Biz is built, so anything given the config can reach this window to move
            // work onto its thread.
            config.mainForm = this;
            biz = new Biz(config);
            httpService = new HttpService(biz, address);
        }

        /// <summary>
        /// Listening starts here rather than in the constructor, so a request that must invoke on
        /// this window cannot arrive before the window has a handle.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            httpService.start();
        }
    }
}
