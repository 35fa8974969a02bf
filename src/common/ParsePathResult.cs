/*
 * Carries the result of PathUtil.tryParseValidPath: success, file or directory, the input after
 * scheme stripping, the resolved path, and a working directory that is empty for directories and
 * failures.
 */
namespace file_runner.common
{
    public class ParsePathResult
    {
        public bool succ { get; set; }
        public bool isFile { get; set; }
        public bool isDir { get; set; }
        public string originStr { get; set; }
        public string validPath { get; set; }
        public string workDir { get; set; }

        public override string ToString()
        {
            return "{ succ=" + succ + " ,isFile=" + isFile + ", isDir=" + isDir + ", originStr=" + originStr + ", validPath=" + validPath + ", workDir=" + workDir + " }";
        }
    }
}
