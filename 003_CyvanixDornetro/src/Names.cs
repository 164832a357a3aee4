/*
 * Pairs a default and an alternative string as one name with value equality. Equals compares both
 * strings, the operators route through Equals and handle null on either side, and ToString gives
 * the default string, which may itself be null.
 */
using System;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Default (English) and alternative name of a bone or morph; two Names are equal when both
    /// names are.
    /// </summary>
    [Serializable]
    public class Names
    {
        public string Default;
        public string Alternative;

        public Names()
        {
        }

        public Names(string defaultName, string alternative)
        {
            Default = defaultName;
            Alternative = alternative;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Names;
            // `as` yields null for any other type, so a Names never equals a plain string with the
            // same text.
            return !ReferenceEquals(other, null) && Default == other.Default && Alternative == other.Alternative;
        }

        public override int GetHashCode()
        {
            // Null strings hash as empty, so Names that are equal always share a hash.
            return (Default ?? "").GetHashCode() ^ (Alternative ?? "").GetHashCode();
        }

        public static bool operator ==(Names a, Names b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Names a, Names b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return Default;
        }
    }
}
