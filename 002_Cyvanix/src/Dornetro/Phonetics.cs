/*
 * Defines a table that maps IPA phonetic symbols to a duration and a set of weighted morph names
 * such as Mouth_A or Mouth_I. Phonetics owns one list of Articulation rows, built by a field
 * initializer, and its static helper W builds every morph/weight pair that the rows pass in. Each
 * Articulation holds a category, a display name, the phone strings it covers, a duration and its
 * morph weights. Nothing here looks rows up or applies them. Both classes are marked Serializable,
 * so their public fields can be stored as data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Cyvanix.Dornetro
{
    /// <summary>
    /// The only state is the Articulations list, so a new instance starts with the full default
    /// table. The rows for the uvular, pharyngeal and glottal fricatives, the rest entry " " and
    /// the two length marks pass no morph weights. Through the params constructor their
    /// MorphWeights is therefore an empty array, not null. The [ɡ] row is the only one whose Phones
    /// holds two strings: the IPA script g and the plain Latin g.
    /// </summary>
    [Serializable]
    public class Phonetics
    {
        /// <summary>
        /// Every Phonetics instance runs this initializer and gets its own new list, with new
        /// Articulation and MorphWeight objects, so editing one instance's table does not reach
        /// another's. In every vowel row the weights add up to 1. For example, [ɪ] blends 0.4
        /// Mouth_I, 0.4 Mouth_E and 0.2 Mouth_U, and every rounded vowel row carries some Mouth_U.
        /// Some rows repeat another row's blend exactly: [e̞] matches [e], and [ä], [ɐ] and [ɑ]
        /// match [a]. Most consonants reuse a few fixed blends, such as Mouth_A at 0.2 or Mouth_I
        /// at 1.
        /// </summary>
        public List<Articulation> Articulations = new List<Articulation>()
        {
            // 母音

            // IA
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[i] close front unrounded vowel", new[]{"i"}, 0.1f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɨ] close central unrounded vowel", new[]{"ɨ"}, 0.1f, W("Mouth_I", 0.5f), W("Mouth_U", 0.5f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɯ] close back unrounded vowel", new[]{"ɯ"}, 0.1f, W("Mouth_I", 0.2f), W("Mouth_U", 0.8f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɪ] near-close front unrounded vowel", new[]{"ɪ"}, 0.1f, W("Mouth_I", 0.4f), W("Mouth_E", 0.4f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɪ̈] near-close central unrounded vowel", new[]{"ɪ̈"}, 0.1f, W("Mouth_I", 0.3f), W("Mouth_E", 0.3f), W("Mouth_U", 0.4f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɯ̽] near-close near-back unrounded vowel", new[]{"ɯ̽"}, 0.1f, W("Mouth_I", 0.2f), W("Mouth_E", 0.2f), W("Mouth_U", 0.6f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[e] close-mid front unrounded vowel", new[]{"e"}, 0.1f, W("Mouth_E", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɘ] close-mid central unrounded vowel", new[]{"ɘ"}, 0.1f, W("Mouth_E", 0.5f), W("Mouth_O", 0.5f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɤ] closed-mid back unrounded vowel", new[]{"ɤ"}, 0.1f, W("Mouth_O", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[e̞] mid front unrounded vowel", new[]{"e̞"}, 0.1f, W("Mouth_E", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ə] mid central unrounded vowel", new[]{"ə"}, 0.1f, W("Mouth_E", 0.5f), W("Mouth_O", 0.5f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɤ̞] mid back unrounded vowel", new[]{"ɤ̞"}, 0.1f, W("Mouth_O", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɛ] open-mid front unrounded vowel", new[]{"ɛ"}, 0.1f, W("Mouth_E", 0.5f), W("Mouth_A", 0.5f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɜ] open-mid central unrounded vowel", new[]{"ɜ"}, 0.1f, W("Mouth_O", 0.5f), W("Mouth_A", 0.5f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ʌ] open-mid back unrounded vowel", new[]{"ʌ"}, 0.1f, W("Mouth_O", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[a] open front unrounded vowel", new[]{"a"}, 0.1f, W("Mouth_A", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ä] open central unrounded vowel", new[]{"ä"}, 0.1f, W("Mouth_A", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɐ] near-open central unrounded vowel", new[]{"ɐ"}, 0.1f, W("Mouth_A", 1f)),
            new Articulation(PhoneticSymbolCategory.UnroundedVowel, "[ɑ] open back unrounded vowel", new[]{"ɑ"}, 0.1f, W("Mouth_A", 1f)),

            // UA
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[y] close front rounded vowel", new[]{"y"}, 0.1f, W("Mouth_I", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ʉ] close central rounded vowel", new[]{"ʉ"}, 0.1f, W("Mouth_I", 0.3f), W("Mouth_U", 0.7f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[u] close back rounded vowel", new[]{"u"}, 0.1f, W("Mouth_U", 1f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ʏ] near-close front rounded vowel", new[]{"ʏ"}, 0.1f, W("Mouth_I", 0.3f), W("Mouth_E", 0.3f), W("Mouth_U", 0.4f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ʊ̈] near-close central rounded vowell", new[]{"ʊ̈"}, 0.1f, W("Mouth_I", 0.2f), W("Mouth_E", 0.2f), W("Mouth_U", 0.6f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ʊ] near-close near-back rounded vowel", new[]{"ʊ"}, 0.1f, W("Mouth_I", 0.1f), W("Mouth_E", 0.1f), W("Mouth_U", 0.8f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ø] close-mid front rounded vowel", new[]{"ø"}, 0.1f, W("Mouth_E", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ɵ] close-mid central rounded vowel", new[]{"ɵ"}, 0.1f, W("Mouth_E", 0.4f), W("Mouth_O", 0.4f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[o] close-mid back rounded vowel", new[]{"o"}, 0.1f, W("Mouth_O", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ø̞] mid front rounded vowel", new[]{"ø̞"}, 0.1f, W("Mouth_E", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[o̞] mid back rounded vowel", new[]{"o̞"}, 0.1f, W("Mouth_O", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[œ] open-mid front rounded vowel", new[]{"œ"}, 0.1f, W("Mouth_E", 0.4f), W("Mouth_A", 0.4f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ɞ] open-mid central rounded vowel", new[]{"ɞ"}, 0.1f, W("Mouth_O", 0.4f), W("Mouth_A", 0.4f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ɔ] open-mid back rounded vowel", new[]{"ɔ"}, 0.1f, W("Mouth_O", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ɶ] open front rounded vowel", new[]{"ɶ"}, 0.1f, W("Mouth_A", 0.8f), W("Mouth_U", 0.2f)),
            new Articulation(PhoneticSymbolCategory.RoundedVowel, "[ɒ] open back rounded vowel", new[]{"ɒ"}, 0.1f, W("Mouth_A", 0.8f), W("Mouth_U", 0.2f)),


            // 子音

            // 肺臓的子音 - 閉鎖音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[p] vl bilabial plosive", new[]{"p"}, 0.05f, W("Mouth_Flat", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[b] vd bilabial plosive", new[]{"b"}, 0.05f, W("Mouth_Flat", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[m] vd bilabial nasal", new[]{"m"}, 0.05f, W("Mouth_Flat", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʙ] vd bilabial trill", new[]{"ʙ"}, 0.05f, W("Mouth_Flat", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɸ] vl bilabial fricative", new[]{"ɸ"}, 0.05f, W("Mouth_Flat", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[β] vd bilabial fricative", new[]{"β"}, 0.05f, W("Mouth_Flat", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɱ] vd labiodental nasal", new[]{"ɱ"}, 0.05f, W("Mouth_Embarrassed", 0.5f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ⱱ] vd labiodental flap", new[]{"ⱱ"}, 0.05f, W("Mouth_Embarrassed", 0.5f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[f] vl labiodental fricative", new[]{"f"}, 0.05f, W("Mouth_Embarrassed", 0.5f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[v] vd labiodental fricative", new[]{"v"}, 0.05f, W("Mouth_Embarrassed", 0.5f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʋ] vd labiodental approximant", new[]{"ʋ"}, 0.05f, W("Mouth_Embarrassed", 0.5f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[t] vl alveolar plosive", new[]{"t"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[d] vd alveolar plosive", new[]{"d"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[n] vd alveolar nasal", new[]{"n"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[r] vd alveolar trill", new[]{"r"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɾ] vd alveolar tap", new[]{"ɾ"}, 0.05f, W("Mouth_A", 0.2f)),

            // 肺臓的子音 - 摩擦音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[θ] vl dental fricative", new[]{"θ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ð] vd dental fricative", new[]{"ð"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[s] vl alveolar fricative", new[]{"s"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[z] vd alveolar fricative", new[]{"z"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʃ] vl postalveolar fricative", new[]{"ʃ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʒ] vd postalveolar fricative", new[]{"ʒ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɬ] vl lateral alveolar fricative", new[]{"ɬ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɮ] vd lateral alveolar fricative", new[]{"ɮ"}, 0.05f, W("Mouth_A", 0.2f)),

            // 肺臓的子音 - 接近音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɹ] vd alveolar approximant", new[]{"ɹ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[l] vd lateral alveolar approximant", new[]{"l"}, 0.05f, W("Mouth_A", 0.2f)),

            // 肺臓的子音 - 反り舌音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʈ] vl retroflex plosive", new[]{"ʈ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɖ] vd retroflex plosive", new[]{"ɖ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɳ] vd retroflex nasal", new[]{"ɳ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɽ] vd retroflex flap", new[]{"ɽ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʂ] vl retroflex fricative", new[]{"ʂ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʐ] vd retroflex fricative", new[]{"ʐ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɻ] vd retroflex approximant", new[]{"ɻ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɭ] vd retroflex lateral approximant", new[]{"ɭ"}, 0.05f, W("Mouth_A", 0.2f)),

            // 肺臓的子音 - 前舌軟口蓋音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[c] vl palatal plosive", new[]{"c"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɟ] vd palatal plosive", new[]{"ɟ"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɲ] vd palatal nasal", new[]{"ɲ"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ç] vl palatal fricative", new[]{"ç"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʝ] vd palatal fricative", new[]{"ʝ"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[j] vd palatal approximant", new[]{"j"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʎ] vd palatal lateral approximant", new[]{"ʎ"}, 0.05f, W("Mouth_I", 1f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[k] vl velar plosive", new[]{"k"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɡ] vd velar plosive", new[]{"ɡ", "g"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ŋ] vd velar nasal", new[]{"ŋ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[x] vl velar fricative", new[]{"x"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɣ] vd velar fricative", new[]{"ɣ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɰ] vd velar approximant", new[]{"ɰ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʟ] vd velar lateral approximant", new[]{"ʟ"}, 0.05f, W("Mouth_A", 0.2f)),

            // 肺臓的子音 - 後舌音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[q] vl uvular plosive", new[]{"q"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɢ] vd uvular plosive", new[]{"ɢ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɴ] vd uvular nasal", new[]{"ɴ"}, 0.05f, W("Mouth_A", 0.2f)),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʀ] vd uvular trill", new[]{"ʀ"}, 0.05f, W("Mouth_A", 0.2f)),

            // 肺臓的子音 - 摩擦音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[χ] vl uvular fricative", new[]{"χ"}, 0.05f),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʁ] vd uvular fricative", new[]{"ʁ"}, 0.05f),

            // 肺臓的子音 - 咽頭音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ħ] vl pharyngeal fricative", new[]{"ħ"}, 0.05f),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ʕ] vd pharyngeal fricative", new[]{"ʕ"}, 0.05f),

            // 肺臓的子音 - 声門音
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[h] vl glottal fricative", new[]{"h"}, 0.05f),
            new Articulation(PhoneticSymbolCategory.PulmonicConsonant, "[ɦ] vd glottal fricative", new[]{"ɦ"}, 0.05f),

            // 同時調音
            new Articulation(PhoneticSymbolCategory.Other, "[ʍ] vl labial-velar fricative", new[]{"ʍ"}, 0.05f, W("Mouth_Narrow", 1f)),
            new Articulation(PhoneticSymbolCategory.Other, "[w] vd labial-velar approximant", new[]{"w"}, 0.05f, W("Mouth_Narrow", 1f)),

            // その他の子音
            new Articulation(PhoneticSymbolCategory.Other, "[ ] (rest)", new[]{" "}, 0.1f),

            // 補助記号
            new Articulation(PhoneticSymbolCategory.Suprasegmental, "[ː] long", new[]{"ː"}, 0.1f),
            new Articulation(PhoneticSymbolCategory.Suprasegmental, "[ˑ] half-long", new[]{"ˑ"}, 0.05f),
        };

        /// <summary>
        /// Shorthand used by the table rows. Each call returns a new MorphWeight holding the morph
        /// name and weight exactly as given. The weight is not range-checked, and the name is not
        /// checked against any existing morph. A row can pass any number of these into the params
        /// argument of the Articulation constructor.
        /// </summary>
        public static MorphWeight W(string morph, float weight)
        {
            // This object-initializer form needs MorphWeight to have an accessible parameterless
            // constructor and settable Morph and Weight members.
            return new MorphWeight()
            {
                Morph = morph,
                Weight = weight
            };
        }
    }

    /// <summary>
    /// One table row: the phone strings it covers, how long it lasts, and which named morphs it
    /// sets to which weights. The fields are public and unchecked, so other code may change any of
    /// them or leave them null.
    /// </summary>
    [Serializable]
    public class Articulation
    {
        /// <summary>
        /// Human-readable label. In the default table it is the bracketed symbol followed by an
        /// English description; nothing in this code uses it as a key.
        /// </summary>
        public string Name;
        /// <summary>
        /// Broad class of the symbol. The default table uses UnroundedVowel, RoundedVowel,
        /// PulmonicConsonant, Other and Suprasegmental.
        /// </summary>
        public PhoneticSymbolCategory Category;
        /// <summary>
        /// The strings this row stands for. One row may list several spellings, and a single string
        /// can be longer than one char. For example, [ɪ̈] and [e̞] each carry a combining mark
        /// after the base letter.
        /// </summary>
        public string[] Phones;
        /// <summary>
        /// Length given to the row. The default table uses 0.1 for the vowels, the rest entry and
        /// [ː], and 0.05 for the consonants, [ʍ], [w] and [ˑ].
        /// </summary>
        public float Duration;
        /// <summary>
        /// Morph name/weight pairs for the row. This is null after the parameterless constructor,
        /// and an empty array when the full constructor receives no weights.
        /// </summary>
        public MorphWeight[] MorphWeights;


        /// <summary>
        /// Leaves every field at its default: Name, Phones and MorphWeights are null, Duration is
        /// 0, and Category holds the enum's zero value. Clone starts from this constructor and then
        /// copies each field across.
        /// </summary>
        public Articulation()
        {
        }

        /// <summary>
        /// Stores the caller's phones and morphWeights arrays by reference, without copying or
        /// checking them, so later changes to those arrays show through this row. The argument
        /// order differs from the field order: category comes first, and duration comes before the
        /// weights so that the weights can be the params list.
        /// </summary>
        public Articulation(PhoneticSymbolCategory category, string name, string[] phones, float duration, params MorphWeight[] morphWeights)
        {
            Category = category;
            Name = name;
            Phones = phones;
            // Because the parameter is params, this is an empty array when the caller lists no
            // weights. It is null only if a caller passes null explicitly.
            MorphWeights = morphWeights;
            Duration = duration;
        }


        /// <summary>
        /// Builds a new Articulation with the same field values. Category and Duration are copied
        /// as values and Name as the same immutable string. Phones and MorphWeights are arrays, and
        /// copying their references means the clone and the original share the same arrays.
        /// </summary>
        public Articulation Clone()
        {
            // Goes through the empty constructor, so any field not set below would stay at its
            // default rather than take the source's value.
            var articulation = new Articulation();
            articulation.Category = Category;
            articulation.Name = Name;
            // This is the same array object as the source's. Replacing an element through the
            // clone also changes the original's Phones, while assigning a new array to the clone's
            // field leaves the original untouched.
            articulation.Phones = Phones;
            articulation.Duration = Duration;
            // This array is shared as well, and its MorphWeight entries are not copied. Any change
            // made through this array, to the array or to its elements, is seen by both rows.
            articulation.MorphWeights = MorphWeights;
            // The returned clone is a separate Articulation, so reassigning any of its fields does
            // not affect the source row.
            return articulation;
        }
    }
}
