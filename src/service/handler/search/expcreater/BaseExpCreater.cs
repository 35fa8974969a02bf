/*
 * Base for creators that recognise a term's prefix and build the matching search expression.
 * prehandleTxt normalizes the term before canHandle sees it, so prefixes typed with full-width
 * characters still match.
 */
namespace file_runner.service.handler.search.expcreater
{
    public abstract class BaseExpCreater
    {
        /// <summary>
        /// Paired by index with replaceLetters: each full-width letter, "！", "：" and "﹡" maps to
        /// the ASCII character at the same position.
        /// </summary>
        static readonly char[] letters = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ！：﹡".ToCharArray();
        static readonly char[] replaceLetters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!:*".ToCharArray();
        public abstract MatchType canHandle(string strItem);
        public abstract BaseSearchExp create(string strItem,MatchType matchType);
        public string prehandleTxt(string strItem)
        {
            int idx = 0;
            foreach (char cr in replaceLetters)
            {
                strItem = strItem.Replace(letters[idx], cr);
                idx++;
            }
            // Example: "ＴＡＧ：Work" becomes "tag:work".
            strItem = strItem.ToLowerInvariant().Trim();
            return strItem;
        }
    }
}
