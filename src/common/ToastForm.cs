/*
 * A borderless, topmost 320×80 window, kept out of the taskbar, that shows a picture, a bold title
 * and a body. A click on the window or on any of its three child controls calls closeCallback with
 * this toast and false. Placing and showing the toast is left to the caller, which reads
 * firstShow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace file_runner.common
{
    //右下角的无边框通知弹窗，点击后关闭
    public class ToastForm : Form
    {
        public static readonly int TOAST_WIDTH = 320;
        public static readonly int TOAST_HEIGHT = 80;
        public static readonly int TOAST_MARGIN = 10;

        //尚未显示过，由通知处理器定位后置为false
        public bool firstShow = true;

        public ToastForm(string pic, string title, string body, Action<ToastForm, bool> closeCallback)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            Size = new Size(TOAST_WIDTH, TOAST_HEIGHT);

            PictureBox picBox = new PictureBox() { Bounds = new Rectangle(10, 10, 60, 60), SizeMode = PictureBoxSizeMode.Zoom };
            //图片能加载时才显示
            try
            {
                picBox.Image = Image.FromFile(pic.StartsWith("file:///") ? pic.Substring("file:///".Length) : pic);
            }
            catch (Exception) { }
            // The text starts at x=80, right of the 60 px picture placed at x=10, and is 320-90 =
            // 230 px wide, leaving 10 px at the right edge.
            Label titleLabel = new Label() { Text = title, Bounds = new Rectangle(80, 8, TOAST_WIDTH - 90, 22), Font = new Font(Font, FontStyle.Bold) };
            Label bodyLabel = new Label() { Text = body, Bounds = new Rectangle(80, 32, TOAST_WIDTH - 90, TOAST_HEIGHT - 40) };
            Controls.AddRange(new Control[] { picBox, titleLabel, bodyLabel });

            EventHandler onClick = delegate { closeCallback(this, false); };
            Click += onClick;
            // Each child control takes its own clicks, so the handler is attached to every control
            // added above.
            foreach (Control control in Controls)
            {
                control.Click += onClick;
            }
        }
    }
}
