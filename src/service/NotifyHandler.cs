/*
 * Shows toast notifications stacked upward from the bottom right of the primary screen's working
 * area and closes each one after a delay. handle builds a ToastForm on the main form's thread,
 * adds it to the synchronized toasts list, positions it with relocateToastsTop and schedules
 * closeToast after 6000 ms. closeToast ignores forms that are disposed or no longer in the list,
 * so the timed close and the close callback handed to ToastForm can both fire. A toast leaves the
 * list only after it is hidden or has finished sliding out.
 */
using file_runner.common;
using file_runner.vo;
using System;
using System.Collections;
using System.Windows.Forms;

namespace file_runner.service
{
    public class NotifyHandler : BaseHandler
    {
        //弹窗集合
        private ArrayList toasts = ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// This single animator does the fade-in on show and the slide-out on delayed close for
        /// every toast.
        /// </summary>
        private FormAnimateManager animateManager = new FormAnimateManager();

        public NotifyHandler(Config config) : base(config)
        {
        }

        public override object handle(BaseReq req)
        {
            NotifyReq notifyReq = (NotifyReq)req;
            InvokeUtil.autoInvoke(config.mainForm, delegate () {
                ToastForm toast = new ToastForm(notifyReq.pic, notifyReq.title, notifyReq.body, closeToast);
                // Parent and MdiParent are cleared so the toast is shown as its own top-level form
                // and not as a child control.
                toast.Parent = null;
                toast.MdiParent = null;
                toasts.Add(toast);
                relocateToastsTop();
                // closeToast is called with delay left at its default of true, so after 6 seconds
                // the toast slides out instead of vanishing.
                CommonUtil.delayAction(6000, delegate () {
                    closeToast(toast);
                });
            });
            return null;
        }

        private void closeToast(ToastForm toast, bool delay = true)
        {
            //空的不处理
            if (toast == null || toast.IsDisposed)
            {
                return;
            }
            //已关闭的不重复处理
            if (!toasts.Contains(toast))
            {
                return;
            }
            closeAndDisposeToastCore(toast, delay);
        }

        /// <summary>
        /// With delay false the form is hidden, removed and disposed at once. Otherwise it moves
        /// right by one toast width plus margin plus 1 pixel, and removal and disposal run in the
        /// animation's completion callback.
        /// </summary>
        private void closeAndDisposeToastCore(ToastForm toast, bool delay = true)
        {
            //不延时
            if (!delay)
            {
                //隐藏
                InvokeUtil.autoInvoke(toast, delegate () {
                    toast.Hide();
                });
                //移除
                toasts.Remove(toast);
                //销毁
                try
                {
                    toast.Dispose();
                }
                catch (Exception) { }
            }
            //延时
            else
            {
                //向右淡出消失
                animateManager.moveOut(toast, ToastForm.TOAST_WIDTH + ToastForm.TOAST_MARGIN + 1, true, delegate () {
                    //移除
                    toasts.Remove(toast);
                    //销毁
                    try
                    {
                        toast.Dispose();
                    }
                    catch (Exception) { }
                });
            }

        }

        /// <summary>
        /// Only toasts still flagged firstShow get positioned. Toasts already on screen stay where
        /// they are and only set the highest occupied Top.
        /// </summary>
        private void relocateToastsTop()
        {
            InvokeUtil.autoInvoke(config.mainForm, delegate () {
                try
                {
                    //新弹窗位置
                    int newLeft = Screen.PrimaryScreen.WorkingArea.Width - ToastForm.TOAST_WIDTH - ToastForm.TOAST_MARGIN;
                    // Each new toast goes one toast height plus a 5-pixel gap above the highest
                    // toast already shown.
                    int move = ToastForm.TOAST_HEIGHT + 5;

                    //已显示窗口的最小Top位置
                    int minTop = Screen.PrimaryScreen.WorkingArea.Height;
                    foreach (Object o in toasts)
                    {
                        ToastForm toast = (ToastForm)o;
                        // minTop starts at the working-area height. With no toast shown, the first
                        // new one therefore lands at height minus (TOAST_HEIGHT + 5).
                        if (!toast.firstShow)
                        {
                            if (toast.Top < minTop)
                            {
                                minTop = toast.Top;
                            }
                        }
                    }

                    //调整位置
                    foreach (Object o in toasts)
                    {
                        ToastForm toast = (ToastForm)o;
                        // Lowering minTop after each placement stacks several pending toasts one
                        // above another instead of overlapping them.
                        if (toast.firstShow)
                        {
                            //同时更改firstShow为false，防止重复一起
                            toast.firstShow = false;
                            //显示
                            toast.Show(config.mainForm);
                            //校准位置
                            toast.Left = newLeft;
                            // For example, with a working height of 1000 and a shown toast at Top
                            // 900, a new toast gets Top 900 - (TOAST_HEIGHT + 5).
                            toast.Top = minTop - move;
                            //渐变动画
                            animateManager.fadeIn(toast, 200);
                            //更新已显示窗口的最小Top位置和新窗口Top
                            minTop = minTop - move;
                        }
                    }

                }
                catch (Exception) { 
                }
            });
        }
    }
}
