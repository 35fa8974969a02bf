using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;
using System;
using System.IO;


namespace file_runner.service
{

   

    /**
	 * 搜索目录的处理器
	 */
    public class DirSubHandler : BaseLoadIconSubHandler
    {

        public override BaseLoadIconParseResult parse(string url)
        {
            if (url.StartsWith("dir:///"))
            {
                string fullPath = url.Substring("dir:///".Length);
                fullPath = fullPath.Replace("/", "\\").Trim();
                return new StringLoadIconParseResult() { str = fullPath };
            }
            else if (url.StartsWith("dir://"))
            {
                string shortPath = url.Substring("dir://".Length);
                shortPath = shortPath.Replace("/", "\\").Trim();
                return new StringLoadIconParseResult() { str = shortPath };
            }
            else return null;
        }

        public override string handle(BaseLoadIconParseResult parseResult, file_runner.vo.Config config)
        {
            string searchTarget = ((StringLoadIconParseResult)parseResult).str;
            ParsePathResult parsePathResult = PathUtil.tryParseValidPath(searchTarget);
            if (!parsePathResult.succ)
            {
                throw new Exception("路径不存在：\r\n" + searchTarget);
            }
            if (parsePathResult.isFile)
            {
                // A file path is rejected when its FileInfo reports no containing directory.
                if (new FileInfo(parsePathResult.validPath).Directory == null)
                {
                    throw new Exception("文件的父目录不存在：\r\n" + searchTarget);
                }
            }
            if (parsePathResult.isDir)
            {
                DirectoryInfo dir = new DirectoryInfo(parsePathResult.validPath);
                // A root such as C:\ has a null Parent, so a root directory is rejected here.
                if (dir.Parent == null)
                {
                    throw new Exception("目录的父目录不存在：\r\n" + searchTarget);
                }
            }
            return SPECIAL_PATH_DIR;
        }
    }
}
