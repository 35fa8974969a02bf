using file_runner.common;
using file_runner.vo;
using file_runner.vo.loadicon;
using System;
using System.IO;


namespace file_runner.service
{
	/**
	 * 思维导图的处理器
	 */
    public class GmapSubHandler : BaseLoadIconSubHandler
    {
        public override BaseLoadIconParseResult parse(string url)
        {
            if (url.StartsWith("gmap://"))
            {
                string fullPath = url.Substring("gmap://".Length);
                fullPath = fullPath.Replace("/", "\\").Trim();
                return new StringLoadIconParseResult() { str = fullPath };
            }else return null;
        }

        public override string handle(BaseLoadIconParseResult parseResult, file_runner.vo.Config config)
        {
            string content = ((StringLoadIconParseResult)parseResult).str;
            string path = Path.Combine(config.mapsDir, content + ".textbundle");
            if (!Directory.Exists(path))
            {
                throw new Exception("路径不存在：\r\n" + path);
            }
            return SPECIAL_PATH_GMAP;
        }
    }
}
