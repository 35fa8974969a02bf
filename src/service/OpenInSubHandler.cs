using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;
using System;
using SysIO = System.IO;

namespace file_runner.service
{
    public class OpenInSubHandler : BaseLoadIconSubHandler
    {
        public override BaseLoadIconParseResult parse(string url)
        {
            bool match1 = url.StartsWith("openin:///");
            bool match2 = url.StartsWith("openin://");

            if (!match1 && !match2)
            {
                return null;
            }

            string content = null;
            if (match1)
            {
                content = url.Substring("openin:///".Length).Trim();
            }
            else
            {
                content = url.Substring("openin://".Length).Trim();
            }
            string[] splitRst = CommonUtil.splitByTwoAt(content);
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
            string path1 = pathLoadIconParseResult.str1;
            string path2 = pathLoadIconParseResult.str2;
            string originUrl = pathLoadIconParseResult.originUrl;

            string thumbnailFullPath = SysIO.Path.Combine(config.cacheDir, CommonUtil.md5(originUrl) + ".png");
            if (SysIO.File.Exists(thumbnailFullPath))
            {
                return HttpUrlHelper.wrapWithFileProtocol(thumbnailFullPath, SPECIAL_PATHS);
            }

            //共用路径片段
            ParsePathResult parsePathResult1 = PathUtil.tryParseValidPath(path1);
            if (!parsePathResult1.succ || !parsePathResult1.isFile)
            {
                throw new Exception("文件不存在，无法打开：\r\n" + path1);
            }

            ParsePathResult parsePathResult2 = PathUtil.tryParseValidPath(path2);
            // The directory is only validated here; its path plays no part in the icon.
            if (!parsePathResult2.succ || !parsePathResult2.isDir)
            {
                throw new Exception("目录不存在，无法打开：\r\n" + path2);
            }

            // The cascade uses the file's resolved path with the fixed folder image, not the
            // directory path.
            return createCascadeImgUrl(parsePathResult1.validPath, config.imgPathFolder, thumbnailFullPath);
        }
    }
}
