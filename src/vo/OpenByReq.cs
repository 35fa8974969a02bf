/*
 * The url of an openby link, plus aliases that the link may name as its opener.
 */
using System.Collections.Generic;

namespace file_runner.vo
{
    public class OpenByReq : UrlReq
    {
        //打开方式别名 -> 打开方式
        public Dictionary<string, string> openersMap { get; set; }
    }
}
