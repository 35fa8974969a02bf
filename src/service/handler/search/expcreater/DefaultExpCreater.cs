/*
 * Catch-all creator that turns any term into a full-text search, negated when the term begins with
 * "!". canHandle never returns null, so this creator claims every term offered to it and must come
 * after the prefixed creators.
 */
namespace file_runner.service.handler.search.expcreater
{
    //全文
    class DefaultExpCreater : BaseExpCreater
    {

        public override MatchType canHandle(string strItem)
        {
            if (strItem.StartsWith("!"))
            {
                return new MatchType()
                {
                    findMatch = false,
                    prefix = "!",
                    extra = null,
                };
            }
            else
            {
                return new MatchType()
                {
                    findMatch = true,
                    prefix = "",
                    extra = null,
                };
            }
        }

        public override BaseSearchExp create(string strItem, MatchType matchType)
        {
            // Example: "!draft" gives keyword "draft" with searchMatched false, while a lone "!"
            // leaves an empty keyword and returns null.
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
