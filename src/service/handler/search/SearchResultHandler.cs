/*
 * Merges the per-term search results for one map and slices its title or content into display
 * parts. combine returns null if any term failed, and otherwise merges the keyword ranges into
 * sorted, non-overlapping lists. calcTitleParts and calcContentParts then walk those ranges to
 * produce plain strings alternating with keyword blocks, shortening long content gaps to fit a
 * letter budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace file_runner.service.handler.search
{
    public class SearchResultHandler
    {
        public static List<Object> calcTitleParts(CombinedSearchResultItem item)
        {
            // The huge budget means titles are in practice never shortened.
            return baseCalcParts(item.map.title, item.titleKeywordPoses, item.titleHasKeyword, 9999999);
        }
        public static List<Object> calcContentParts(CombinedSearchResultItem item, int maxLetters)
        {
            return baseCalcParts(item.map.content, item.contentKeywordPoses, item.contentHasKeyword, maxLetters);
        }
        /// <summary>
        /// Returns plain strings for ordinary text and Hashtables with "txt" and "keyword" = true
        /// for keyword hits, all in text order.
        /// </summary>
        private static List<Object> baseCalcParts(String str, List<MatchPos> poses, bool hasKeyWords, int maxLetters)
        {
            List<Object> result = new List<object>();
            // Without hits, the whole text becomes one part, cut to maxLetters with " ..."
            // appended when it is longer.
            if (!hasKeyWords)
            {
                String newStr = str;
                if (newStr.Length > maxLetters)
                {
                    newStr = newStr.Substring(0, maxLetters) + " ...";
                }
                result.Add(newStr);
                return result;
            }
            //一个有效的搜索结果，必然有一个关键词，文本内容搜索也是
            //容纳总字数，按关键词个数和等分，最少为关键词个数
            int eachItemMaxLetters = maxLetters / (poses.Count + 1);
            //半市字数
            int halfLetters = eachItemMaxLetters / 2;

            //pos理应会按从小到大的顺序出现，不需要sort
            int currPos = 0;
            // Each gap, including the tail, gets an equal share of maxLetters; for example,
            // maxLetters 100 with 3 hits gives 25 per gap and halfLetters 12. The loop relies on
            // poses being ascending and non-overlapping, which combine produces.
            poses.ForEach(pos =>
            {
                // Skips the gap when a hit starts exactly where the previous one ended.
                if (pos.from > currPos)
                {
                    String txt = str.Substring(currPos, pos.from - currPos);
                    // A gap longer than its share keeps only its first and last halfLetters
                    // characters; with the numbers above, a 40-character gap becomes 12
                    // characters, " ... ", then 12 characters.
                    if (pos.from - currPos > eachItemMaxLetters)
                    {
                        txt = str.Substring(currPos, halfLetters) + " ... " + str.Substring(pos.from - halfLetters, halfLetters);
                    }
                    result.Add(txt);
                }
                Hashtable keywordBlock = new Hashtable();
                keywordBlock.Add("txt", str.Substring(pos.from, pos.to - pos.from));
                keywordBlock.Add("keyword", true);
                result.Add(keywordBlock);
                currPos = pos.to;
            });
            // Text after the last hit is shortened the same way.
            if (currPos < str.Length)
            {
                String txt = str.Substring(currPos);
                if (str.Length - currPos > eachItemMaxLetters)
                {
                    txt = str.Substring(currPos, halfLetters) + " ... " + str.Substring(str.Length - halfLetters, halfLetters);
                }
                result.Add(txt);
            }
            return result;
        }
        
        //合并对于同一个MindMap的命中，由于可以有多个搜索条件组合，搜索结果可能会有多个结果，需要进行一次命中合并
        public static CombinedSearchResultItem combine(List<SearchResultItem> resultItems)
        {
            // A null item means that term rejected the map, so a single failed term rejects the
            // whole map.
            if (null == resultItems || 0 == resultItems.Count || resultItems.Any(item => null == item))
            {
                return null;
            }
            //块合并,只合并含有关键词的片段,分别处理titleKeywordPos和contentKeywordPos
            CombinedSearchResultItem result = new CombinedSearchResultItem()
            {
                map = resultItems[0].map,
            };
            // The first item supplies the map. Items without a title hit contribute nothing here,
            // and sorting by start lets overlapping ranges be merged in one pass.
            var hasTitleResultItems = resultItems.Where(item => item.titleHasKeyword).OrderBy(item => item.titleKeywordPosFrom).ToList();
            MatchPos key= null;
            // A range that overlaps or touches the current one extends it. Example: [2,5), [4,8)
            // and [10,12) merge into [2,8) and [10,12), and [2,5) with [5,7) becomes [2,7).
            hasTitleResultItems.ForEach(item =>
            {
                result.titleHasKeyword = true;
                if (null == key)
                {
                    key = new MatchPos()
                    {
                        from = item.titleKeywordPosFrom,
                        to = item.titleKeywordPosTo,
                    };
                    result.titleKeywordPoses.Add(key);
                }
                else if (item.titleKeywordPosFrom <= key.to)
                {
                    if (item.titleKeywordPosTo > key.to)
                    {
                        key.to = item.titleKeywordPosTo;
                    }
                }
                else
                {
                    key = new MatchPos()
                    {
                        from = item.titleKeywordPosFrom,
                        to = item.titleKeywordPosTo,
                    };
                    result.titleKeywordPoses.Add(key);
                }
            });
            // key is reset so content ranges start a fresh merge, independent of the title ranges.
            key = null;
            var hasContentResultItems = resultItems.Where(item => item.contentHasKeyword).OrderBy(item => item.contentKeywordPosFrom).ToList();
            hasContentResultItems.ForEach(item =>
            {
                result.contentHasKeyword = true;
                if (null == key)
                {
                    key = new MatchPos()
                    {
                        from = item.contentKeywordPosFrom,
                        to = item.contentKeywordPosTo,
                    };
                    result.contentKeywordPoses.Add(key);
                }
                else if (item.contentKeywordPosFrom <= key.to)
                {
                    if (item.contentKeywordPosTo > key.to)
                    {
                        key.to = item.contentKeywordPosTo;
                    }
                }
                else
                {
                    key = new MatchPos()
                    {
                        from = item.contentKeywordPosFrom,
                        to = item.contentKeywordPosTo,
                    };
                    result.contentKeywordPoses.Add(key);
                }
            });
            return result;
        }
    }
}
