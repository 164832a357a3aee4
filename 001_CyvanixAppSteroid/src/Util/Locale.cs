using System.Globalization;
using UnityEngine;

namespace Cyvanix.AppSteroid.Util
{
    public class Locale
    {
        public static readonly string DefaultLocale = "en";

        /// <summary>
        /// The device language as a BCP 47 tag ("ja", "fr"...), DefaultLocale when it has none.
        /// </summary>
        public static string GetBCP47()
        {
            string language = Application.systemLanguage.ToString();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (culture.EnglishName == language && culture.Name.Length > 0)
                {
                    return culture.Name;
                }
            }
            return DefaultLocale;
        }
    }
}
