/*
 * Gives dialogs shared show and close behavior. A dimming Image on the dialog's own object fades
 * in while the content object, which needs a CanvasGroup and a RectTransform, fades and slides up
 * from below. On close both go back out and the whole object is destroyed. Subclasses override
 * ShowDialog, CloseDialog or IsCancelable and call the base versions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class BaseDialogController : MonoBehaviour
    {
        public GameObject _content;

        private Image _backgroundImage;
        private CanvasGroup _contentCanvasGroup;
        private RectTransform _contentRectTransform;

        private float _hideYOffset;

        void Awake()
        {
            _backgroundImage = GetComponent<Image>();
            _contentCanvasGroup = _content.GetComponent<CanvasGroup>();
            _contentRectTransform = _content.GetComponent<RectTransform>();

            // This is the start position below the screen: content 800 high gives -1200 - 400 =
            // -1600.
            _hideYOffset = -1200 - _contentRectTransform.sizeDelta.y/2f;
        }

        public virtual void ShowDialog()
        {
            _backgroundImage.color = new Color(_backgroundImage.color.r, _backgroundImage.color.g, _backgroundImage.color.b, 0);
            _contentCanvasGroup.alpha = 0;

            _backgroundImage.DOFade(0.5f, 0.5f);
            _contentCanvasGroup.DOFade(1f, 0.5f).SetEase(Ease.OutQuint);

            _contentRectTransform.anchoredPosition = new Vector2(0, _hideYOffset);
            _contentRectTransform.DOAnchorPosY(0f, 0.5f).SetEase(Ease.OutCubic);
        }

        public virtual void CloseDialog()
        {
            Fillwords.Utils.Singleton<SoundController>.Instance.PlayClickSound();

            // The dialog is unregistered before the close animation starts, so DialogsManager no
            // longer counts it as active while it fades out.
            Fillwords.Utils.Singleton<DialogsManager>.Instance.OnDialogClose(this);

            _contentRectTransform.DOAnchorPosY(_hideYOffset, 0.3f);
            _contentCanvasGroup.DOFade(0f, 0.3f);
            _backgroundImage.DOFade(0f, 0.3f).OnComplete(() => {
                Destroy(this.gameObject);
            });
        }

        public virtual bool IsCancelable()
        {
            return true;
        }
    }
}
