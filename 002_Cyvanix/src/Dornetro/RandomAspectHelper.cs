/*
 * Builds a random set of document links from a registry for a given gender. Items are filtered by
 * keywords, grouped by their semantics and shuffled, and then picked greedily so that no two picks
 * share a semantic element. CreateAspectAtRandomBasedOnDefault passes that set to
 * AspectHelper.Change as both of its list arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
    public static class RandomAspectHelper
    {
		static string[] includingKeywords = new string[]{};
		static string[] excludingKeywords = new string[]{ "folder", "obsolete", "integrated", "option" };

		public static List<DocumentLink> CreateAspectAtRandomBasedOnDefault(this DocumentRegistry registry, Random random, Gender gender, IEnumerable<Guid> excludedItems = null, float removableItemEquippedRatio = 0.25f, float suitsEquippedRatio = 0.25f)
        {
			var links = registry.CreateAspectAtRandom(random, gender, excludedItems, removableItemEquippedRatio, suitsEquippedRatio);
			return AspectHelper.Change(registry, gender, links, links);
		}

		public static List<DocumentLink> CreateAspectAtRandom(this DocumentRegistry registry, Random random, Gender gender, IEnumerable<Guid> excludedItems = null, float removableItemEquippedRatio = 0.25f, float suitsEquippedRatio = 0.25f)
        {
			var _excludedItems = excludedItems ?? Enumerable.Empty<Guid>();
			var matches = Searcher.Matches(registry.Items.Where(i => !_excludedItems.Contains(i.Id)), gender, includingKeywords, excludingKeywords, false);
            // Each item and each semantics group gets its own random key, so both the group order
            // and the order inside a group are shuffled. A group that holds an item keyworded
            // "empty" survives only with probability removableItemEquippedRatio. Each surviving
            // group gives its first item without that keyword.
            return matches.Select(i => new DPair<double,DocumentLink>(random.NextDouble(), i)).Where(i => !string.IsNullOrEmpty(i.Item.Semantics)).GroupBy(i => i.Item.Semantics.Normalize()).Select(i => new DPair<double, IGrouping<string, DPair<double, DocumentLink>>>(random.NextDouble(), i)).OrderBy(i => i.Order).Select(i => i.Item.OrderBy(j => j.Order)).Where(i => i.FirstOrDefault(j => CsvHelper.DecodeCsvElements(j.Item.Keywords).Contains("empty")) == null || random.NextDouble() < removableItemEquippedRatio).Select(i => i.FirstOrDefault(j => !CsvHelper.DecodeCsvElements(j.Item.Keywords).Contains("empty"))).Where(i => i != null).Aggregate(new { Links = new List<DocumentLink>(), Semantics = new List<string>() }, (x,item) => 
                {
                    var semantics = CsvHelper.DecodeCsvElements(item.Item.Semantics).ToArray();
                    // An item is skipped when its semantic elements overlap those already taken,
                    // so groups that come earlier in the shuffled order take precedence.
                    if (!Searcher.Intersect(semantics, x.Semantics.ToArray()))
                    {
                        // An item for which HasTwoOrMore holds on its semantics is kept only with
                        // probability suitsEquippedRatio.
                        if (!DornetroHelper.HasTwoOrMore(semantics) || random.NextDouble() < suitsEquippedRatio)
                        {
                            x.Semantics.AddRange(semantics);
                            x.Links.Add(item.Item);
                        }
                    }
                    return x;
                }).Links;
		}
    }
}
