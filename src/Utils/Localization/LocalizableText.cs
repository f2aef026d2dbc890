/*
 * Fills the sibling Text component with the localized string for resourceKey. It refreshes on
 * Awake and again each time the object is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Utils.Localization
{
    [RequireComponent(typeof(Text))]
    public class LocalizableText : MonoBehaviour
    {

        public String resourceKey;
        public String parameter = String.Empty;


        private void Awake()
        {
            UpdateText();
        }

        private void OnEnable()
        {
            UpdateText();
        }

        public void UpdateText()
        {
            string localized = LocalizedStringHelper.Instance.LocalizedString(resourceKey, resourceKey);
            // Formatting is skipped when no parameter is set, so strings containing braces are
            // shown as they are.
            if (parameter.Length > 0)
                localized = String.Format(localized, parameter);

            GetComponent<Text>().text = localized;
        }
    }
}
