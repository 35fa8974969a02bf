/*
 * Builds and splits URL strings with plain string operations. It wraps local paths as file URLs,
 * cuts a URL down to its host part, and resolves a link against the page it came from.
 * combineUrl(url, url2) strips an http or https scheme from the base, using http when there is
 * none, and passes the scheme and the rest to the three-argument overload, which does the
 * resolving. No Uri parsing is involved, so ports, fragments and encoded characters are carried
 * through as text.
 */
using System;

namespace file_runner.common
{
    public class HttpUrlHelper
    {
        /// <summary>
        /// 为路径增加file://协议
        /// </summary>
        /// <param name="path"></param>
        /// <param name="excludePaths"></param>
        /// <returns></returns>
        public static string wrapWithFileProtocol(string path, string[] excludePaths)
        {
            // Any entry of excludePaths equal to path (ordinal, case-sensitive) is returned
            // unchanged, before trimming or slash conversion; excludePaths must not be null.
            foreach (string f in excludePaths)
            {
                if (f.Equals(path))
                {
                    return f;
                }
            }
            if (path.StartsWith("file://"))
            {
                return path.Trim();
            }
            else
                return "file:///" + path.Replace("\\", "/").Trim();
        }

        /// <summary>
        /// 获取url中带协议部分和不带协议部分
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string getRootUrl(string url)
        {
            // The query is cut first so a slash inside it is not taken as the path start; a '?' at
            // index 0 is left in place.
            int c = url.IndexOf("?");
            if (c > 0)
            {
                url = url.Substring(0, c);
            }

            c = url.IndexOf("/");
            if (c > 0)
            {
                return url.Substring(0, c).Trim();
            }
            else
                return url.Trim();
        }

        /// <summary>
        /// 组合链接格式1 第二个参数有协议表示新的链接不改变协议
        /// </summary>
        /// <param name="protocol">之前url使用的协议</param>
        /// <param name="url">之前url</param>
        /// <param name="url2">新的url</param>
        /// <returns></returns>
        public static string combineUrl(string protocol, string url, string url2)
        {
            // Absolute http and https links are returned unchanged, ignoring protocol and url.
            if (url2.StartsWith("https://"))
            {
                return url2;
            }

            if (url2.StartsWith("http://"))
            {
                return url2;
            }

            if (url2.StartsWith("//"))
            {
                return protocol + url2.Substring(2);
            }

            // A root-relative link replaces everything from the base's first slash: url
            // "host/a/b.html" with "/c.js" gives protocol + "host/c.js"; url is expected without
            // its scheme.
            if (url2.StartsWith("/"))
            {
                int t = url.IndexOf("/");
                if (t > 0)
                {
                    return protocol + url.Substring(0, t) + url2;
                }
                else
                    return protocol + url + url2;
            }
            else
            {
                // Any other link replaces the last path segment: "host/a/b.html" with "img.png"
                // gives protocol + "host/a/img.png". A base with no slash past index 0 gets "/"
                // and the link appended.
                int c = url.LastIndexOf("/");
                if (c > 0)
                {
                    return protocol + url.Substring(0, c) + "/" + url2;
                }
                else
                    return protocol + url + "/" + url2;
            }
        }

        public static string combineUrl(string url, string url2)
        {
            string protocol = "";
            if (url.StartsWith("http://"))
            {
                protocol = "http://";
                url = url.Substring(protocol.Length);
            }

            if (url.StartsWith("https://"))
            {
                protocol = "https://";
                url = url.Substring(protocol.Length);
            }

            if ("" == protocol)
            {
                protocol = "http://";
            }

            return combineUrl(protocol, url, url2);
        }
    }
}
