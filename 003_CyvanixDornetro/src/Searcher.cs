/*
 * Filters registry links by keyword and gender and picks a default link. The Matches overloads
 * narrow step by step: a Document or FolderQuery becomes include and exclude keyword arrays, and
 * the keyword filter runs unsorted. The gender filter follows, and the result is sorted once by
 * DocumentLink.CompareTo when sort is true. Results are lazy LINQ queries, evaluated only when
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
    public static class Searcher
    {
        public static DocumentLink DefaultOrFirstOrNull(this IEnumerable<DocumentLink> items)
        {
            // Prefers the first link whose decoded Keywords contain "default", then the first
            // link, and gives null for an empty sequence.
            return (from i in items where CsvHelper.DecodeCsvElements(i.Keywords).Contains("default") select i).FirstOrDefault() ?? items.FirstOrDefault();
        }

        public static IEnumerable<DocumentLink> Matches(this IEnumerable<DocumentLink> items, Gender gender, Document folderDocument, bool sort = true)
        {
            return Matches(items, gender, folderDocument.Folder, sort);
        }
        public static IEnumerable<DocumentLink> Matches(this IEnumerable<DocumentLink> items, Gender gender, FolderQuery folderQuery, bool sort = true)
        {
            return Matches(items, gender, CsvHelper.DecodeCsvElements(folderQuery.Keywords).ToArray(), CsvHelper.DecodeCsvElements(folderQuery.ExcludingKeywords).ToArray(), sort);
        }
        public static IEnumerable<DocumentLink> Matches(this IEnumerable<DocumentLink> items, Gender gender, string[] includingKeywords, string[] excludingKeywords, bool sort = true)
        {
            var genderItems = from item in Matches(items, includingKeywords, excludingKeywords, false)
                              where
                              (
                                  gender == Gender.Male    ? (item.Gender == Gender.Male || item.Gender == Gender.Both) :
                                  gender == Gender.Female  ? (item.Gender == Gender.Female || item.Gender == Gender.Both) :
                                  gender == Gender.Both    ? true :
                                                             /* Neither */ false
                              )
                              select item
                              ;

            return sort ? genderItems.OrderBy(i => i) : genderItems;
        }

        public static IEnumerable<DocumentLink> Matches(this IEnumerable<DocumentLink> items, string[] includingKeywords, string[] excludingKeywords, bool sort = true)
        {
            var folderItems = from item in items
                              where
                                (item.Keywords != null) &&
                                item.Keywords.Split(',').Contains(includingKeywords) &&
                                !item.Keywords.Split(',').Intersect(excludingKeywords)
                              select item
                            ;

            return sort ? folderItems.OrderBy(i => i) : folderItems;
        }

        /// <summary>
        /// True when every element of b appears in a; a null or empty b counts as contained.
        /// </summary>
        public static bool Contains(this string[] a, string[] b)
        {
            if (b == null) return true;
            foreach (var i in b) if (!a.Contains(i)) return false;
            return true;
        }

        /// <summary>
        /// True when any element of b appears in a; a null or empty b gives false.
        /// </summary>
        public static bool Intersect(this string[] a, string[] b)
        {
            if (b == null) return false;
            foreach (var i in b) if (a.Contains(i)) return true;
            return false;
        }
    }
}
