/*
 * Request for the search action: a search expression, or a request for the tags alone.
 */
namespace file_runner.vo
{
    public class SearchReq : BaseReq
    {
        //搜索表达式
        public string exp { get; set; }
        //是否仅返回全部标签
        public bool onlyTags { get; set; }
    }
}
