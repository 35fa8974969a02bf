using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;
using System;
using SysIO = System.IO;

namespace file_runner.service
{
    public class OpenBySubHandler : BaseLoadIconSubHandler
    {
        public override BaseLoadIconParseResult parse(string url)
        {
            bool match1 = url.StartsWith("openby:///");
            bool match2 = url.StartsWith("openby://");

            if (!match1 && !match2)
            {
                return null;
            }

            string content = null;
            if (match1)
            {
                content = url.Substring("openby:///".Length).Trim();
            }
            else
            {
                content = url.Substring("openby://".Length).Trim();
            }
            // Returning null makes a URL that does not split count as unmatched by this handler.
            string [] splitRst = CommonUtil.splitByTwoAt(content);
            if (splitRst == null)
            {
                return null;
            }
            return new DoubleStringLoadIconParseResult()
            {
                str1 = splitRst[0],
                str2 = splitRst[1],
                originUrl = url
            };
        }

        public override string handle(BaseLoadIconParseResult parseResult, file_runner.vo.Config config)
        {
            DoubleStringLoadIconParseResult pathLoadIconParseResult = (DoubleStringLoadIconParseResult)parseResult;
            string originUrl = pathLoadIconParseResult.originUrl;
            string thumbnailFullPath = SysIO.Path.Combine(config.cacheDir, CommonUtil.md5(originUrl) + ".png");
            if (SysIO.File.Exists(thumbnailFullPath))
            {
                return HttpUrlHelper.wrapWithFileProtocol(thumbnailFullPath, SPECIAL_PATHS);
            }

            string path = pathLoadIconParseResult.str1;
            string method = pathLoadIconParseResult.str2;
            string sourceFullPath = null;

            //http://,https://
            if (path.StartsWith("http://") || path.StartsWith("https://"))
            {
                sourceFullPath = new FavIconLoader().loadWebIcon(path, config.workDir);
            }
            //txt://
            else if (path.StartsWith("txt://"))
            {
                // A txt target has no file, so the configured text image is used as the source.
                sourceFullPath = config.imgPathTxt;
            }
            //共用路径片段
            else
            {
                ParsePathResult parsePathResult = PathUtil.tryParseValidPath(path);
                if (!parsePathResult.succ || !parsePathResult.isFile)
                {
                    throw new Exception("文件不存在，无法打开：\r\n" + path);
                }
                sourceFullPath = parsePathResult.validPath;
            }

            // photo and %1 commands use fixed configured images. Any other method must resolve to
            // an existing file, and that file's path becomes the second image source.
            if ("photo" == method)
            {
                return createCascadeImgUrl(sourceFullPath, config.imgPathPhoto, thumbnailFullPath);
            }
            else if (method.Contains("%1"))
            {
                return createCascadeImgUrl(sourceFullPath, config.imgPathCmd, thumbnailFullPath);
            }
            else
            {
                ParsePathResult appPathResult = PathUtil.tryParseValidPath(method);
                if (!appPathResult.succ || !appPathResult.isFile)
                {
                    throw new Exception("打开方式不存在，无法打开：\r\n" + method);
                }
                else
                {
                    return createCascadeImgUrl(sourceFullPath, appPathResult.validPath, thumbnailFullPath);
                }
            }
        }
    }
}
