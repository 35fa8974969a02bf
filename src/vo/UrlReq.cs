/*
 * Request that carries one link; requests such as OpenByReq extend it.
 */
namespace file_runner.vo
{
    public class UrlReq : BaseReq
    {
        public string url { get; set; }
    }
}
