/*
 * Request for saveFileFromClipboard: a picture or an attachment, sent either to the picture host
 * or to a folder.
 */
namespace file_runner.vo
{
    public class SaveFileFromClipboardReq : BaseReq
    {
        //true保存图片，false保存附件
        public bool img { get; set; }
        //是否上传到图床
        public bool saveToPicHost { get; set; }
        //保存到本地时的目录
        public string saveDir { get; set; }
    }
}
