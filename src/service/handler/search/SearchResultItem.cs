namespace file_runner.service.handler.search
{
    //一个搜索结果记录单项
    public class SearchResultItem
    {
        //关键词是否命中标题
        public bool titleHasKeyword { get; set; } = false;
        //关键词在标题里命中的起始位置(如果标题里存在关键词的话)
        public int titleKeywordPosFrom { get; set; } = -1;
        //关键词在标题里命中的结束位置(如果标题里存在关键词的话)
        public int titleKeywordPosTo { get; set; } = -1;
        //关键词是否在内容中命中
        public bool contentHasKeyword { get; set; } = false;
        //关键词在内容里命中的起始位置(如果内容里存在关键词的话)
        public int contentKeywordPosFrom { get; set; } = -1;
        //关键词在内容里命中的结束位置(如果内容里存在关键词的话)
        public int contentKeywordPosTo { get; set; } = -1;
        //本搜对应原始Map对象
        public MindMapInfo map { get; set; } = null;
    }

}
