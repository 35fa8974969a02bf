/*
 * Claims "tag:" and "tag*:" terms and their "!" forms, and builds tag filters from them. The "*"
 * forms set extra to "wild", which create turns into a substring match instead of exact equality.
 * Terms with other prefixes get null so the next creator can try. Example: "!tag*:proj" excludes
 * maps that have any tag containing "proj".
 */
namespace file_runner.service.handler.search.expcreater
{

    //标签搜索
    public class TagExpCreater : BaseExpCreater
    {

        public override MatchType canHandle(string strItem)
        {
            // "tag*:x" does not start with "tag:", so testing the exact forms first does not hide
            // the wild ones.
            if (strItem.StartsWith("tag:"))
            {
                return new MatchType()
                {
                    findMatch = true,
                    prefix = "tag:",
                    extra = null,
                };
            }
            else if (strItem.StartsWith("!tag:"))
            {
                return new MatchType()
                {
                    findMatch = false,
                    prefix = "!tag:",
                    extra = null,
                };
            }else if (strItem.StartsWith("tag*:"))
            {
                return new MatchType()
                {
                    findMatch = true,
                    prefix = "tag*:",
                    extra = "wild",
                };
            }
            else if (strItem.StartsWith("!tag*:"))
            {
                return new MatchType()
                {
                    findMatch = false,
                    prefix = "!tag*:",
                    extra = "wild",
                };
            }
            else
            {
                return null;
            }
        }

        public override BaseSearchExp create(string strItem, MatchType matchType)
        {
            // The keyword keeps the case the user typed, because TagSearchExp ignores case when
            // comparing.
            strItem = strItem.Substring(matchType.prefix.Length).Trim();
            if ("" == strItem)
            {
                return null;
            }
            return new TagSearchExp()
            {
                keyword = strItem,
                searchMatched = matchType.findMatch,
                wild = "wild" == matchType.extra,
            };
        }
    }
}
