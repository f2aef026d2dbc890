/*
 * Shows and hides a full-screen overlay by fading its canvas group with DOTween, either over
 * fadeDuration seconds or at once. Both public calls first kill any fade still running on the
 * group, so a hide started during a show replaces it instead of racing it, and the killed fade's
 * callback does not run. The object is activated before fading in and deactivated only after the
 * fade out ends, and then the caller's callback runs.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Fillwords.Controllers
{
    /// <summary>
    /// A screen over everything while the game starts; its canvas group fades in and out.
    /// </summary>
    public class LoadingScreenController : MonoBehaviour
    {
        // Public
        public CanvasGroup canvasGroup;
        public GameObject loadingView;
        public float fadeDuration = 0.3f;


        // Public
        public void ShowLoadingScreen(bool animated, bool showLoadingView, Action onComplete)
        {
            canvasGroup.DOKill();
            gameObject.SetActive(true);
            loadingView.SetActive(showLoadingView);
            Fade(1f, animated, onComplete);
        }

        public void HideLoadingScreen(bool animated, Action onComplete)
        {
            canvasGroup.DOKill();
            Fade(0f, animated, () =>
            {
                gameObject.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }


        // Private
        private void Fade(float alpha, bool animated, Action onComplete)
        {
            // Without animation the alpha is set and the callback runs inside this same call,
            // before Fade returns.
            if (!animated)
            {
                canvasGroup.alpha = alpha;
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            canvasGroup.DOFade(alpha, fadeDuration).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
}
