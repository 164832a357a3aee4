using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
    public static class CsvHelper
    {
        /// <summary>
        /// Splits a comma-separated keyword list; a null text gives no elements, and empty elements
        /// are left out.
        /// </summary>
        public static IEnumerable<string> DecodeCsvElements(this string csv)
        {
            if (csv == null)
            {
                return Enumerable.Empty<string>();
            }
            return csv.Split(',').Select(i => i.Trim()).Where(i => i.Length > 0);
        }

        /// <summary>
        /// The keyword of a gender: "male", "female", "both" or "none".
        /// </summary>
        public static string ToCsv(this Gender gender)
        {
            return gender.ToString().ToLowerInvariant();
        }
    }
}
