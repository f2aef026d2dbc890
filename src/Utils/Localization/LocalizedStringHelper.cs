/*
 * Looks up localized text by key in one JSON resource that is parsed the first time Instance is
 * read. Each lookup tries the current locale from LocalizationUtils, then English, then the
 * caller's default.
 */
using SimpleJSON;
using UnityEngine;

namespace Fillwords.Utils.Localization
{
    public class LocalizedStringHelper
    {
        private static LocalizedStringHelper _instance;
        private JSONNode _stringsJson;

        private LocalizedStringHelper()
        {
            // The resource must load as a TextAsset for this cast; its JSON maps each key to an
            // object of per-locale strings.
            _stringsJson = JSON.Parse(((TextAsset)Resources.Load("LocalizedStrings/LocalizedStrings")).text);
        }

        public static LocalizedStringHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocalizedStringHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// A null or empty Value counts as missing at each step. For example, a key with an empty
        /// "de" entry but a filled "en" entry returns the English text when the locale is "de".
        /// </summary>
        public string LocalizedString(string key, string defaultString = "")
        {
            string localeString = LocalizationUtils.Instance.GetLocaleName();
            string toReturn = _stringsJson[key][localeString].Value;

            if (string.IsNullOrEmpty(toReturn))
            {
                toReturn = _stringsJson[key]["en"].Value;
            }

            if (string.IsNullOrEmpty(toReturn))
            {
                toReturn = defaultString;
            }
            return toReturn;
        }
    }
}
