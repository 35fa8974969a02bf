/*
 * Keeps an in-memory index of the map bundles found under a directory tree, keyed and sorted by a
 * depth-prefixed path. reloadCache rescans the tree and reads text and tags for new bundles. For
 * bundles it already knows, it rereads only the files whose modification time moved forward, and
 * it drops bundles no longer present. getAllMaps and getAllTags reflect the last reload and return
 * empty lists before the first one.
 */
using file_runner.common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace file_runner.service.handler.search
{
    public class SearchCache
    {
        //已缓存的全部map，按key排序
        private readonly SortedList<String, MindMapInfo> allMaps = new SortedList<String, MindMapInfo>();

        /// <summary>
        /// 从无到有，如果是个textBundle,就把md文件的内容读取出来
        /// </summary>
        /// <param name="mapsDir"></param>
        public void reloadCache(String mapsDir)
        {
            // This first pass only collects paths and timestamps; file contents are read in the
            // loop below.
            List<MindMapInfo> result = new List<MindMapInfo>();
            loadAllMapFileNames(mapsDir, mapsDir, result);//第一步，加载所有有效数据文件
            List<String> currKeys = new List<String>();
            //对新的全量数据进行遍历，对于不更新的数据还是走旧内存，对于数据已更改的部分加载到内存
            result.ForEach(m =>
            {
                currKeys.Add(m.key);
                Func<String> mapContentLoader = () => System.IO.File.ReadAllText(m.contentFileFullPath, Encoding.UTF8);
                Func<List<String>> mapTagsLoader = () => CommonUtil.getInfoJsonTags(m.configJsonFileFullPath);
                // A new key keeps the freshly scanned object and loads its text and tags
                // immediately.
                if (!allMaps.ContainsKey(m.key))
                {
                    allMaps[m.key] = m;
                    m.content = mapContentLoader();
                    m.tags = mapTagsLoader();
                }
                else
                {
                    // A known key keeps the cached object: only its content or tags are refreshed,
                    // and its title and paths are not replaced.
                    MindMapInfo oldMap = allMaps[m.key];
                    // Only a strictly newer timestamp triggers a reread, so a file restored with
                    // an older time keeps the cached text.
                    if (m.contentLastMod.CompareTo(oldMap.contentLastMod) > 0)
                    {
                        oldMap.contentLastMod = m.contentLastMod;
                        oldMap.content = System.IO.File.ReadAllText(m.contentFileFullPath, Encoding.UTF8);
                    }
                    if (m.configJsonLastMod.CompareTo(oldMap.configJsonLastMod) > 0)
                    {
                        oldMap.configJsonLastMod = m.configJsonLastMod;
                        oldMap.tags = CommonUtil.getInfoJsonTags(m.configJsonFileFullPath);
                    }
                }
            });
            //对于目前已缓存的全部map，如果新的数据集合里不在目前集合里，说明已经不存在了，需要被清除
            List<String> needDropKeys = allMaps.Keys.Where(k => !currKeys.Contains(k)).ToList();
            // Removes every cached key absent from this scan. The keys are gathered into a list
            // first because a SortedList cannot be changed while its Keys are being enumerated.
            needDropKeys.ForEach(k => {
                allMaps.Remove(k);
            });
        }

        //遍历指定文件夹
        private void loadAllMapFileNames(String baseDir, String currDir, List<MindMapInfo> result)
        {
            DirectoryInfo dir = new DirectoryInfo(currDir);
            // A bundle is still descended into afterwards, so directories nested inside it are
            // scanned too.
            if (CommonUtil.isMapBundleDir(dir))//判断childDir路径的最后一个节点是否为*.textbundle,是的话说明是个map包
            {
                FileInfo mdContentFile = dir.GetFiles("text.md")[0];//  text.md文件
                FileInfo mdConfigFile = dir.GetFiles("info.json")[0]; // info.json
                // Gives the bundle's path relative to the root. Example: root "C:\maps" and bundle
                // "C:\maps\work\plan.textbundle" give "\work\plan.textbundle".
                String innerDirStr = dir.FullName.Substring(baseDir.Length);
                if (innerDirStr.StartsWith("/") || innerDirStr.StartsWith("\\"))
                {//有些文件可能在mapsDir的下一重文件夹中，需要对path中的斜杠进行处理
                    innerDirStr = innerDirStr.Substring(1);
                }
                // Continuing the example, "work\plan.textbundle" becomes "work/plan" here and then
                // "work / plan" as the title.
                innerDirStr = innerDirStr.Substring(0, innerDirStr.LastIndexOf(".textbundle")).Replace("\\", "/").Trim();
                innerDirStr = innerDirStr.Replace("/", " / ").Trim();
                // Counts the separators, so "work / plan" has depth 1 and a bundle directly under
                // the root has depth 0.
                var pathLevel = innerDirStr.ToCharArray().Where(c => c == '/').Count();
                // The key pads the depth to two digits, which keeps depth ordering for depths
                // below 100; the example key is "01work / plan".
                MindMapInfo item = new MindMapInfo()
                {
                    contentFileFullPath = mdContentFile.FullName,
                    configJsonFileFullPath = mdConfigFile.FullName,
                    contentLastMod = mdContentFile.LastWriteTime,
                    configJsonLastMod = mdConfigFile.LastWriteTime,
                    title = innerDirStr,
                    key = (pathLevel < 10 ? "0" : "") + pathLevel + innerDirStr,
                };
                result.Add(item);
            }
            DirectoryInfo[] childDirs = dir.GetDirectories();
            foreach (DirectoryInfo childDir in childDirs)
            {
                loadAllMapFileNames(baseDir, childDir.FullName, result);
            }
        }

        /// <summary>
        /// Returns a new list in key order, but the MindMapInfo objects in it are shared with the
        /// cache.
        /// </summary>
        public List<MindMapInfo> getAllMaps()
        {
            return allMaps.Values.ToList();
        }
        public List<String> getAllTags()
        {
            // The SortedSet removes duplicate tags across maps and yields them in sorted order.
            SortedSet<String> allTags = new SortedSet<string>();
            foreach (MindMapInfo map in allMaps.Values)
            {
                map.tags.ForEach(t => allTags.Add(t));
            }
            var allTagsList = allTags.ToList();
            return allTagsList;
        }
    }
}
