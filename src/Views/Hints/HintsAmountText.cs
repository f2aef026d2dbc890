/*
 * Shows the player's hint count in the attached Text, refreshing each time the object is enabled,
 * either as a bare number or inserted into a localized template.
 */
using Fillwords.Models;
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Views.Hints
{
    [RequireComponent(typeof(Text))]
    public class HintsAmountText : MonoBehaviour
    {
        public string localizedStringKey;
        private Text _text;

        private void Awake() {
            // Awake runs before OnEnable, so the cached Text is ready for the first update.
            _text = GetComponent<Text>();
        }

        private void OnEnable() {
            UpdateHintsAmount();
        }

        public void UpdateHintsAmount() {
            if (string.IsNullOrEmpty(localizedStringKey)) {
                _text.text = PlayerSettings.Instance.HintsAmount.ToString();
            }
            else {
                // The localized string acts as the format template, so "Hints: {0}" with 3 hints
                // shows "Hints: 3".
                _text.text = string.Format(LocalizedStringHelper.Instance.LocalizedString(localizedStringKey, string.Empty), PlayerSettings.Instance.HintsAmount);
            }
        }
    }
}
