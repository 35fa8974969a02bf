/*
 * Parse result for links made of two parts joined by @@.
 */
namespace file_runner.vo.loadicon
{
    //以@@分隔的两部分
    public class DoubleStringLoadIconParseResult : BaseLoadIconParseResult
    {
        public string str1 { get; set; }
        public string str2 { get; set; }
    }
}
