/*
 * Answers loadIcon by asking each sub-handler, in a fixed order, to parse the URL. The first
 * non-null result goes to that same sub-handler's handle, and the icon address it returns is the
 * answer. A URL that no sub-handler recognises raises an exception naming the URL.
 */
using file_runner.vo;
using file_runner.vo.loadicon;
using System;

namespace file_runner.service
{
    //加载链接图标：依次询问各子处理器，第一个能解析地址的负责处理
    public class LoadIconHandler : BaseHandler
    {
        /// <summary>
        /// When more than one parser would accept a URL, the earlier one in this list wins.
        /// </summary>
        private BaseLoadIconSubHandler[] subHandlers = new BaseLoadIconSubHandler[] {
            new FileSubHandler(), new HttpSubHandler(), new DirSubHandler(), new GmapSubHandler(),
            new OpenAsSubHandler(), new OpenBySubHandler(), new OpenInSubHandler() };

        public LoadIconHandler(Config config) : base(config)
        {
        }

        public override object handle(BaseReq generalReq)
        {
            // Throws InvalidCastException unless Biz passes a UrlReq or a subclass of it, such as
            // OpenByReq.
            UrlReq req = (UrlReq)generalReq;
            foreach (BaseLoadIconSubHandler subHandler in subHandlers)
            {
                BaseLoadIconParseResult parseResult = subHandler.parse(req.url);
                if (parseResult != null)
                {
                    return subHandler.handle(parseResult, config);
                }
            }
            throw new Exception("不支持的地址，无法加载图标：\r\n" + req.url);
        }
    }
}
