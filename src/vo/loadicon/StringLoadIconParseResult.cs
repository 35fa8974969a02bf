/*
 * Parse result for links that come down to a single string.
 */
namespace file_runner.vo.loadicon
{
    public class StringLoadIconParseResult : BaseLoadIconParseResult
    {
        public string str { get; set; }
    }
}
