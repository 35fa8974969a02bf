/*
 * Animates WinForms windows with a WinForms Timer that ticks every 15 ms. fadeIn raises Opacity
 * from 0 to 1, and moveOut slides a window right over 20 ticks, optionally fading it, then runs a
 * callback. Each builds a frame closure with its own step counter and hands it to animate. animate
 * stops and disposes the timer once the frame reports completion or the window has been disposed.
 */
using System;
using System.Windows.Forms;

namespace file_runner.common
{
    //窗口的淡入、移出动画
    public class FormAnimateManager
    {
        private static readonly int INTERVAL = 15;
        private static readonly int MOVE_STEPS = 20;

        //在ms毫秒内淡入，须在界面线程调用
        public void fadeIn(Form form, int ms)
        {
            // For example, 300 ms gives 20 steps of 0.05 opacity. Anything under 15 ms still gives
            // one step, so the form always ends fully opaque.
            int steps = Math.Max(1, ms / INTERVAL);
            int step = 0;
            form.Opacity = 0;
            animate(form, delegate () {
                step++;
                form.Opacity = 1.0 * step / steps;
                return step >= steps;
            }, null);
        }

        //向右移出distance像素，fade为true时同时淡出，结束后回调；可在任意线程调用
        public void moveOut(Form form, int distance, bool fade, Action callback)
        {
            // Marshalled to the form's thread because the WinForms Timer raises Tick on the thread
            // that created it, which must run a message loop.
            InvokeUtil.autoInvoke(form, delegate () {
                int startLeft = form.Left;
                double startOpacity = form.Opacity;
                int step = 0;
                animate(form, delegate () {
                    step++;
                    // Uses integer math. A distance of 330 at step 7 moves 330*7/20 = 115 px, and
                    // step 20 lands exactly on startLeft + distance.
                    form.Left = startLeft + distance * step / MOVE_STEPS;
                    if (fade)
                    {
                        // Scales down from the opacity the form had at the start and reaches 0 on
                        // the last step.
                        form.Opacity = startOpacity * (MOVE_STEPS - step) / MOVE_STEPS;
                    }
                    return step >= MOVE_STEPS;
                }, callback);
            });
        }

        //逐帧执行frame直到其返回true，然后回调
        private void animate(Form form, Func<bool> frame, Action callback)
        {
            Timer timer = new Timer() { Interval = INTERVAL };
            timer.Tick += delegate {
                // A disposed form also ends the animation, and the callback still runs.
                if (form.IsDisposed || frame())
                {
                    timer.Stop();
                    timer.Dispose();
                    callback?.Invoke();
                }
            };
            timer.Start();
        }
    }
}
