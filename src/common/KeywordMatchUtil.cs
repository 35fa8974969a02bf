/*
 * Splits a string around the first case-insensitive match of a keyword into display parts,
 * trimming the text on each side to fit a character limit and marking cuts with "...". The result
 * has up to three items: an optional prefix string, a Hashtable for the keyword, and an optional
 * suffix string. The Hashtable holds "txt" (the matched text) and "keyword" = true.
 */
using System.Collections;
using System.Collections.Generic;

namespace file_runner.common
{
    public class KeywordMatchUtil
    {
        /// <summary>
        /// Returns an empty list when keyword is not found; a limit of zero or less leaves prefix
        /// and suffix untrimmed.
        /// </summary>
        public static List<object> getMatchParts(string str, string keyword, int limit = -1)
        {
            int index = str.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return new List<object>();
            }

            int end = index + keyword.Length;
            string prefix = "";
            if (index > 0)
            {
                prefix = str.Substring(0, index).Trim();
            }
            Hashtable keywordItem = new Hashtable();
            // The keyword text is taken from str, not from keyword, so the original casing is
            // kept.
            keywordItem.Add("txt", str.Substring(index, keyword.Length));
            keywordItem.Add("keyword", true);
            string suffix = "";
            if (end < str.Length)
            {
                suffix = str.Substring(end).Trim();
            }

            //对后面进行截取
            if (limit > 0)
            {
                // From here limit counts only the characters left for prefix and suffix together.
                limit = limit - keyword.Length;
                // When the keyword fills the limit, each side keeps only its character nearest the
                // keyword: prefix "abc" becomes "...c" and suffix "xyz" becomes "x...".
                if (limit <= 0)
                {
                    //关键词占用全部字符 用...占位
                    if (prefix.Length > 1)
                    {
                        prefix = "..." + prefix.Substring(prefix.Length - 1);
                    }
                    if (suffix.Length > 1)
                    {
                        suffix = suffix.Substring(0, 1) + "...";
                    }
                }
                else
                    //还有剩余位置 需要双向截取
                    if (prefix.Length + suffix.Length - limit > 0)
                {
                    // rate is the prefix-to-suffix length ratio, with 99999 standing for an empty
                    // suffix; the search below keeps that ratio as closely as it can.
                    double rate = suffix.Length == 0 ? 99999 : (1.0 * prefix.Length / suffix.Length);
                    double minVal = 99999;
                    int tStart = 0;
                    int tEnd = 0;
                    //枚举所有可能 选出比例最小方案
                    for (int i = 0; i <= prefix.Length; i++)
                    {
                        for (int j = 0; j <= suffix.Length; j++)
                        {
                            if (i + j == limit)
                            {
                                double _rate = j == 0 ? 99999 : (1.0 * i / j);
                                if (System.Math.Abs(_rate - rate) < minVal)
                                {
                                    minVal = System.Math.Abs(_rate - rate);
                                    tStart = i;
                                    tEnd = j;
                                }
                            }
                        }
                    }
                    //截取前后部分
                    if (0 < tStart)
                    {
                        // "..." is added only when characters were dropped; the part kept is the
                        // end of the prefix, next to the keyword.
                        string prefixPlaceHold = prefix.Length > tStart ? "..." : "";
                        prefix = prefixPlaceHold + prefix.Substring(prefix.Length - tStart);
                    }
                    else if (tStart == 0)
                    {
                        // A side given zero characters still keeps one character plus "..." when
                        // it is longer than one character, so the output can exceed the limit by
                        // those characters and the markers.
                        if (prefix.Length > 1)
                        {
                            prefix = "..." + prefix.Substring(prefix.Length - 1);
                        }
                    }
                    if (0 < tEnd)
                    {
                        string suffixPlaceHold = suffix.Length > tEnd ? "..." : "";
                        suffix = suffix.Substring(0, tEnd) + suffixPlaceHold;
                    }
                    else if (tEnd == 0)
                    {
                        if (suffix.Length > 1)
                        {
                            suffix = suffix.Substring(0, 1) + "...";
                        }
                    }
                }
            }

            List<object> l = new List<object>();
            // Blank sides are left out, so the keyword Hashtable comes first when there is no
            // prefix.
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                l.Add(prefix);
            }
            l.Add(keywordItem);
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                l.Add(suffix);
            }
            return l;
        }
    }
}
