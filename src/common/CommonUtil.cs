/*
 * Stateless static helpers used across the program. They cover MD5 hashing, textbundle folder
 * detection, reading tags from info.json, splitting lists into groups, one-shot delayed actions,
 * string splitting and escaping, random file paths, byte comparison, and checking for TCP
 * listeners. The dispose and close overloads swallow exceptions, which lets other classes call
 * them from finally blocks without masking an earlier error. The private constructor means the
 * class is used only through its static members.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;

namespace file_runner.common
{
    public class CommonUtil
    {
        private CommonUtil() { }

        //生成md5
        public static string md5(string str)
        {
            // The result is 32 lowercase hex characters. Any exception, including a null input
            // rejected by GetBytes, yields "".
            string md5Str = "";
            System.Security.Cryptography.MD5 md5Obj = null;
            try
            {
                md5Obj = System.Security.Cryptography.MD5.Create();
                byte[] fromData = Encoding.UTF8.GetBytes(str);
                byte[] targetData = md5Obj.ComputeHash(fromData);
                for (int i = 0; i < targetData.Length; i++)
                {
                    md5Str += targetData[i].ToString("x2");
                }
            }
            catch
            {
                md5Str = "";
            }
            finally
            {
                if (md5Obj != null)
                {
                    try
                    {
                        // Clear releases the hash object. Errors from it are ignored so they
                        // cannot replace the computed result.
                        md5Obj.Clear();
                    }
                    catch
                    {

                    }
                }
            }
            return md5Str;
        }

        //判断是否map包目录
        public static bool isMapBundleDir(DirectoryInfo dir)
        {
            if (dir == null || !dir.Exists)
            {
                return false;
            }

            // The name needs at least one character before ".textbundle", so a folder named
            // exactly ".textbundle" is rejected.
            if (dir.Name.EndsWith(".textbundle") && dir.Name.Length > ".textbundle".Length)
            {
                // Both files must sit directly in the folder. The search pattern does not look
                // into subfolders.
                FileInfo[] textFile = dir.GetFiles("text.md");
                FileInfo[] infoJsonFile = dir.GetFiles("info.json");
                if (textFile != null && textFile.Length > 0 && infoJsonFile != null && infoJsonFile.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        //读取info.json中的标签
        public static List<string> getInfoJsonTags(string infoJsonPath)
        {
            // A missing file or invalid JSON throws to the caller. A "tags" value that is not an
            // array throws on the cast below, while a missing key gives an empty list.
            string infoJsonStr = File.ReadAllText(infoJsonPath, Encoding.UTF8);
            JObject infoJsonObj = JObject.Parse(infoJsonStr);
            JArray tagsObjs = (JArray)infoJsonObj["tags"];
            if (tagsObjs == null || tagsObjs.Count == 0)
            {
                return new List<string>();
            }
            List<string> tagList = new List<string>();
            foreach (JToken item in tagsObjs)
            {
                tagList.Add(item.ToString());
            }
            return tagList;
        }

        //均匀分组，如果总量小于最大分组数则每个分组分配一个项目
        public static List<List<T>> splitGroups<T>(List<T> list, int maxGroupCnt)
        {
            List<List<T>> result = new List<List<T>>();
            // With fewer items than groups, each item gets its own group, so the result has
            // list.Count groups. An empty list gives an empty result.
            if (list.Count < maxGroupCnt)
            {
                list.ForEach((item) =>
                {
                    List<T> group = new List<T>();
                    group.Add(item);
                    result.Add(group);
                });

                return result;
            }

            // maxGroupCnt must be positive, because zero reaches this division. For 10 items in 3
            // groups, the base size is 3 with a remainder of 1, so the sizes are 4, 3, 3.
            int baseGroupSize = list.Count / maxGroupCnt;
            int diffAddGroupCnt = list.Count % maxGroupCnt;
            int lastIndexInAll = -1;
            for (int i = 0; i < maxGroupCnt; i++)
            {
                List<T> group = new List<T>();
                int thisGroupSize = baseGroupSize + (i < diffAddGroupCnt ? 1 : 0);
                for (int ii = 0; ii < thisGroupSize; ii++)
                {
                    // Pre-increments the running index, so items go out in their original order
                    // across the groups.
                    group.Add(list[lastIndexInAll = lastIndexInAll + 1]);
                }
                result.Add(group);
            }

            return result;
        }

        //延迟指定毫秒数后执行一次操作
        public static void delayAction(int ms, Action action)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so action runs off the
            // calling thread, for example not on a UI thread.
            System.Timers.Timer timer = new System.Timers.Timer(ms);
            timer.Elapsed += (sender, e) =>
            {
                action.Invoke();
                timer.Close();
                try
                {
                    timer.Dispose();
                }
                catch (Exception) { }
                timer = null;
            };
            // With AutoReset false the timer fires only once, after which the handler releases it.
            timer.AutoReset = false;
            timer.Enabled = true;
        }

        //以@@将字符串分割为两部分，匹配失败返回null
        public static string[] splitByTwoAt(string str)
        {
            // The lazy first group splits at the first "@@". For example, "a@@b@@c" gives ["a",
            // "b@@c"]. Each side needs at least one character, and "." does not match a newline.
            Regex reg = new Regex(@"^(.+?)[@][@](.+)$");
            Match match = reg.Match(str);
            if (!match.Success)
            {
                return null;
            }

            return new string[] { match.Groups[1].Value.Trim(), match.Groups[2].Value.Trim() };
        }

        //从文件名剔除特殊字符
        public static string escapeSpecialLetters(string str, string ext = "")
        {
            // Replacements run left to right. For example, "a/b: c+d" becomes "a_b: c+d", then
            // "a_b c+d", then "a_b cplusd", and finally "a_bcplusd" before ext is appended.
            return str.Replace("\\", "_").Replace("/", "_").Replace(":", "").Replace("*", "").Replace("?", "").Replace("\"", "").Replace("<", "[").Replace(">", "]").Replace("|", "_").Replace("+", "plus").Replace("%", "pct").Replace(" ", "") + ext;
        }

        //生成随机文件名
        public static string getRandomFilePath(string dir, string ext)
        {
            // A GUID as 32 lowercase hex digits with the hyphens removed. ext is appended as
            // given, so the caller must supply the leading dot.
            string fileName = System.Guid.NewGuid().ToString().ToLower().Replace("-", "");
            return Path.Combine(dir, fileName + (null == ext || "" == ext.Trim() ? "" : ext));
        }

        //比对两段byte数据
        public static bool isByteArraySame(byte[] bs, byte[] bs2)
        {
            // Returns false if either array is null, including when both are null.
            if (bs == null || bs2 == null)
            {
                return false;
            }
            // The same array instance is equal to itself without a byte-by-byte comparison.
            if (bs == bs2)
            {
                return true;
            }

            int bsLen = bs.Length;
            int bs2Len = bs2.Length;
            if (bsLen != bs2Len)
            {
                return false;
            }

            for (int i = 0; i < bsLen; i++)
            {
                if (bs[i] != bs2[i])
                {
                    return false;
                }
            }
            return true;
        }

        //判断端口是否已被使用
        public static bool isPortInUse(int port)
        {
            //获取本地计算机的网络连接和通信统计数据的信息  
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            //获取本地计算机上处于监听状态的TCP端点

            IPEndPoint[] ipsTCP = ipGlobalProperties.GetActiveTcpListeners();

            // Only active TCP listeners are checked. UDP ports and ports held by connected sockets
            // do not count as in use.
            foreach (IPEndPoint ip in ipsTCP)
            {
                if (ip.Port == port)
                {
                    return true;
                }
            }

            return false;
        }

        //释放资源
        public static void dispose(IDisposable obj)
        {
            if (obj != null)
            {
                try
                {
                    obj.Dispose();
                }
                catch (Exception) { }
                obj = null;
            }
        }

        //批量释放资源
        public static void dispose(List<IDisposable> objs)
        {
            if (objs == null)
            {
                return;
            }

            foreach (IDisposable obj in objs)
            {
                // Each element is released separately, so a null entry or one failing Dispose does
                // not stop the others.
                dispose(obj);
            }
        }

        //批量释放资源
        public static void dispose(params IDisposable[] objs)
        {
            if (objs == null)
            {
                return;
            }

            foreach (IDisposable obj in objs)
            {
                // Same behavior as the list overload, which lets callers pass a fixed set such as
                // an icon, a bitmap and an image at once.
                dispose(obj);
            }
        }

        //关闭资源
        public static void close(Stream stream)
        {
            if (stream != null)
            {
                try
                {
                    // Exceptions from Close are swallowed, just as in dispose.
                    stream.Close();
                }
                catch (Exception) { }
                stream = null;
            }
        }

        //批量关闭资源
        public static void close(List<Stream> streams)
        {
            if (streams == null)
            {
                return;
            }

            foreach (Stream stream in streams)
            {
                close(stream);
            }
        }

        //批量关闭资源
        public static void close(Stream[] streams)
        {
            if (streams == null)
            {
                return;
            }

            foreach (Stream stream in streams)
            {
                close(stream);
            }
        }
    }
}
