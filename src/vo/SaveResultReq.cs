/*
 * Request for saveResult: the picture, and the place SaveResultHandler sends it.
 */
namespace file_runner.vo
{
    public class SaveResultReq : BaseReq
    {
        //图片，base64的data url
        public string img { get; set; }
        //保存路径，mem或memory表示剪切板
        public string resultFullPath { get; set; }
    }
}
