/*
 * Builds a pack's progress widget from the PacksInfo singleton and animates it with DOTween.
 * SetupView fills the icon, colour, title and progress for a pack id, and the other methods fade
 * the titled full view, count the percent up, swap the icon to another pack, and throw coloured
 * sparks. _packId and _progress carry state between calls: a progress animation starts from the
 * last progress that was set, and sparks take the colour of the last pack that was set up, so
 * SetupView should run before either.
 */
using System;
using DG.Tweening;
using Fillwords.Models;
using Fillwords.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Views.Packs
{
    /// <summary>
    /// A pack's icon with its progress: the fill and a percent text; the full view adds the
    /// pack's title.
    /// </summary>
    public class PackProgressView : MonoBehaviour
    {
        // Public
        public Image packIconBackgroundImage;
        public Image packIconImage;
        public Image progressImage;
        public Text progressText;
        /// <summary>
        /// Its object is switched on before a fade-in and switched off only once a fade-out
        /// completes.
        /// </summary>
        public CanvasGroup fullViewCanvasGroup;
        public Text packTitleText;
        [Space]
        public GameObject colorSparkPrefab;
        /// <summary>
        /// Sparks are spread evenly around a full circle, so 6 sparks leave at 0, 60, 120, 180, 240
        /// and 300 degrees.
        /// </summary>
        public int sparksCount = 6;
        public int finalSparksCount = 12;
        /// <summary>
        /// World units, because it is added to the spark's world position.
        /// </summary>
        public float sparksDistance = 150f;
        public float sparksDuration = 0.5f;

        // Private
        private int _packId;
        /// <summary>
        /// The last progress shown, as a fraction from 0 to 1; PlayProgressAnimation counts up from
        /// it.
        /// </summary>
        private float _progress;


        // Public
        public void SetupView(int packId, float progress)
        {
            _packId = packId;
            packIconImage.sprite = Singleton<PacksInfo>.Instance.packIconSprites[packId];
            packIconBackgroundImage.color = Singleton<PacksInfo>.Instance.packColors[packId];
            packTitleText.text = Singleton<PacksInfo>.Instance.PackTitle(packId);
            // The progress is set at once, without animation.
            SetProgress(progress);
        }

        public void SwitchToFullView(float duration)
        {
            // The group's alpha is not reset here, so the fade starts from whatever alpha it has.
            fullViewCanvasGroup.gameObject.SetActive(true);
            fullViewCanvasGroup.DOFade(1f, duration);
        }

        public void SwitchToSimpleView(float duration)
        {
            fullViewCanvasGroup.DOFade(0f, duration).OnComplete(() => fullViewCanvasGroup.gameObject.SetActive(false));
        }

        /// <summary>
        /// The percent counts up in equal steps over the duration: 50% to 100% in 10 steps over 1 s
        /// adds 5% every 0.1 s.
        /// </summary>
        public void PlayProgressAnimation(float progress, Action onComplete, float steps, float duration)
        {
            // Read before any callback runs, so every step interpolates from the same start even
            // though each step overwrites _progress.
            var startProgress = _progress;
            var sequence = DOTween.Sequence();
            // The loop runs (int)steps times; each callback is inserted at its own time in the
            // sequence.
            for (var i = 1; i <= (int)steps; i++)
            {
                // Declared inside the loop so each callback captures its own value: going from 0.5
                // to 1 in 10 steps, i = 1 gives 0.55 at a tenth of the duration.
                var stepProgress = Mathf.Lerp(startProgress, progress, i / steps);
                sequence.InsertCallback(duration * i / steps, () => SetProgress(stepProgress));
            }
            sequence.OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// The icon shrinks away and comes back as the new pack's.
        /// </summary>
        public void PlaySwitchPackAnimation(int packId, float progress, float duration, Action onComplete)
        {
            // Each half takes half the duration; the pack is swapped at the midpoint, while the
            // icon is at scale 0, so the change is not seen.
            packIconImage.transform.DOScale(0f, duration / 2f).OnComplete(() =>
            {
                SetupView(packId, progress);
                packIconImage.transform.DOScale(1f, duration / 2f).OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            });
        }

        /// <summary>
        /// Sparks in the pack's colour fly out around the icon and fade; the final ones are more.
        /// </summary>
        public void SpawnColorSparks(bool final)
        {
            var count = final ? finalSparksCount : sparksCount;
            for (var i = 0; i < count; i++)
            {
                // Sparks are children of this view and each one destroys itself when its fade
                // ends.
                var spark = Instantiate(colorSparkPrefab, transform).GetComponent<Image>();
                // The colour is that of the pack last passed to SetupView.
                spark.color = Singleton<PacksInfo>.Instance.packColors[_packId];
                // Rotates a vector along x about the z axis by this spark's share of the circle.
                var direction = Quaternion.Euler(0f, 0f, 360f * i / count) * new Vector3(sparksDistance, 0f, 0f);
                spark.transform.DOMove(spark.transform.position + direction, sparksDuration);
                spark.DOFade(0f, sparksDuration).OnComplete(() => Destroy(spark.gameObject));
            }
        }


        // Private
        private void SetProgress(float progress)
        {
            _progress = progress;
            progressImage.fillAmount = progress;
            // Mathf.RoundToInt rounds to the nearest integer, so 0.257 shows as 26%.
            progressText.text = string.Format("{0}%", Mathf.RoundToInt(progress * 100f));
        }
    }
}
