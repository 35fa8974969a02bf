/*
 * Answers search requests over mind maps held in a SearchCache, which is reloaded from
 * config.mapsDir on every call. A request flagged onlyTags returns just the cached tag list.
 * Otherwise the expression is parsed once, the maps are split into one group per processor, and
 * each group is matched on its own task. Reloading and matching both run under one lock, so
 * concurrent requests pass through them one at a time. The result holds title and content
 * fragments for each matching map, plus whether a quote was left open and the non-wildcard tag
 * terms.
 */
using file_runner.common;
using file_runner.service.handler.search;
using file_runner.vo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace file_runner.service {
    public class SearchHandler : BaseHandler {
        /// <summary>
        /// In items, results follow group order, then map order inside each group.
        /// </summary>
        public class SearchResult {
            public List<SearchResultItem> items = new List<SearchResultItem>();
            public SearchResultExtra extra { get; set; }
        }

        public class SearchResultExtra {
            public bool hasUnclosedQuot { get; set; }
            public List<PreciseTag> preciseTags = new List<PreciseTag>();
        }
        /// <summary>
        /// A non-wildcard tag term, with the quote count the parser recorded for it.
        /// </summary>
        public class PreciseTag {
            public string tag { get; set; }
            public int quotCnt { get; set; }
        }

        public class SearchResultItem {
            public string fullTitle { get; set; }
            public List<object> titleParts = new List<object>();
            public List<object> contParts = new List<object>();
            public List<string> tags = new List<string>();
        }
        /// <summary>
        /// Limit passed to SearchResultHandler.calcContentParts for each item's content fragments.
        /// </summary>
        static readonly int RESULT_CONT_LIMIT = 200;
        private Logger logger = Logger.getLogger(typeof(SearchHandler));
        /// <summary>
        /// Guards searchCache, which is reloaded and read only while this lock is held.
        /// </summary>
        private object lockObj = new object();
        private SearchCache searchCache = new SearchCache();

        public SearchHandler(Config config) : base(config) {
        }

        public override object handle(BaseReq generalReq) {
            SearchReq req = (SearchReq)generalReq;

            if (req.onlyTags) {
                //仅返回标签
                List<string> allTags = null;
                lock (lockObj) {
                    searchCache.reloadCache(config.mapsDir);
                    allTags = searchCache.getAllTags();
                }
                // Null is replaced by an empty list so the caller always receives a list.
                return allTags == null ? new List<string>() : allTags;
            }

            List<SearchResultItem> items = new List<SearchResultItem>();

            bool hasUnclosedQuot = false;
            // Parsing does not touch the cache, so it runs before the lock is taken. The same
            // expression list is shared by every task.
            List<BaseSearchExp> exps = SearchExpParser.parse(req.exp, out hasUnclosedQuot);

            lock (lockObj) {
                List<Task<List<SearchResultItem>>> tasks = new List<Task<List<SearchResultItem>>>();

                searchCache.reloadCache(config.mapsDir);
                // For example, on an 8-processor machine splitGroups is asked for 8 groups, and
                // each group gets its own Task.Run.
                CommonUtil.splitGroups(searchCache.getAllMaps(), Environment.ProcessorCount).ForEach(delegate (List<MindMapInfo> groupItems) {
                    tasks.Add(Task.Run<List<SearchResultItem>>(() => doSearch(groupItems, req, exps)));
                });
                Task[] taskArray = tasks.ToArray();
                // Waiting inside the lock keeps the cache from being reloaded until every task has
                // finished reading its maps. If a task throws, WaitAll throws an
                // AggregateException.
                Task.WaitAll(taskArray);
                tasks.ForEach(delegate (Task<List<SearchResultItem>> task) { items.AddRange(task.Result); });
            }

            SearchResult result = new SearchResult();
            result.items = items;
            SearchResultExtra extra = new SearchResultExtra();
            extra.hasUnclosedQuot = hasUnclosedQuot;
            foreach (BaseSearchExp exp in exps) {
                if (exp is TagSearchExp) {
                    TagSearchExp tagExp = (TagSearchExp)exp;
                    // Wildcard tags are left out of preciseTags.
                    if (tagExp.wild) {
                        continue;
                    }
                    extra.preciseTags.Add(new PreciseTag() { tag = tagExp.keyword, quotCnt = tagExp.quotCnt });
                }
            }
            result.extra = extra;

            return result;
        }

        private List<SearchResultItem> doSearch(List<MindMapInfo> list, SearchReq req, List<BaseSearchExp> exps) {
            List<SearchResultItem> items = list.Select(delegate (MindMapInfo item) {
                // Matching runs on a fresh MindMapInfo object carrying only title, content and
                // tags, not on the cached instance.
                MindMapInfo map = new MindMapInfo { title = item.title, content = item.content, tags = item.tags };
                // Every expression is matched against the map, giving one result per expression in
                // expression order.
                List<file_runner.service.handler.search.SearchResultItem> resultItems = exps.
                    Select(exp => exp.doMatch(map)).ToList();

                CombinedSearchResultItem combinedItem = SearchResultHandler.combine(resultItems);
                // When combine returns null the map yields no item, and the Where filter below
                // removes these nulls.
                if (combinedItem == null) {
                    return null;
                }
                List<object> titleParts = SearchResultHandler.calcTitleParts(combinedItem);
                List<object> contParts = SearchResultHandler.calcContentParts(combinedItem, RESULT_CONT_LIMIT);
                // fullTitle collapses " / " separators, so "A / B" becomes "A/B".
                SearchResultItem resultItem = new SearchResultItem { fullTitle = combinedItem.map.title.Replace(" / ", "/"),
                                titleParts = titleParts, contParts = contParts, tags = combinedItem.map.tags };

                return resultItem;
            }).Where(resultItem => resultItem != null).ToList();

            return items;
        }
    }
}
