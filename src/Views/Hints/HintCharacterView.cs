/*
 * Shows one letter cell of a hint word, upper-casing the text and optionally popping the cell to
 * 1.3 scale and back over 0.6 s in all.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace Fillwords.Views.Hints
{
    public class HintCharacterView : MonoBehaviour
    {
        public Text characterText;
        public RectTransform contentView;

        public void SetCharacter(string character, bool animated = true)
        {
            characterText.text = character.ToUpper();

            if (animated)
            {
                contentView.DOScale(1.3f, 0.3f).OnComplete(() =>
                {
                    contentView.DOScale(1f, 0.3f);
                });
            }
        }

        public void Reset()
        {
            // Clears only the text; scale is left as it is.
            characterText.text = string.Empty;
        }
    }
}
