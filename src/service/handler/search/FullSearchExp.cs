/*
 * Searches both the title and the content for the keyword, taking the first occurrence in each. A
 * positive term passes when either field contains the keyword and records a range only for the
 * fields that hit. A negative term passes only when neither field contains it. Example: keyword
 * "plan" on title "Plan A" and content "none" gives titleHasKeyword with range 0 to 4 and no
 * content range.
 */
namespace file_runner.service.handler.search
{
    //全文搜索
    public class FullSearchExp : BaseSearchExp
    {
        public override SearchResultItem doMatch(MindMapInfo map)
        {
            SearchResultItem item = null;
            int titleFrom = -1;
            int titleTo = -1;
            bool titleHasKeyword = baseSearch(map.title, keyword, out titleFrom, out titleTo);
            int contentFrom = -1;
            int contentTo = -1;
            // Both fields are always searched, even when the title already matched, so both ranges
            // can be reported.
            bool contentHasKeyword = baseSearch(map.content, keyword, out contentFrom, out contentTo);
            if (searchMatched)
            {
                //要求找到匹配
                if (!titleHasKeyword && !contentHasKeyword)
                {
                    //没有找到匹配，不返回
                    return null;
                }
                else
                {
                    item = new SearchResultItem();
                    item.map = map;
                    if (titleHasKeyword)
                    {
                        item.titleHasKeyword = true;
                        item.titleKeywordPosFrom = titleFrom;
                        item.titleKeywordPosTo = titleTo;
                    }
                    if (contentHasKeyword)
                    {
                        item.contentHasKeyword = true;
                        item.contentKeywordPosFrom = contentFrom;
                        item.contentKeywordPosTo = contentTo;
                    }
                    return item;
                }
            }
            else
            {
                //要求不找到匹配
                if (titleHasKeyword || contentHasKeyword)
                {
                    return null;
                }
                else
                {
                    // Items for excluded keywords carry no ranges, so nothing is highlighted for
                    // them.
                    item = new SearchResultItem();
                    item.map = map;
                    return item;
                }
            }
        }
    }
}
