using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;
using System;
using System.IO;

namespace file_runner.service
{
    public class HttpSubHandler : BaseLoadIconSubHandler
    {
        private Logger logger;
        public HttpSubHandler()
        {
            logger = Logger.getLogger(typeof(HttpSubHandler));
        }
        public override BaseLoadIconParseResult parse(string url)
        {
            if (url.StartsWith("https://"))
            {
                string content = url.Substring("https://".Length).Trim();
                return new ProtocolAndPathLoadIconParseResult()
                {
                    protocol = "https://",
                    path = content
                };
            } else if (url.StartsWith("http://"))
            {
                string content = url.Substring("http://".Length).Trim();
                return new ProtocolAndPathLoadIconParseResult()
                {
                    protocol = "http://",
                    path = content
                };
            }
            else return null;
        }


        private static readonly string SEP = "|";
        private static readonly int SEP_LEN = SEP.Length;

        public override string handle(BaseLoadIconParseResult parseResult, file_runner.vo.Config config)
        {
            ProtocolAndPathLoadIconParseResult protocolAndPathLoadIconParseResult = (ProtocolAndPathLoadIconParseResult)parseResult;

            string protocol = protocolAndPathLoadIconParseResult.protocol;
            string path = protocolAndPathLoadIconParseResult.path;
#if DEBUG
            logger.info("解析到HTTP：" + path);
#endif
            //寻找预览图
            string rootUrl = HttpUrlHelper.getRootUrl(path);
            string iconFilename = Path.Combine(config.cacheDir, CommonUtil.md5(rootUrl) + ".png");
            if (File.Exists(iconFilename))
            {
                return HttpUrlHelper.wrapWithFileProtocol(iconFilename, SPECIAL_PATHS);
            }

            //加载web图标
            string tmpImg = new FavIconLoader().loadWebIcon(protocol + path, config.workDir);
#if DEBUG
            logger.info("加载到图标文件：" + tmpImg);
#endif
            File.Move(tmpImg, iconFilename);
            return HttpUrlHelper.wrapWithFileProtocol(iconFilename, SPECIAL_PATHS);
        }
    }
}
