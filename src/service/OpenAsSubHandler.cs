using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;
using System;
using SysIO = System.IO;

namespace file_runner.service
{
    public class OpenAsSubHandler : BaseLoadIconSubHandler
    {
        public override BaseLoadIconParseResult parse(string url)
        {
            bool match1 = url.StartsWith("openas:///");
            bool match2 = url.StartsWith("openas://");

            if (!match1 && !match2)
            {
                return null;
            }

            string content = null;
            if (match1)
            {
                content = url.Substring("openas:///".Length);
            }
            else
            {
                content = url.Substring("openas://".Length);
            }

            return new StringLoadIconParseResult()
            {
                str = content,
                originUrl = url
            };
        }

        public override string handle(BaseLoadIconParseResult parseResult, file_runner.vo.Config config)
        {
            StringLoadIconParseResult pathLoadIconParseResult = (StringLoadIconParseResult)parseResult;
            string originUrl = pathLoadIconParseResult.originUrl;
            string thumbnailFullPath = SysIO.Path.Combine(config.cacheDir, CommonUtil.md5(originUrl) + ".png");
            if (SysIO.File.Exists(thumbnailFullPath))
            {
                return HttpUrlHelper.wrapWithFileProtocol(thumbnailFullPath, SPECIAL_PATHS);
            }

            string sourceFullPath = null;

            //http://,https://
            string path = pathLoadIconParseResult.str;
            if (path.StartsWith("http://") || path.StartsWith("https://"))
            {
                sourceFullPath = new FavIconLoader().loadWebIcon(path, config.workDir);
            }
            //共用路径片段
            else
            {
                ParsePathResult parsePathResult = PathUtil.tryParseValidPath(path);
                if (!parsePathResult.succ)
                {
                    throw new Exception("路径不存在：\r\n" + path);
                }
                // Only a resolved file can serve as the source image; directories are rejected.
                if (parsePathResult.isDir)
                {
                    throw new Exception("目录不支持打开方式操作：\r\n" + path);
                }
                sourceFullPath = parsePathResult.validPath;
            }

            return createCascadeImgUrl(sourceFullPath, config.imgPathMenu, thumbnailFullPath);
        }
    }
}
