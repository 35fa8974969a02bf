/*
 * Base for one parsed search term. Each subclass decides per map whether it passes, returning an
 * item or null, using the shared keyword, the searchMatched flag and a case-insensitive locator.
 */
using System;

namespace file_runner.service.handler.search
{
    public abstract class BaseSearchExp
    {

        //是否要求搜索匹配到
        public bool searchMatched { get; set; }

        //指定搜索的关键字
        public String keyword { get; set; }

        //关键字包含引号的个数
        public Int32 quotCnt { get; set; }
        /// <summary>
        /// Returns null when the map fails the term; searchMatched false inverts the test.
        /// </summary>
        public abstract SearchResultItem doMatch(MindMapInfo map);
        //全文搜索
        protected bool baseSearch(String str, String keyword, out int from, out int to)
        {
            // Finds only the first occurrence, ignoring case. Example: "Hello World" with "world"
            // gives from 6 and an exclusive to of 11.
            int pos = str.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
            if (pos >= 0)
            {
                from = pos;
                to = from + keyword.Length;
                return true;
            }
            else
            {
                from = -1;
                to = -1;
                return false;
            }
        }
    }
}
