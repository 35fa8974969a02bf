/*
 * Claims "title:" and "!title:" terms and builds title-only searches, negated for the "!" form.
 * Other terms get null so the next creator in the parser's list can try. Example: "title:plan"
 * keeps maps whose title contains "plan", ignoring case.
 */
namespace file_runner.service.handler.search.expcreater
{
    //标题搜索
    public class TitleExpCreater : BaseExpCreater
    {
        public override MatchType canHandle(string strItem)
        {
            if (strItem.StartsWith("title:"))
            {
                return new MatchType()
                {
                    findMatch = true,
                    prefix = "title:",
                    extra = null,
                };
            }
            else if (strItem.StartsWith("!title:"))
            {
                return new MatchType()
                {
                    findMatch = false,
                    prefix = "!title:",
                    extra = null,
                };
            }
            else
            {
                return null;
            }
        }

        public override BaseSearchExp create(string strItem, MatchType matchType)
        {
            // An empty keyword returns null, and parse then drops the term instead of offering it
            // to later creators.
            strItem = strItem.Substring(matchType.prefix.Length).Trim();
            if ("" == strItem)
            {
                return null;
            }
            return new TitleSearchExp()
            {
                keyword = strItem,
                searchMatched = matchType.findMatch,
            };
        }
    }
}
