using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// AspectHelper
    /// </summary>
    public static class AspectHelper
    {
        /// <summary>
        /// Each row is a keyword set for one default part; the first matching document per row
        /// becomes that part.
        /// </summary>
        static readonly string[][] defaultIncludingKeywords = new[]
        {
            new[] { "default", "body" },
            new[] { "default", "head" },
            new[] { "default", "nose" },
            new[] { "default", "eyes" },
            new[] { "default", "eyebrows" },
            new[] { "default", "tops" },
            new[] { "default", "bottoms" },
            new[] { "default", "shoes" },
            new[] { "default", "hair" },
            new[] { "default", "hair color" },
            new[] { "default", "skin color" },
            new[] { "default", "cheek color" },
            new[] { "default", "lip color" },
            new[] { "default", "hair color" },
            new[] { "default", "eyelash color" },
            new[] { "default", "eyeshadow color" },
            new[] { "default", "lip" },
            new[] { "default", "face" },
        };

        /// <summary>
        /// Documents carrying any of these keywords are never picked as defaults.
        /// </summary>
        static readonly string[] excludingKeywords = new[]
        {
            "suits",
            "obsolete",
            "integrated",
        };

        static readonly string[] GenderKeywords = new[]
        {
            "male",
            "female",
            "both",
        };

        /// <summary>
        /// Gets the default aspect.
        /// </summary>
        /// <returns>The default aspect.</returns>
        /// <param name="registry">Registry.</param>
        /// <param name="gender">Gender.</param>
        public static List<DocumentLink> GetDefaultAspect(this DocumentRegistry registry, Gender gender)
        {
            // Rows that match nothing are skipped, so the result may hold fewer parts than there
            // are rows.
            var result = new List<DocumentLink>(defaultIncludingKeywords.Length);
            Array.ForEach(defaultIncludingKeywords, includingKeywords =>
            {
                var document = Searcher.Matches(registry.Items, gender, includingKeywords, excludingKeywords, true).FirstOrDefault();
                if (document != null)
                {
                    // Change drops any part sharing a semantic with the new one, so a later row
                    // replaces an earlier overlapping one.
                    result.Change(document);
                }
            });

            return result;
        }

        /// <summary>
        /// Determines whether document is obsoleted the specified document.
        /// </summary>
        /// <returns><c>true</c> if document is obsoleted; otherwise, <c>false</c>.</returns>
        /// <param name="document">Document.</param>
        public static bool IsObsoleted(this Document document)
        {
            // Keywords are a comma-separated list; a null keyword string is handled by the _
            // helper.
            return document.Tag.Keywords._(i => i.DecodeCsvElements().Contains("obsolete"));
        }

        /// <summary>
        /// Determines whether document is remover the specified link.
        /// </summary>
        /// <returns><c>true</c> if document is remover the specified link; otherwise, <c>false</c>.</returns>
        /// <param name="link">Link.</param>
        public static bool IsRemover(this DocumentLink link)
        {
            if (link.Keywords == null)
            {
                return false;
            }

            // A link tagged "empty" removes a part instead of adding one.
            return link.Keywords.DecodeCsvElements().Contains("empty");
        }

        /// <summary>
        /// Determines whether document is remover the specified document.
        /// </summary>
        /// <returns><c>true</c> if document is remover the specified document; otherwise, <c>false</c>.</returns>
        /// <param name="document">Document.</param>
        public static bool IsRemover(this Document document)
        {
            if (document.Tag.Keywords == null)
            {
                return false;
            }

            return document.Tag.Keywords.DecodeCsvElements().Contains("empty");
        }



        /// <summary>
        /// Determines whether document is aspect the specified document.
        /// </summary>
        /// <returns><c>true</c> if document is aspect the specified document; otherwise, <c>false</c>.</returns>
        /// <param name="document">Document.</param>
        public static bool IsAspect(this Document document)
        {
            if (document.Tag.Keywords == null)
            {
                return false;
            }

            return document.Tag.Keywords.DecodeCsvElements().Contains("aspect");
        }

        /// <summary>
        /// Determines whether document is animation the specified document.
        /// </summary>
        /// <returns><c>true</c> if document is animation the specified document; otherwise, <c>false</c>.</returns>
        /// <param name="document">Document.</param>
        public static bool IsAnimation(this Document document)
        {
            if (document.Tag.Keywords == null)
            {
                return false;
            }

            return document.Tag.Keywords.DecodeCsvElements().Contains("animation");
        }

        /// <summary>
        /// Determines whether document has valid gender keyword the specified tag.
        /// </summary>
        /// <returns><c>true</c> if tag has valid gender keyword the specified tag; otherwise, <c>false</c>.</returns>
        /// <param name="tag">Tag.</param>
        public static bool HasValidGenderKeyword(this Tag tag)
        {
            if (tag.Keywords == null)
            {
                return false;
            }

            // The tag must name at most one gender keyword, and it must agree with tag.Gender.
            var includedGenderKeywords = tag.Keywords.DecodeCsvElements().Intersect(GenderKeywords);
            switch (tag.Gender)
            {
                case Gender.Male:
                case Gender.Female:
                case Gender.Both:
                    {
                        // For example Gender.Male with keywords "male,hair" passes, but
                        // "male,female" fails because two genders are present.
                        return includedGenderKeywords.HasOne() && includedGenderKeywords.FirstOrDefault() == tag.Gender.ToCsv();
                    }
                default:
                    // Any other gender value is valid only when no gender keyword is present.
                    return !includedGenderKeywords.Any();
            }
        }

        /// <summary>
        /// Change the specified olders and newer.
        /// </summary>
        /// <returns>The change.</returns>
        /// <param name="olders">Olders.</param>
        /// <param name="newer">Newer.</param>
        public static void Change(this List<DocumentLink> olders, DocumentLink newer)
        {
            // Semantics is a comma-separated list; for example "hair,hat" removes a "hair" part
            // and a "hat" part alike.
            var splittedSemantics = newer.Semantics.Split(',');
            olders.RemoveAll(aspect => Searcher.Intersect(aspect.Semantics.Split(','), splittedSemantics));
            if (!newer.IsRemover())
            {
                olders.Add(newer);
            }
        }

        /// <summary>
        /// Change the specified olders and newers.
        /// </summary>
        /// <returns>The change.</returns>
        /// <param name="olders">Olders.</param>
        /// <param name="newers">Newers.</param>
        public static void Change(this List<DocumentLink> olders, List<DocumentLink> newers)
        {
            // Applied in order, so a later link overrides an earlier one with an overlapping
            // semantic.
            newers.ForEach(link => Change(olders, link));
        }

        /// <summary>
        /// Change the specified registry, gender, aspects and newAspect.
        /// </summary>
        /// <returns>The change.</returns>
        /// <param name="registry">Registry.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="aspects">Aspects.</param>
        /// <param name="newAspect">New aspect.</param>
        public static List<DocumentLink> Change(this DocumentRegistry registry, Gender gender, List<DocumentLink> aspects, DocumentLink newAspect)
        {
            // Always rebuilds from the defaults, so any part not overridden falls back to its
            // default.
            var workingAspects = registry.GetDefaultAspect(gender);
            var newAspects = new List<DocumentLink>(aspects);
            newAspects.Change(newAspect);
            workingAspects.Change(newAspects);

            return workingAspects;
        }

        /// <summary>
        /// Change the specified registry, gender, aspects and newAspects.
        /// </summary>
        /// <returns>The change.</returns>
        /// <param name="registry">Registry.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="aspects">Aspects.</param>
        /// <param name="newAspects">New aspects.</param>
        public static List<DocumentLink> Change(this DocumentRegistry registry, Gender gender, List<DocumentLink> aspects, List<DocumentLink> newAspects)
        {
            var workingAspects = registry.GetDefaultAspect(gender);
            var changedAspects = new List<DocumentLink>(aspects);
            changedAspects.Change(newAspects);
            workingAspects.Change(changedAspects);

            return workingAspects;
        }

        /// <summary>
        /// Firsts the aspect or default.
        /// </summary>
        /// <returns>The aspect or default.</returns>
        /// <param name="document">Document.</param>
        public static AvatarAspect FirstAspectOrDefault(this Document document)
        {
            // Returns null when there are no avatars, no aspects, or the first avatar has none.
            var list = document.Avatars;
            if (list != null)
            {
                var avatar = list.FirstOrDefault();
                if (avatar != null && avatar.Aspects != null)
                {
                    return avatar.Aspects.FirstOrDefault();
                }
            }

            return null;
        }
    }
}
