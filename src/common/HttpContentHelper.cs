/*
 * Pulls values out of an HTML string with regular expressions: the meta-refresh target, a script
 * location.href target, the icon link and the page title. Each extractor first removes comments so
 * that markup inside them is not matched. The URL extractors throw when nothing is found, while
 * getTitle returns null.
 */
using file_runner.vo;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace file_runner.common
{
    //http后端响应内容工具
    public class HttpContentHelper
    {
        //从html页面中读取meta标签指定的refresh跳转url
        public static string getMetaRefreshUrl(string html)
        {
            //正则提取
            html = removeComments(html);
            // The letters of "meta" and "refresh" match in either case, but "http-equiv" must be
            // lowercase. The first matching tag wins.
            string regex = @"[<][ \t\r\n]*[mM][eE][tT][aA][^<>]+http[-]equiv[ \t\r\n]*=[ \t\r\n]*['""][Rr][Ee][Ff][Rr][Ee][Ss][Hh]['""][^<>]*[/]?[>]";
            Match match = Regex.Match(html, regex);
            if (match == null || !match.Success)
            {
                throw new Exception("未找到meta标签：<meta http-equiv = 'Refresh'");
            }
            // For content="0; url=/home", this gives "/home". The value stops at the first quote
            // character.
            match = Regex.Match(match.Groups[0].Value, "url[ \t\r\n]*=([^'\"]+?)['\"]", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new Exception("未找到favicon");
            }
            if (match.Groups.Count < 2)
            {
                throw new Exception("未找到favicon");
            }
            return match.Groups[1].Value.Trim();
        }

        //从html中读取script脚本location.href指定的坐标跳转url
        public static string getScriptLocationHref(string html)
        {
            //正则提取
            html = removeComments(html);
            // The first assignment in single or double quotes wins. For example, location.href =
            // '/next' gives "/next".
            string regex = @"location.href[ \t\r\n]*=[ \t\r\n]*['""]([^'""]+?)['""]";
            Match match = Regex.Match(html, regex);
            if (match == null || !match.Success || match.Groups == null || match.Groups.Count < 2)
            {
                throw new Exception("未找到脚本中的地址跳转（location.href='xxx'）");
            }
            return match.Groups[1].Value.Trim();
        }

        //从html页面中读取图标
        public static string getFavIconUrl(string html)
        {
            //正则提取
            html = removeComments(html);
            // Matches a link whose rel value ends in "icon" or "icon-precomposed", such as
            // "shortcut icon" or "apple-touch-icon-precomposed". The first one in the document
            // wins.
            string regex = @"[<][ \t\r\n]*[lL][iI][nN][kK][^<>]+rel[ \t\r\n]*=[ \t\r\n]*['""][^'""]*icon([-]precomposed)?['""][^<>]*[/]?[>]";
            Match match = Regex.Match(html, regex);
            if (match == null || !match.Success)
            {
                throw new Exception("未找到favicon");
            }
            // The lazy group stops at the first closing quote after href=.
            match = Regex.Match(match.Groups[0].Value, "href[ \t\r\n]*=[ \t\r\n]*['\"](.+?)['\"]");
            if (!match.Success)
            {
                throw new Exception("未找到favicon");
            }
            if (match.Groups.Count < 2)
            {
                throw new Exception("未找到favicon");
            }
            return match.Groups[1].Value.Trim();
        }

        //从响应内容中取出页面标题
        public static string getTitle(string html)
        {
            //先移除注释
            html = removeComments(html);

            //正则提取
            string regex = @"[<][ \t\r\n]*[tT][iI][tT][lL][eE][ \t\r\n]*[>](.+?)[<][/][ \t\r\n]*[tT][iI][tT][lL][eE][ \t\r\n]*[>]";
            // "." does not match a newline, so a title split over several lines returns null.
            Match match = Regex.Match(html, regex);
            if (match == null || !match.Success || match.Groups.Count < 2)
            {
                return null;
            }
            return match.Groups[1].Value.Trim();
        }

        //从html代码中移除所有html注释
        public static string removeComments(string html)
        {
            while (true)
            {
                int start = html.IndexOf("<!--");
                // Searches for the end marker starting at the opening marker, so a stray "-->"
                // before it is ignored. For example, "a<!--x-->b" becomes "ab".
                int end = html.IndexOf("-->", start < 0 ? 0 : start);
                // An unclosed "<!--" stops the loop and leaves the rest of the text unchanged.
                if (0 <= start && start < end)
                {
                    html = (start > 0 ? html.Substring(0, start) : "") + html.Substring(end + "-->".Length);
                }
                else
                {
                    break;
                }
            }
            return html;
        }
    }
}
