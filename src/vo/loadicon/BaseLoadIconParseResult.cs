namespace file_runner.vo.loadicon
{
    //加载图标时地址解析结果的基类
    public class BaseLoadIconParseResult
    {
        //原始地址
        public string originUrl { get; set; }
    }
}
