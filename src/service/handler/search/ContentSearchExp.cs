/*
 * Tests a map's content text for the keyword and records where the first hit lies. With
 * searchMatched true, a map passes only if the keyword is found, and the item carries the content
 * range. With searchMatched false, a map passes only if the keyword is absent, and the item
 * carries no positions.
 */
namespace file_runner.service.handler.search
{
    //内容搜索
    public class ContentSearchExp : BaseSearchExp
    {
        public override SearchResultItem doMatch(MindMapInfo map)
        {
            SearchResultItem item = null;
            int from = -1;
            int to = -1;
            // Only the first occurrence is located, so later repeats of the keyword are not
            // highlighted.
            bool contentHasKeyword = baseSearch(map.content, keyword, out from, out to);
            if (searchMatched)
            {
                //要求找到匹配
                if (!contentHasKeyword)
                {
                    //没有找到匹配，不返回
                    return null;
                }
                else
                {
                    item = new SearchResultItem();
                    item.map = map;
                    item.contentHasKeyword = true;
                    item.contentKeywordPosFrom = from;
                    item.contentKeywordPosTo = to;
                    return item;
                }
            }
            else
            {
                //要求不找到匹配
                if (contentHasKeyword)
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
