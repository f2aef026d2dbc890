using System.Collections.Generic;
using Fillwords.Models;
using Fillwords.Utils;
using Fillwords.Views.Packs;
using UnityEngine;

namespace Fillwords.Controllers
{
    /// <summary>
    /// The pack list: one item per pack, locked past the unlocked pack, scrolled to the last
    /// active one.
    /// </summary>
    public class SelectPackController : Singleton<SelectPackController>
    {
        // Public
        public GameObject packItemViewPrefab;
        public RectTransform contentView;
        public float packItemHeight = 300f;

        // Private
        private List<PackItemView> _packItemViews = new List<PackItemView>();


        // Messages
        private void Awake()
        {
            for (var i = 0; i < Singleton<PacksInfo>.Instance.PacksCount; i++)
            {
                var packItemView = Instantiate(packItemViewPrefab, contentView).GetComponent<PackItemView>();
                packItemView.RectTransform.anchoredPosition = new Vector2(0f, -i * packItemHeight);
                _packItemViews.Add(packItemView);
            }
        }

        private void OnEnable()
        {
            ScrollToLastActivePack();
        }


        // Public
        /// <summary>
        /// The last active pack comes to the middle; the others fade and shrink with their distance
        /// from it, a quarter for each pack between.
        /// </summary>
        public void ScrollToLastActivePack()
        {
            var lastActivePackId = PlayerSettings.Instance.LastActivePackId;
            contentView.anchoredPosition = new Vector2(0f, lastActivePackId * packItemHeight);
            for (var i = 0; i < _packItemViews.Count; i++)
            {
                _packItemViews[i].Setup(i, i > PlayerSettings.Instance.UnlockedPackId, PlayerSettings.Instance.UnlockedLevelId(i));
                _packItemViews[i].UpdateVisiblePercentage(Mathf.Max(0f, 1f - 0.25f * Mathf.Abs(i - lastActivePackId)));
            }
        }

        public void OnBackClick()
        {
            Singleton<SoundController>.Instance.PlayClickSound();
            Singleton<RouterController>.Instance.ShowMainMenuView();
        }
    }
}
