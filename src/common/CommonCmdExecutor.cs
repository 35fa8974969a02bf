/*
 * Opens an image full screen in the Windows Photo Viewer by having rundll32.exe call into
 * PhotoViewer.dll under Program Files.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace file_runner.common
{
    //常用系统命令
    public class CommonCmdExecutor
    {
        //用Windows照片查看器打开图片
        public static void openByPhotoViewer(string path)
        {
            string viewerDll = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Windows Photo Viewer", "PhotoViewer.dll");
            ProcessStartInfo startInfo = new ProcessStartInfo("rundll32.exe", "\"" + viewerDll + "\", ImageView_Fullscreen " + path);
            // rundll32.exe is started directly as a process, not through the shell.
            startInfo.UseShellExecute = false;
            Process.Start(startInfo);
        }
    }
}
