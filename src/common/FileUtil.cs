/*
 * Deletes everything inside a directory but keeps the directory itself, and by default ignores
 * errors.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace file_runner.common
{
    public class FileUtil
    {
        //清空指定目录（quietly默认true）
        public static void clearDir(string dir, bool quietly = true)
        {
            try
            {
                // In quiet mode a failure partway through leaves the entries not yet deleted in
                // place, with no sign to the caller.
                clearDirInner(dir);
            }
            catch (Exception e)
            {
                if (!quietly)
                {
                    throw e;
                }
            }
        }

        //清空指定目录
        private static void clearDirInner(string dir)
        {
            // A missing directory counts as already empty.
            if (!Directory.Exists(dir))
            {
                return;
            }

            IEnumerable<FileSystemInfo> fileSystems = new DirectoryInfo(dir).EnumerateFileSystemInfos();
            foreach (FileSystemInfo fileSys in fileSystems)
            {
                // Files are deleted one at a time, and subdirectories are removed recursively with
                // their contents.
                if (fileSys is FileInfo)
                {
                    ((FileInfo)fileSys).Delete();
                }
                else if (fileSys is DirectoryInfo)
                {
                    ((DirectoryInfo)fileSys).Delete(true);
                }
            }
        }
    }
}
