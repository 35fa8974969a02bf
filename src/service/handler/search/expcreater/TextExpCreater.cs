/*
 * Claims "text:" and "txt:" terms and their "!" forms, and builds content-only searches from them,
 * negated for the "!" forms. Any other term returns null so the following creators can try.
 * "text:" and "txt:" are interchangeable. Example: "txt:budget" keeps maps whose content mentions
 * budget regardless of the title, and "!text:budget" keeps maps whose content never mentions it.
 */
using System;

namespace file_runner.service.handler.search.expcreater
{
    //内容搜索
    public class TextExpCreater : BaseExpCreater
    {
        public override MatchType canHandle(string strItem)
        {
            if (strItem.StartsWith("text:"))
            {
                return new MatchType()
                {
                    findMatch = true,
                    prefix = "text:",
                    extra = null,
                };
            }
            else if (strItem.StartsWith("!text:"))
            {
                return new MatchType()
                {
                    findMatch = false,
                    prefix = "!text:",
                    extra = null,
                };
            }else if (strItem.StartsWith("txt:"))
            {
                return new MatchType()
                {
                    findMatch = true,
                    prefix = "txt:",
                    extra = null,
                };
            }else if (strItem.StartsWith("!txt:"))
            {
                return new MatchType()
                {
                    findMatch = false,
                    prefix = "!txt:",
                    extra = null,
                };
            }
            else
            {
                return null;
            }
        }

        public override BaseSearchExp create(string strItem, MatchType matchType)
        {
            Console.WriteLine("qqqqSSS " + strItem);
            // Removes exactly the matched prefix's length. An empty remainder, as in "text:",
            // returns null, and parse drops the term without trying later creators.
            strItem = strItem.Substring(matchType.prefix.Length).Trim();
            if ("" == strItem)
            {
                return null;
            }
            return new ContentSearchExp()
            {
                keyword = strItem,
                searchMatched = matchType.findMatch,
            };
        }
    }
}
