using Fillwords.Models;
using Fillwords.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Views
{
    /// <summary>
    /// A pack's logo on the progress arc; the template logo stands for the packs still to come.
    /// </summary>
    public class GameProgressArcPackLogoView : MonoBehaviour
    {
        public Image backgroundImage;
        public Image iconImage;
        public Text titleText;

        private int _packId = -1;

        // The title is read again each time the arc shows the logo, so it follows the language.
        private void OnEnable()
        {
            if (_packId >= 0)
            {
                titleText.text = Singleton<PacksInfo>.Instance.PackTitle(_packId);
            }
        }

        public void UpdateView(int packId)
        {
            _packId = packId;
            UpdateView(Singleton<PacksInfo>.Instance.packColors[packId], Singleton<PacksInfo>.Instance.packIconSprites[packId]);
            titleText.text = Singleton<PacksInfo>.Instance.PackTitle(packId);
        }

        public void UpdateView(Color color, Sprite sprite)
        {
            backgroundImage.color = color;
            iconImage.sprite = sprite;
        }
    }
}
