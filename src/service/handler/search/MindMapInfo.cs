/*
 * Cached record of one map bundle. It holds the display title, the loaded text and tags, the paths
 * of the text.md and info.json files, and their modification times, which SearchCache compares to
 * decide what to reload.
 */
using System;
using System.Collections.Generic;

namespace file_runner.service.handler.search
{
    //mindMap信息类
    public class MindMapInfo
    {
        /// <summary>
        /// Depth-prefixed sort key built by SearchCache, which also uses it as the map's identity
        /// in the cache.
        /// </summary>
        public String key { get; set; }
        //名称
        public String title { get; set; }
        //内容
        public String content { get; set; }
        //标签
        public List<String> tags { get; set; }
        //mindMap文本内容md文件的绝对路径
        public String contentFileFullPath { get; set; }
        //mindMap的json描述对应文件的绝对路径
        public String configJsonFileFullPath { get; set; }
        //文件内容的最后更新时间
        public DateTime contentLastMod { get; set; }
        //文件描述的最后更新时间
        public DateTime configJsonLastMod { get; set; }
    }

}
