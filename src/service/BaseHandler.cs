/*
 * Base class for the request handlers. Each handler holds the shared Config and turns a request
 * object into a result object through handle.
 */
using file_runner.vo;

namespace file_runner.service
{
    //请求处理器的基类
    public abstract class BaseHandler
    {
        protected Config config;

        public BaseHandler(Config config)
        {
            this.config = config;
        }

        public abstract object handle(BaseReq req);

        //取出地址中协议(:///或://)之后的部分，没有协议则原样返回
        protected string extractContent(string url)
        {
            int idx = url.IndexOf("://");
            if (idx < 0)
            {
                return url;
            }
            return url.Substring(idx).StartsWith(":///") ? url.Substring(idx + ":///".Length) : url.Substring(idx + "://".Length);
        }
    }
}
