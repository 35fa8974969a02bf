namespace file_runner.service.handler.search.expcreater
{
    //匹配类型
    public class MatchType
    {
        //扫描的txt是否是匹配样式
        public bool findMatch { get; set; }
        //哪个前缀
        public string prefix { get; set; }
        //有无额外标记
        public string extra { get; set; }
    }
}
