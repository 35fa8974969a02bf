using file_runner.common;
using file_runner.vo.loadicon;
using System;
using System.IO;

namespace file_runner.service
{

    /**
	 * 本地文件的处理器
	 */
    public class FileSubHandler : BaseLoadIconSubHandler
    {
        private Logger logger = Logger.getLogger(typeof(FileSubHandler));
        public override BaseLoadIconParseResult parse(string url)
        {
            if (url.StartsWith("file:///"))
            {
                string fullPath = url.Substring("file:///".Length);
                fullPath = fullPath.Replace("/", "\\").Trim();
                return new StringLoadIconParseResult() { str = fullPath };
            }
            else if (url.StartsWith("file://"))
            {
                string shortPath = url.Substring("file://".Length);
                shortPath = shortPath.Replace("/", "\\").Trim();
                return new StringLoadIconParseResult() { str = shortPath };
            }
            else return null;
        }
        public override string handle(BaseLoadIconParseResult parseResult, file_runner.vo.Config config)
        {
            string filePath = ((StringLoadIconParseResult)parseResult).str;
#if DEBUG
            logger.info("解析到文件：" + filePath);
#endif
            //如果没有就加载一个
            string fullPath = (string)InvokeUtil.autoInvokeForResult(config.mainForm, delegate () {
                return HttpUrlHelper.wrapWithFileProtocol(loadLocalIcon(filePath, config), SPECIAL_PATHS);
            });
            return fullPath;
        }


        /// <summary>
        /// 加载本地文件图标。
        /// 如果本身是:
        ///   - 文件夹，则直接返回文件夹图标；
        ///   - 链接文件，则返回链接字段的文件图标；
        /// </summary>
        /// <param name="originFullpath"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        private string loadLocalIcon(string originFullpath, file_runner.vo.Config config)
        {
            //检查此文件是否在缓存里
            string filename = Path.Combine(config.cacheDir, CommonUtil.md5(originFullpath) + ".png");
            if (File.Exists(filename))
            {//图片已经加载过
                return filename;
            }
            //解析存在文件
            ParsePathResult parsePathResult = PathUtil.tryParseValidPath(originFullpath);
            if (!parsePathResult.succ)
            {
                throw new Exception("未找到匹配的路径：\r\n" + originFullpath);
            }

            if (parsePathResult.isDir)
            {//本身是文件夹，直接返回文件夹图标
                return SPECIAL_PATH_FOLDER;
            }
            else
            {
#if DEBUG
                logger.info("目标文件已存在:" + originFullpath);
#endif
                LocalIconLoader.extractIconByPath(parsePathResult.validPath, filename); //提取文件图标
            }
            return filename;
        }
    }
}
