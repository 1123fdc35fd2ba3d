using System.Collections;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Looks up texts of the current language.
    /// </summary>
    public static class UpdateLanguageInfo
    {
        /// <summary>
        /// The text stored under key in table, or defaultText when the table or the key is missing.
        /// </summary>
        public static string GetLangControlText(Hashtable table, string key, string defaultText)
        {
            if (table == null || key == null || table[key] == null)
            {
                return defaultText;
            }
            return table[key].ToString();
        }
    }
}
