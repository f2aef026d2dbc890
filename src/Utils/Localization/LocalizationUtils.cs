/*
 * Works out the two-letter locale code that localized text is looked up by. A non-empty code saved
 * in PlayerSettings is used as is. Otherwise the device's system language is mapped to one of six
 * codes, and that code is saved back, so detection runs only until a code is stored. The single
 * shared instance is reached through Instance.
 */
using Fillwords.Models;

namespace Fillwords.Utils.Localization
{
    public class LocalizationUtils
    {
        /// <summary>
        /// Created on first read of Instance; the check-and-assign is not guarded by a lock.
        /// </summary>
        private static LocalizationUtils _instance;

        public LocalizationUtils()
        {
        }

        public static LocalizationUtils Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocalizationUtils();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Holds the same six codes that IdentifyLocale can return.
        /// </summary>
        public readonly System.Collections.Generic.List<string> LocaleNames = new System.Collections.Generic.List<string>
        {
            "en",
            "ru",
            "de",
            "fr",
            "es",
            "pt"
        };

        /// <summary>
        /// For example, a German device with no saved code gets "de" here, which is then written to
        /// PlayerSettings.Instance.LocaleName, so later calls return it directly.
        /// </summary>
        public string GetLocaleName()
        {
            string locale = PlayerSettings.Instance.LocaleName;

            if (string.IsNullOrEmpty(locale))
            {
                locale = IdentifyLocale();
                PlayerSettings.Instance.LocaleName = locale;
            }

            return locale;
        }

        /// <summary>
        /// Reads the device language itself, ignoring any locale code saved in settings.
        /// </summary>
        public bool IsRussianDeviceLocale()
        {
            return UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Russian;
        }

        /// <summary>
        /// Any language not checked below, such as Italian, falls through to "en".
        /// </summary>
        private string IdentifyLocale()
        {
            if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Russian)
            {
                return "ru";
            }
            if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.German)
            {
                return "de";
            }
            if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.French)
            {
                return "fr";
            }
            if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Spanish)
            {
                return "es";
            }
            if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Portuguese)
            {
                return "pt";
            }

            return "en";
        }
    }
}
