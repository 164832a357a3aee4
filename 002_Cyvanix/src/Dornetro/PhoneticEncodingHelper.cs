/*
 * Converts between X-SAMPA and IPA notation through one fixed table of symbol pairs. A string is
 * tokenized by greedy longest match against one side of the table, and each token is then read out
 * on the other side. Tokenize is generic over any map and key selector. It ranks candidate matches
 * with OrderByDescendingAotSafe, which sorts through a private wrapper and comparer. The
 * conversions are lazy: nothing is scanned until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro {
  /// <summary>
  /// One symbol pair; both fields are public and mutable.
  /// </summary>
  public sealed class PhoneticEncoding {
    public string XSampa;
    public string Ipa;

    public PhoneticEncoding(string xsampa, string ipa) {
      this.XSampa = xsampa;
      this.Ipa = ipa;
    }
  }

  public static class PhoneticEncodingHelper {
    /// <summary>
    /// Shared by XSampaTokens and IpaTokens. Several X-SAMPA keys are prefixes of longer ones, such
    /// as r, r\ and r\`, so the tokenizer must prefer the longest match.
    /// </summary>
    private static readonly PhoneticEncoding[] map = {
      new PhoneticEncoding("a", "a"),
      new PhoneticEncoding("b", "b"),
      new PhoneticEncoding("b_<", "ɓ"),
      new PhoneticEncoding("c", "c"),
      new PhoneticEncoding("d", "d"),
      new PhoneticEncoding("d`", "ɖ"),
      new PhoneticEncoding("d_<", "ɗ"),
      new PhoneticEncoding("e", "e"),
      new PhoneticEncoding("f", "f"),
      new PhoneticEncoding("g", "ɡ"),
      new PhoneticEncoding("g_<", "ɠ"),
      new PhoneticEncoding("h", "h"),
      new PhoneticEncoding("h\\", "ɦ"),
      new PhoneticEncoding("i", "i"),
      new PhoneticEncoding("j", "j"),
      new PhoneticEncoding("j\\", "ʝ"),
      new PhoneticEncoding("k", "k"),
      new PhoneticEncoding("l", "l"),
      new PhoneticEncoding("l`", "ɭ"),
      new PhoneticEncoding("l\\", "ɺ"),
      new PhoneticEncoding("m", "m"),
      new PhoneticEncoding("n", "n"),
      new PhoneticEncoding("n`", "ɳ"),
      new PhoneticEncoding("o", "o"),
      new PhoneticEncoding("p", "p"),
      new PhoneticEncoding("p\\", "ɸ"),
      new PhoneticEncoding("q", "q"),
      new PhoneticEncoding("r", "r"),
      new PhoneticEncoding("r`", "ɽ"),
      new PhoneticEncoding("r\\", "ɹ"),
      new PhoneticEncoding("r\\`", "ɻ"),
      new PhoneticEncoding("s", "s"),
      new PhoneticEncoding("s`", "ʂ"),
      new PhoneticEncoding("s\\", "ɕ"),
      new PhoneticEncoding("t", "t"),
      new PhoneticEncoding("t`", "ʈ"),
      new PhoneticEncoding("u", "u"),
      new PhoneticEncoding("v", "v"),
      new PhoneticEncoding("v\\", "ʋ"),
      new PhoneticEncoding("w", "w"),
      new PhoneticEncoding("x", "x"),
      new PhoneticEncoding("x\\", "ɧ"),
      new PhoneticEncoding("y", "y"),
      new PhoneticEncoding("z", "z"),
      new PhoneticEncoding("z`", "ʐ"),
      new PhoneticEncoding("z\\", "ʑ"),
      new PhoneticEncoding("A", "ɑ"),
      new PhoneticEncoding("B", "β"),
      new PhoneticEncoding("B\\", "ʙ"),
      new PhoneticEncoding("C", "ç"),
      new PhoneticEncoding("D", "ð"),
      new PhoneticEncoding("E", "ɛ"),
      new PhoneticEncoding("F", "ɱ"),
      new PhoneticEncoding("G", "ɣ"),
      new PhoneticEncoding("G\\", "ɢ"),
      new PhoneticEncoding("G\\_<", "ʛ"),
      new PhoneticEncoding("H", "ɥ"),
      new PhoneticEncoding("H\\", "ʜ"),
      new PhoneticEncoding("I", "ɪ"),
      new PhoneticEncoding("I\\", "ᵻ"),
      new PhoneticEncoding("J", "ɲ"),
      new PhoneticEncoding("J\\", "ɟ"),
      new PhoneticEncoding("J\\_<", "ʄ"),
      new PhoneticEncoding("K", "ɬ"),
      new PhoneticEncoding("K\\", "ɮ"),
      new PhoneticEncoding("L", "ʎ"),
      new PhoneticEncoding("L\\", "ʟ"),
      new PhoneticEncoding("M", "ɯ"),
      new PhoneticEncoding("M\\", "ɰ"),
      new PhoneticEncoding("N", "ŋ"),
      new PhoneticEncoding("N\\", "ɴ"),
      new PhoneticEncoding("O", "ɔ"),
      new PhoneticEncoding("O\\", "ʘ"),
      new PhoneticEncoding("P", "ʋ"),
      new PhoneticEncoding("Q", "ɒ"),
      new PhoneticEncoding("R", "ʁ"),
      new PhoneticEncoding("R\\", "ʀ"),
      new PhoneticEncoding("S", "ʃ"),
      new PhoneticEncoding("T", "θ"),
      new PhoneticEncoding("U", "ʊ"),
      new PhoneticEncoding("U\\", "ᵿ"),
      new PhoneticEncoding("V", "ʌ"),
      new PhoneticEncoding("W", "ʍ"),
      new PhoneticEncoding("X", "χ"),
      new PhoneticEncoding("X\\", "ħ"),
      new PhoneticEncoding("Y", "ʏ"),
      new PhoneticEncoding("Z", "ʒ"),
      new PhoneticEncoding(".", "."),
      new PhoneticEncoding("\"", "ˈ"),
      new PhoneticEncoding("%", "ˌ"),
      new PhoneticEncoding("'", "ʲ"),
      new PhoneticEncoding(":", "ː"),
      new PhoneticEncoding(":\\", "ˑ"),
      new PhoneticEncoding("@", "ə"),
      new PhoneticEncoding("@\\", "ɘ"),
      new PhoneticEncoding("{", "æ"),
      new PhoneticEncoding("}", "ʉ"),
      new PhoneticEncoding("1", "ɨ"),
      new PhoneticEncoding("2", "ø"),
      new PhoneticEncoding("3", "ɜ"),
      new PhoneticEncoding("3\\", "ɞ"),
      new PhoneticEncoding("4", "ɾ"),
      new PhoneticEncoding("5", "ɫ"),
      new PhoneticEncoding("6", "ɐ"),
      new PhoneticEncoding("7", "ɤ"),
      new PhoneticEncoding("8", "ɵ"),
      new PhoneticEncoding("9", "œ"),
      new PhoneticEncoding("&", "ɶ"),
      new PhoneticEncoding("&", "ɶ"),
      new PhoneticEncoding("?", "ʔ"),
      new PhoneticEncoding("?\\", "ʕ"),
      new PhoneticEncoding("<\\", "ʢ"),
      new PhoneticEncoding(">\\", "ʡ"),
      new PhoneticEncoding("^", "ꜛ"),
      new PhoneticEncoding("!", "ꜜ"),
      new PhoneticEncoding("!\\", "ǃ"),
      new PhoneticEncoding("|", "|"),
      new PhoneticEncoding("|\\", "ǀ"),
      new PhoneticEncoding("||", "‖"),
      new PhoneticEncoding("|\\|\\", "ǁ"),
      new PhoneticEncoding("=\\", "ǂ"),
      new PhoneticEncoding("-\\", "‿"),
      new PhoneticEncoding(" ", " "),
      new PhoneticEncoding("_\"", "̈"),
      new PhoneticEncoding("_+", "̟"),
      new PhoneticEncoding("_-", "̠"),
      new PhoneticEncoding("_r", "˔"),
      new PhoneticEncoding("_o", "˕"),
      new PhoneticEncoding("_x", "̽"),
    };

    /// <summary>
    /// Overload without a fallback: characters that match no key are skipped and produce no token.
    /// </summary>
    public static IEnumerable<TResult> Tokenize<TResult>(this string source, IEnumerable<TResult> map, Func<TResult, string> selector) {
      return Tokenize(source, map, selector, null);
    }

    /// <summary>
    /// An iterator, so it does no work, and raises no exception for a null source, until
    /// enumeration. At each position it tests every map entry, which costs map size times source
    /// length.
    /// </summary>
    public static IEnumerable<TResult> Tokenize<TResult>(this string source, IEnumerable<TResult> map, Func<TResult, string> selector, Func<char?, TResult> defaultSelector) {
      for (var i = 0; i < source.Length;) {
        var result = map.Where(item => {
          var key = selector(item);
          // Compares at most key.Length characters from position i, with string.Compare's default
          // culture rules. Near the end of source, a key longer than the remaining text does not
          // match.
          return string.Compare(source, i, key, 0, key.Length) == 0;
        })
        .OrderByDescendingAotSafe(item => selector(item).Length)
        .FirstOrDefault()
        ;
        // With no match, the position moves on by one character. defaultSelector, if given,
        // receives that character.
        if (result == null) {
          if (defaultSelector != null) {
            yield return defaultSelector(source[i]);
          }
          ++i;
        } else {
          yield return result;
          // Moves past the whole matched key, so its characters are never matched again.
          i += selector(result).Length;
        }
      }
    }

    /// <summary>
    /// Pairs an element with its precomputed sort value, so the selector runs once per element, not
    /// once per comparison.
    /// </summary>
    private class Item<T> {
      public T item;
      public int value;
    }

    private class ItemComparer<T> : IComparer<Item<T>> {
      public int Compare(Item<T> x, Item<T> y) {
        // Subtracting x from y puts larger values first. For values 3 and 1, the result is -2, so
        // the 3 sorts ahead.
        return y.value - x.value;
      }
    }

    /// <summary>
    /// Materializes the source, sorts it with List.Sort, which does not keep the input order of
    /// equal values, and returns a lazy projection of the sorted list.
    /// </summary>
    public static IEnumerable<T> OrderByDescendingAotSafe<T>(this IEnumerable<T> source, Func<T, int> selector) {
      var list = source.Select(i => new Item<T>() {
        item = i,
        value = selector(i),
      }).ToList();
      list.Sort(new ItemComparer<T>());
      return list.Select(i => i.item);
    }

    /// <summary>
    /// No fallback is passed, so characters outside the table drop out of the token stream.
    /// </summary>
    public static IEnumerable<PhoneticEncoding> XSampaTokens(this string xsampa) {
      return Tokenize(xsampa, map, i => i.XSampa);
    }

    public static IEnumerable<PhoneticEncoding> IpaTokens(this string ipa) {
      return Tokenize(ipa, map, i => i.Ipa);
    }

    public static IEnumerable<string> ToIpa(this IEnumerable<PhoneticEncoding> source) {
      return source.Select(i => i.Ipa);
    }

    public static IEnumerable<string> ToXSampa(this IEnumerable<PhoneticEncoding> source) {
      return source.Select(i => i.XSampa);
    }

    /// <summary>
    /// Yields one IPA string per token; the caller joins them. For "tS", the tokens are "t" then
    /// "S", giving "t" and "ʃ".
    /// </summary>
    public static IEnumerable<string> XSampaToIpa(this string xsampa) {
      return xsampa.XSampaTokens().ToIpa();
    }

    public static IEnumerable<string> IpaToXSampa(this string ipa) {
      return ipa.IpaTokens().ToXSampa();
    }
  }
}
