/*
 * Turns the raw search box text into search expressions. splitExps cuts the text into terms on
 * ASCII and full-width spaces, and keeps quoted phrases whole by temporarily swapping their spaces
 * and escaped quotes for marker strings. parse then offers each term to the creators in order and
 * keeps the first one that claims it. Quoted phrases carry a marker prefix, so only the catch-all
 * creator claims them, and they become literal positive full-text terms.
 */
using file_runner.service.handler.search.expcreater;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace file_runner.service.handler.search
{
    //搜索栏内容解析器
    public class SearchExpParser
    {
        /// <summary>
        /// hasUncloseQuot is passed straight through from splitExps.
        /// </summary>
        public static List<BaseSearchExp> parse(String exp, out bool hasUncloseQuot)
        {
            List<BaseSearchExp> result = new List<BaseSearchExp>();
            List<String> strItems = splitExps(exp, out hasUncloseQuot);
            strItems.ForEach(strItem =>
            {
                foreach (BaseExpCreater creater in expCreaters)
                {
                    // Creators test a normalized copy of the term but build from the original
                    // term, cutting off as many characters as the matched prefix has.
                    MatchType matchType = creater.canHandle(creater.prehandleTxt(strItem));
                    if(null==matchType)
                    {
                        continue;
                    }
                    // Marker prefixes are removed here, so a quoted phrase's keyword is the plain
                    // phrase text.
                    BaseSearchExp searchExp = creater.create(strItem.Replace(PREFIX_QUOT, "").Replace(PREFIX_BIQUOT, ""), matchType);//这里有可能把关键字解出来是空,比如“：：：：”
                    if (null != searchExp)
                    {
                        // Set to 2 for a closed quoted phrase, 1 for a phrase left open at the
                        // end, and 0 otherwise.
                        searchExp.quotCnt = strItem.Contains(PREFIX_BIQUOT)? 2 : strItem.Contains(PREFIX_QUOT) ? 1 : 0;
                        result.Add(searchExp);
                    }
                    // The first creator that claims a term ends the search even when create
                    // returns null. An empty keyword such as "title:" is therefore dropped rather
                    // than retried as full text.
                    break;
                }
            });
            return result;
        }
        
        //拆分一个搜索式
        public static List<String> splitExps(String exp, out bool hasUncloseQuot)
        {
            // Escaped quotes are hidden first so they are not treated as phrase delimiters.
            exp = exp.Replace("\\\"", ESCAPE_QUOT);
            //先尝试双引号包含部分
            hasUncloseQuot = false;
            int currStart = 0;
            int from = -1;
            int to = -1;
            while (true)
            {
                from = exp.IndexOf("\"", currStart);
                // With no closing quote, IndexOf returns -1 and to becomes 0, which the check
                // below treats as unclosed.
                to = exp.IndexOf("\"", from + 1) + 1;
                if (0 > from)
                {
                    break;//无成对引号包含部分
                }
                int prefixType = 2;
                if (from + 1 >= to)
                {//没有找到闭合的引号，只有一个引号
                    // An unclosed quote swallows the rest of the text as one phrase.
                    to = exp.Length;
                    prefixType = 1;
                    hasUncloseQuot = true;
                }
                String prefix = exp.Substring(0, from);
                String suffix = exp.Substring(to);
                String quotBlock = exp.Substring(from, to - from);
                // Puts a space after the phrase so it splits off from whatever follows; for
                // example, "\"a b\"c" gives one term for "a b" and one for "c".
                if (!suffix.StartsWith(" ") && !suffix.StartsWith("　"))
                {
                    suffix = " " + suffix;
                }
                // Example: in "x \"a b\" y", the block "\"a b\"" becomes PREFIX_BIQUOT + "a" +
                // ESCAPE_SPACE + "b", so splitting leaves three terms: "x", the phrase and "y".
                String newQuotBlock = quotBlock.Replace(" ", ESCAPE_SPACE).Replace("　", ESCAPE_FULL_SPACE).Replace("\"", "").Trim();
                // An empty phrase such as "" gets no marker and simply vanishes.
                if ("" != newQuotBlock)
                {
                    newQuotBlock = (1 == prefixType ? PREFIX_QUOT : PREFIX_BIQUOT) + newQuotBlock;
                }
                // Scanning resumes after the rewritten phrase, whose quotes are gone, so each
                // quote pair is handled once.
                exp = prefix + newQuotBlock + suffix;
                //下一次从当前from开始
                currStart = (prefix + newQuotBlock).Length;
            }
            List<String> result = new List<string>();
            //按空格分隔各个搜索项
            String[] allTerms = exp.Replace("　", " ").Split(' ');
            foreach (String term in allTerms)
            {
                // Markers for spaces and escaped quotes are turned back into characters, while
                // phrase prefix markers stay for parse to read.
                String termc = term.Replace(ESCAPE_QUOT, "\"").Replace(ESCAPE_SPACE, " ").Replace(ESCAPE_FULL_SPACE, "　").Trim();
                if ("" != termc)
                {
                    result.Add(termc);
                }
            }
            return result;
        }

        /// <summary>
        /// A per-process random suffix makes the markers unlikely to occur in user text.
        /// </summary>
        private static readonly String UUID = Guid.NewGuid().ToString().Replace("-", "").ToLower().Trim();
        private static readonly String ESCAPE_QUOT = "QUOT-" + UUID;
        private static readonly String ESCAPE_SPACE = "SPACE-" + UUID;
        private static readonly String ESCAPE_FULL_SPACE = "SPACE-FULL-" + UUID;
        private static readonly String PREFIX_QUOT = "QUOT-PREF-" + UUID;
        private static readonly String PREFIX_BIQUOT = "QUOT-DOUBLE-PREF-" + UUID;
        /// <summary>
        /// Order matters here: prefixed creators come first, and DefaultExpCreater, which claims
        /// every term, must stay last.
        /// </summary>
        private static BaseExpCreater[] expCreaters = { new TagExpCreater(), new TitleExpCreater(), new TextExpCreater(), new FullTextExpCreater(), new DefaultExpCreater() };
        class RegItem
        {
            public Regex reg { get; set; }
            public int prefixLen { get; set; }
        }
    }
}
