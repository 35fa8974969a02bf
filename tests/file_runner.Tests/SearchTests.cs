/*
 * Tests the search pipeline: SearchExpParser turns a query string into typed expressions, each
 * expression's doMatch checks one sample mind map, SearchResultHandler.combine merges the
 * per-expression results, and calcContentParts and calcTitleParts split the text into plain and
 * keyword pieces. The tests cover prefixes, negation, quoting, full-width input, match positions,
 * overlap merging and shortening of long text. Every match test uses the one shared MindMapInfo,
 * so its title, content and tags fix the expected positions.
 */
using file_runner.service.handler.search;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace file_runner.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// Forwards to the parser, which sets unclosed to true when a quote is left open.
        /// </summary>
        private static List<BaseSearchExp> parse(string exp, out bool unclosed)
        {
            return SearchExpParser.parse(exp, out unclosed);
        }

        /// <summary>
        /// For tests that do not care about the open-quote flag.
        /// </summary>
        private static List<BaseSearchExp> parse(string exp)
        {
            bool unclosed;
            return parse(exp, out unclosed);
        }

        [Fact]
        public void prefixesChooseTheKindAndBangNegates()
        {
            // Covers each prefix and its short form, tag* for partial tag matching, a bare word as
            // a full search, and '!' before a prefix or before a bare word.
            List<BaseSearchExp> exps = parse("tag:work tag*:wor title:周报 text:release txt:b fulltext:c full:d plain !tag:x !title:y !text:z !full:w !none");
            Assert.Equal(new[] { typeof(TagSearchExp), typeof(TagSearchExp), typeof(TitleSearchExp), typeof(ContentSearchExp), typeof(ContentSearchExp),
                typeof(FullSearchExp), typeof(FullSearchExp), typeof(FullSearchExp), typeof(TagSearchExp), typeof(TitleSearchExp),
                typeof(ContentSearchExp), typeof(FullSearchExp), typeof(FullSearchExp) }, exps.Select(e => e.GetType()));
            Assert.Equal(new[] { "work", "wor", "周报", "release", "b", "c", "d", "plain", "x", "y", "z", "w", "none" }, exps.Select(e => e.keyword));
            // Only the first two expressions are tag prefixes without '!', so the cast holds for
            // them.
            Assert.Equal(new[] { false, true }, exps.Take(2).Select(e => ((TagSearchExp)e).wild));
            // The first eight have no '!' and the last five do, so searchMatched is false exactly
            // for the negated ones.
            Assert.All(exps.Take(8), e => Assert.True(e.searchMatched));
            Assert.All(exps.Skip(8), e => Assert.False(e.searchMatched));
            // A prefix with nothing after it gives no expression.
            Assert.Empty(parse("tag: title:   !"));
        }

        [Fact]
        public void quotesKeepSpacesAndMakePrefixesLiteral()
        {
            bool unclosed;
            // Input holds a quoted tag keyword with a space, a quoted word that would otherwise be
            // a prefix, and a backslash-escaped quote inside a bare word.
            List<BaseSearchExp> exps = parse("tag:\"my tag\" \"tag:x\" say\\\"hi", out unclosed);
            Assert.False(unclosed);
            Assert.IsType<TagSearchExp>(exps[0]);
            Assert.Equal("my tag", exps[0].keyword);
            Assert.Equal(2, exps[0].quotCnt);
            Assert.IsType<FullSearchExp>(exps[1]);
            Assert.Equal("tag:x", exps[1].keyword);
            Assert.Equal("say\"hi", exps[2].keyword);
            Assert.Equal(0, exps[2].quotCnt);

            exps = parse("a \"open end", out unclosed);
            Assert.True(unclosed);
            Assert.Equal(new[] { "a", "open end" }, exps.Select(e => e.keyword));
            // quotCnt counts the quote marks around a keyword: 2 when closed, 1 when left open, 0
            // when the quote was escaped.
            Assert.Equal(1, exps[1].quotCnt);
        }

        [Fact]
        public void fullWidthLettersAndSpacesCount()
        {
            // Full-width letters and colon, the ideographic space and the full-width '!' are
            // treated like their ASCII forms.
            List<BaseSearchExp> exps = parse("ＴＡＧ：工作　！ｔｉｔｌｅ：计划");
            Assert.IsType<TagSearchExp>(exps[0]);
            Assert.Equal("工作", exps[0].keyword);
            Assert.IsType<TitleSearchExp>(exps[1]);
            Assert.False(exps[1].searchMatched);
            Assert.Equal("计划", exps[1].keyword);
        }

        /// <summary>
        /// Title and content both contain "plan" in different case, and the tags include "Work", so
        /// whole-tag and partial-tag searches give different results.
        /// </summary>
        private static readonly MindMapInfo map = new MindMapInfo() { title = "工作 / Weekly Plan", content = "plan the release, then plan more", tags = new List<string>() { "Work", "周报" } };

        [Fact]
        public void expressionsMatchTitleContentAndTags()
        {
            // Matching ignores case: the title hit starts at index 12, the P after "工作 / Weekly ",
            // and the content hit is the first one, at 0.
            SearchResultItem full = parse("PLAN")[0].doMatch(map);
            Assert.Equal(new[] { 12, 16, 0, 4 }, new[] { full.titleKeywordPosFrom, full.titleKeywordPosTo, full.contentKeywordPosFrom, full.contentKeywordPosTo });
            Assert.False(parse("title:release")[0].doMatch(map) != null);
            Assert.True(parse("text:release")[0].doMatch(map).contentHasKeyword);
            Assert.NotNull(parse("tag:work")[0].doMatch(map));
            // tag: needs the whole tag, ignoring case, so "wor" misses "Work"; tag* accepts part
            // of a tag.
            Assert.Null(parse("tag:wor")[0].doMatch(map));
            Assert.NotNull(parse("tag*:wor")[0].doMatch(map));
            // A negated expression returns null when its keyword is present and a result when it
            // is absent.
            Assert.Null(parse("!tag:周报")[0].doMatch(map));
            Assert.NotNull(parse("!text:nothing")[0].doMatch(map));
        }

        [Fact]
        public void combineMergesOverlapsAndNeedsEveryExpression()
        {
            List<SearchResultItem> items = parse("plan \"an th\" text:more").Select(e => e.doMatch(map)).ToList();
            CombinedSearchResultItem combined = SearchResultHandler.combine(items);
            // "plan" at 0-4 and "an th" at 2-7 merge; "more" at 28-32 stays apart.
            Assert.Equal(new[] { 0, 7, 28, 32 }, combined.contentKeywordPoses.SelectMany(p => new[] { p.from, p.to }));
            Assert.Equal(new[] { 12, 16 }, combined.titleKeywordPoses.SelectMany(p => new[] { p.from, p.to }));
            // One null item, here from "absent", makes the whole combination null.
            Assert.Null(SearchResultHandler.combine(parse("plan absent").Select(e => e.doMatch(map)).ToList()));
            Assert.Null(SearchResultHandler.combine(new List<SearchResultItem>()));
        }

        [Fact]
        public void partsMarkKeywordsAndShortenLongText()
        {
            CombinedSearchResultItem combined = SearchResultHandler.combine(new List<SearchResultItem>() { parse("release")[0].doMatch(map) });
            // A limit of 200 keeps the text whole; parts alternate plain strings and Hashtables
            // carrying txt and a keyword flag.
            List<object> parts = SearchResultHandler.calcContentParts(combined, 200);
            Assert.Equal("plan the ", parts[0]);
            Assert.Equal("release", ((Hashtable)parts[1])["txt"]);
            Assert.Equal(true, ((Hashtable)parts[1])["keyword"]);
            Assert.Equal(", then plan more", parts[2]);
            Assert.Equal(new object[] { "工作 / Weekly Plan" }, SearchResultHandler.calcTitleParts(combined));

            // With a limit of 8, the 9-character "plan the " keeps its first and last two
            // characters around " ... ", and the tail after the keyword is cut the same way.
            parts = SearchResultHandler.calcContentParts(combined, 8);
            Assert.Equal("pl ... e ", parts[0]);
            Assert.Equal(",  ... re", parts[2]);
        }
    }
}
