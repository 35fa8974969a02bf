/*
 * Request for the enc action: one text or a list of texts, plus the direction.
 */
using System.Collections.Generic;

namespace file_runner.vo
{
    public class EncReq : BaseReq
    {
        //单个文本
        public string txt { get; set; }
        //多个文本
        public List<string> txts { get; set; }
        //true加密，false解密
        public bool enc { get; set; }
    }
}
