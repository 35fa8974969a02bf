/*
 * Holds the merged result of all terms that matched one map: flags plus sorted, non-overlapping
 * keyword ranges for the title and the content. SearchResultHandler.combine builds it and the
 * calc*Parts methods slice text with it.
 */
using System.Collections.Generic;

namespace file_runner.service.handler.search
{
    //同一个map合并后的搜搜索结果(因为一个思维导图的某个分支上，可能包含多个搜索项)
    public class CombinedSearchResultItem
    {
        //关键词是否命中标题
        public bool titleHasKeyword { get; set; } = false;
        //关键词在标题里命中的位置(如果标题里存在关键词的话),按关键词出现的顺序依次靠后
        public List<MatchPos> titleKeywordPoses { get; set; } = new List<MatchPos>();
        //关键词是否在内容中命中
        public bool contentHasKeyword { get; set; } = false;

        //关键词在内容里命中的起始位置(如果内容里存在关键词的话),按关键词出现的顺序依次靠后
        //如果同时还有多个关键词，那么按关键词在字符串里出现的位置，依次靠后
        public List<MatchPos> contentKeywordPoses { get; set; } = new List<MatchPos>();

        //本搜对应的原始Map对象
        public MindMapInfo map { get; set; } = null;
    }
    /// <summary>
    /// Half-open character range [from, to) of a keyword hit, where -1 marks an unset bound.
    /// </summary>
    public class MatchPos
    {
        public int from { get; set; } = -1;
        public int to { get; set; } = -1;
    }

}
