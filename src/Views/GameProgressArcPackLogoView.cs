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

        public void UpdateView(int packId)
        {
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
