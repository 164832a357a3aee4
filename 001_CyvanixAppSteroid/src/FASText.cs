/*
 * Loads a tab-separated text table from Resources once and serves localized strings by key. The
 * first row names the languages; SetUp picks the column for the given system language and maps
 * each later row's first cell to that column. Get builds the table on first use and returns the
 * key itself when it is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// 多言語テキスト取得用のクラス
    /// </summary>
    public class FASText
    {
        /// <summary>
        /// フォントスタイルのEnum型
        /// </summary>
        public enum FontStyle
        {
            Light,
            Regular,
            Semibold,
            Bold,
            Extrabold
        }

        static Dictionary<string, string> dictionary;

        public static void SetUp(SystemLanguage systemLanguage)
        {
            // Loads only once: later calls, even with another language, keep the first table.
            if (dictionary != null) return;

            var textAssets = Resources.Load("AppSteroidLanguages") as TextAsset;
            dictionary = new Dictionary<string, string>();
            
            // 改行で分割してlistに格納
            string[] nl = { "\r\n" };
            // Lines are split only on CRLF, so a file with bare LF line endings yields a single
            // line.
            var list = textAssets.text.Split(nl, StringSplitOptions.None);

            // Column 1 is the fallback when no header cell starts with the language name. For
            // example, with headers key, English and Japanese and the language Japanese, the loop
            // picks column 2.
            var systemLanguageColumn = 1;
            string[] languages = list[0].Split('\t');   // 言語コードは同一行目に記載されている形式

            for (int i = 1; i < languages.Length; i++)
            {
                // 言語コードが取得できる場合はその段を変数として保持
                if (languages[i].IndexOf(systemLanguage.ToString()) == 0)
                {
                    systemLanguageColumn = i;
                    break;
                }
            }

            // [1:]から順に辞書へ格納
            for (int i = 1; i < list.Length; ++i)
            {
                var word = list[i].Split('\t');
                try
                {
                    dictionary.Add(word[0], word[systemLanguageColumn]);
                }
                catch
                {
                    // A duplicate key, or a row too short for the chosen column, is logged and
                    // skipped, and setup continues with the next row.
                    Debug.LogError("FASText Dictionary Error : " + word[0] + " " + (word.Length > systemLanguageColumn ? word[systemLanguageColumn] : ""));
                }
            }
        }

        public static string Get(string key)
        {
            if (dictionary == null)
            {
                SetUp(Application.systemLanguage);
            }
            string word;
            try
            {
                word = dictionary[key];
            }
            catch
            {
                Debug.LogError("FASText Error : " + key);
                word = key;
            }
            return word;
        }
    }
}
