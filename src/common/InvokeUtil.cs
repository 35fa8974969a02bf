/*
 * Runs delegates on a form's UI thread. autoInvoke posts asynchronously with BeginInvoke when
 * called from another thread and runs inline otherwise. autoInvokeForResult blocks with Invoke so
 * it can return the delegate's value.
 */
using System;
using System.Windows.Forms;

namespace file_runner.common
{
    public class InvokeUtil
    {
        public static void autoInvoke(Form form, Action action)
        {
            if (form.InvokeRequired)
            {
                // Returns before action runs, so callers cannot rely on its effects right after
                // the call.
                form.BeginInvoke(action);
            }
            else
                action();
        }

        public static object autoInvokeForResult(Form form, Func<object> action)
        {
            if (form.InvokeRequired)
            {
                return form.Invoke(action);
            }
            else
                return action();
        }
    }
}
