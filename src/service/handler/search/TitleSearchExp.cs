/*
 * Tests a map's title for the keyword, using the first occurrence only. A positive term passes
 * only if the title contains the keyword and records the range for highlighting. A negative term
 * passes only if the title lacks it and records nothing.
 */
namespace file_runner.service.handler.search
{
    //标题搜索
    public class TitleSearchExp : BaseSearchExp
    {

        public override SearchResultItem doMatch(MindMapInfo map)
        {
            SearchResultItem item = null;
            int from = -1;
            int to = -1;
            // Case is ignored; for example, keyword "plan" in title "My Plan" gives the range 3 to
            // 7.
            bool titleHasKeyword = baseSearch(map.title, keyword, out from, out to);
            if (searchMatched)
            {
                //要求找到匹配
                if (!titleHasKeyword)
                {
                    //没有找到匹配，不返回
                    return null;
                }
                else
                {
                    item = new SearchResultItem();
                    item.map = map;
                    item.titleHasKeyword = true;
                    item.titleKeywordPosFrom = from;
                    item.titleKeywordPosTo = to;
                    return item;
                }
            }
            else
            {
                //要求不找到匹配
                if (titleHasKeyword)
                {
                    return null;
                }
                else
                {
                    item = new SearchResultItem();
                    item.map = map;
                    return item;
                }
            }
        }
    }
}
