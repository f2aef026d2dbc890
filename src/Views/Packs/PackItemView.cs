/*
 * Draws one entry in a pack list: background tint, progress fill, icon, localized title and a
 * levels counter, plus a fade-and-shrink effect driven by how much of the item is visible. Setup
 * fills it from PacksInfo and must follow Awake, which caches the components it uses. Tapping an
 * unlocked pack stores it as the last active pack, opens the game view and starts a game in the
 * callback passed to ShowGameView.
 */
using UnityEngine;
using Fillwords.Utils;
using DG.Tweening;
using UnityEngine.UI;
using Fillwords.Utils.Localization;
using Fillwords.Models;
using Fillwords.Controllers;

namespace Fillwords.Views.Packs
{
    public class PackItemView : MonoBehaviour
    {
        public RectTransform contentView;

        public Image progressImage;
        public Image progressImageMask;
        public Image packIconImage;

        public Text packTitleText;
        public Text levelsProgressText;

        public Color lockPackColor;

        public RectTransform RectTransform
        {
            get { return _rectTransform; }
        }

        private RectTransform _rectTransform;
        private CanvasGroup _contentCanvasGroup;
        private Image _contentBackgroundImage;

        private int _packId;
        private bool _isLocked;

        private PacksInfo _packsInfo;

        void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _contentCanvasGroup = contentView.GetComponent<CanvasGroup>();
            _contentBackgroundImage = contentView.GetComponent<Image>();

            _packsInfo = Singleton<PacksInfo>.Instance;
        }

        public void Setup(int packId, bool isLocked, int progressLevels)
        {
            _packId = packId;
            _isLocked = isLocked;
            // Unlocked packs use the pack color at 0.8 alpha.
            _contentBackgroundImage.color = _isLocked ? lockPackColor : new Color(_packsInfo.packColors[packId].r, _packsInfo.packColors[packId].g, _packsInfo.packColors[packId].b, 0.8f);

            if (isLocked)
            {
                progressImageMask.gameObject.SetActive(false);
            }
            else
            {
                progressImageMask.gameObject.SetActive(true);
                progressImage.color = _packsInfo.packColors[packId];
                // Fraction of levels done; e.g. 3 of 12 fills a quarter.
                progressImageMask.fillAmount = 1f * progressLevels / _packsInfo.packLevelsCount[packId];
            }

            packIconImage.sprite = _packsInfo.packIconSprites[packId];
            packTitleText.text = LocalizedStringHelper.Instance.LocalizedString(string.Format("Pack{0}.Title", packId));
            levelsProgressText.text = string.Format("{0}/{1}", progressLevels, _packsInfo.packLevelsCount[packId]);
        }

        public void UpdateVisiblePercentage(float visiblePercentage)
        {
            _contentCanvasGroup.alpha = visiblePercentage;
            // Scale falls from 1 at full visibility to 0.9 at none; e.g. 0.5 gives 0.95, and alpha
            // follows the same value.
            float scale = 1f - 0.1f * (1f - visiblePercentage);
            contentView.localScale = new Vector3(scale, scale, 1f);
        }

        public void OnSelectPack()
        {
            // The click sound plays even when the tap is then ignored.
            Singleton<SoundController>.Instance.PlayClickSound();

            // Ignores locked packs and taps made while the game view is already open.
            if (_isLocked || Singleton<RouterController>.Instance.gameView.gameObject.activeSelf)
            {
                return;
            }

            PlayerSettings.Instance.LastActivePackId = _packId;

            Singleton<RouterController>.Instance.ShowGameView(null, () =>
            {
                Singleton<GameController>.Instance.StartGame(false, false);
            });
        }
    }
}
