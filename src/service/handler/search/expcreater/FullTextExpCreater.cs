/*
 * Claims terms beginning with "fulltext:", "fulltxt:" or "full:", or the same prefixes with a
 * leading "!", and turns them into full-text searches over title and content. The "!" forms are
 * negated. canHandle sees the normalized term, so case and full-width colons do not matter, and
 * terms with other prefixes get null so the next creator can try.
 */
namespace file_runner.service.handler.search.expcreater
{
    //全文搜索
    public class FullTextExpCreater : BaseExpCreater
    {
        private readonly string[] matchPrefix = new string[] { "fulltext:", "fulltxt:", "full:" };
        private readonly string[] unmatchPrefix = new string[] { "!fulltext:", "!fulltxt:", "!full:" };
        public override MatchType canHandle(string strItem)
        {
            // No positive prefix is a prefix of a negated one, so checking the positive forms
            // first cannot misroute a "!full:" term.
            foreach(string eachPrefix in matchPrefix)
            {
                if (strItem.StartsWith(eachPrefix))
                {
                    return new MatchType()
                    {
                        findMatch = true,
                        prefix = eachPrefix,
                        extra = null,
                    };
                }
            }
            foreach (string eachPrefix in unmatchPrefix)
            {
                if (strItem.StartsWith(eachPrefix))
                {
                    return new MatchType()
                    {
                        findMatch = false,
                        prefix = eachPrefix,
                        extra = null,
                    };
                }
            }
            return null;
        }

        public override BaseSearchExp create(string strItem, MatchType matchType)
        {
            // Strips as many characters as the matched prefix has, so "Full:plan" gives "plan". An
            // empty remainder returns null, and parse then drops the term.
            strItem = strItem.Substring(matchType.prefix.Length).Trim();
            if ("" == strItem)
            {
                return null;
            }
            return new FullSearchExp()
            {
                keyword = strItem,
                searchMatched = matchType.findMatch,
            };
        }
    }
}
