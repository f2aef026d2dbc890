/*
 * Shows bonus-hint progress on a button: a localized line filled with the words still needed and a
 * "+N" reward label. Text is refreshed on Awake and OnEnable, and UpdateView can pop the button
 * while the text changes.
 */
using Fillwords.Models;
using Fillwords.Utils.Localization;
using Fillword.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Fillwords.Views.Hints
{
    public class BonusHintsButtonView : MonoBehaviour
    {
        public Text bonusInfoText;

        public Text bonusHintsAmountText;

        void Awake()
        {
            UpdateView(false);
        }

        void OnEnable()
        {
            UpdateBonusAmountTexts();
        }

        public void UpdateView(bool animated = true)
        {
            if (!animated)
            {
                UpdateBonusAmountTexts();
                return;
            }

            // Scales up over 0.15 s, changes the text at full size, then scales back, so the new
            // values appear mid-pop.
            transform.DOScale(1.3f, 0.15f).OnComplete(() =>
            {
                UpdateBonusAmountTexts();
                transform.DOScale(1, 0.15f);
            });
        }

        private void UpdateBonusAmountTexts()
        {
            bonusInfoText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("BonusHints.Button.Info"), PlayerSettings.Instance.BonusHintsRemainWordsAmount);
            bonusHintsAmountText.text = "+" + PlayerSettings.Instance.BonusHintsAimWordsAmount / Consts.BonusWordsForHintRate;
        }
    }
}
