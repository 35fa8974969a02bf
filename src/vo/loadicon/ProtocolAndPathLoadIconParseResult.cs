/*
 * Parse result that keeps a link's protocol apart from the part after it.
 */
namespace file_runner.vo.loadicon
{
    public class ProtocolAndPathLoadIconParseResult : BaseLoadIconParseResult
    {
        //协议，如http://
        public string protocol { get; set; }
        //协议之后的部分
        public string path { get; set; }
    }
}
