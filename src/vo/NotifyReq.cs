/*
 * Request for the notify action: the toast's picture, title and body.
 */
namespace file_runner.vo
{
    public class NotifyReq : BaseReq
    {
        //图片路径或file:///地址
        public string pic { get; set; }
        public string title { get; set; }
        public string body { get; set; }
    }
}
