/*
 * Filters maps by tag. Exact mode compares trimmed tags ignoring case, while wild mode checks
 * whether a lowercased tag contains the lowercased keyword. A passing map yields an item without
 * ranges, and searchMatched false keeps maps with no qualifying tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace file_runner.service.handler.search
{
    //标签搜索
    public class TagSearchExp : BaseSearchExp
    {
        private static readonly List<String> BLANK_LIST = new List<string>();
        public bool wild { get; set; }
        public override SearchResultItem doMatch(MindMapInfo map)
        {
            // Missing tags count as none, so "!tag:" terms keep such maps and "tag:" terms drop
            // them.
            var tags = null==map.tags? BLANK_LIST : map.tags;
            bool isTagFiltered = tags.Any(eachTag => wild ? eachTag.ToLowerInvariant().Trim().Contains(keyword.ToLowerInvariant().Trim()) : eachTag.Trim().Equals(keyword.Trim(), StringComparison.OrdinalIgnoreCase));
            if (searchMatched && isTagFiltered || !searchMatched && !isTagFiltered)
            {//收录（命中了标签），或者 不收录（没有命中标签）
                SearchResultItem item = new SearchResultItem();
                item.map = map;
                return item;
            }
            return null;
        }
    }
}
