/*
 * Shows the stored hint count on the hint button, reading it once on Awake; other code must call
 * UpdateState after the count changes for the text and badge to follow.
 */
using UnityEngine;



using UnityEngine.UI;
using DG.Tweening;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using Fillwords.Controllers;
using Fillwords.Models;

namespace Fillwords.Models
{
    public class HintButtonView : MonoBehaviour
    {
        public Text titleText;
        public RectTransform hintsCountBadgeView;
        public Text hintsCountText;

        void Awake()
        {
            UpdateState();
        }

        public void UpdateState()
        {
            int hintsAmount = Models.PlayerSettings.Instance.HintsAmount;
            hintsCountText.text = string.Format("{0}", hintsAmount);
            // The badge is hidden when no hints remain.
            hintsCountBadgeView.gameObject.SetActive(hintsAmount > 0);
        }
    }
}
