/*
 * The store dialog lists purchasable hint packs, an optional sale offer with its countdown, and a
 * rewarded-video button that is locked for a delay after the last video. The sale and video timers
 * are read on show and counted down by Update, which switches views on and off as they pass zero.
 * Purchases and the video are handed to PurchasesController. The banner ad is hidden while the
 * store is open and shown again on close only if the game view is active.
 */
using System.Collections.Generic;
using Fillwords.Models;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using Fillwords.Views.Store;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class StoreDialogController : BaseDialogController
    {
        public Text currentHintsAmountText;
        public StoreItemView saleItemView;
        public GameObject videoItemView;
        public StoreItemView[] storeItemViews;

        public Button playRewardedVideoButton;
        public Text rewardedVideoTimer;

        /// <summary>
        /// -1 means no running timer; Update then hides the sale view and shows the video button.
        /// </summary>
        private double _saleTimer = -1;
        private double _rewardedVideoTimer = -1;

        public override void ShowDialog()
        {
            base.ShowDialog();

            SetupDialogViews();

            Singleton<AdsController>.Instance.HideBannerAd();

            Singleton<Analytics>.Instance.TrackEvent("store_open");
        }

        private void SetupDialogViews()
        {
            _saleTimer = Singleton<SaleController>.Instance.GetSaleTimeLeftSeconds();
            // The sale view is set up only while a sale runs; otherwise Update hides it.
            if (_saleTimer > 0)
            {
                saleItemView.SetupView(Singleton<PurchasesController>.Instance.saleStoreItems[Fillwords.Models.PlayerSettings.Instance.CurrentSaleItemIndex]);
            }

            currentHintsAmountText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.Store.CurrentHintsAmount"), Fillwords.Models.PlayerSettings.Instance.HintsAmount);

            List<Fillwords.Models.Store.StoreItem> storeItems = Singleton<PurchasesController>.Instance.storeItems;
            for (int i = 0; i < storeItemViews.Length; ++i)
            {
                // Views beyond the item count are hidden: 3 items and 5 views hide views 3 and 4.
                if (i >= storeItems.Count)
                {
                    storeItemViews[i].gameObject.SetActive(false);
                }
                else
                {
                    storeItemViews[i].SetupView(storeItems[i]);
                }
            }

            UpdateRewardedVideoTimer();
        }

        public void UpdateRewardedVideoTimer()
        {
            // Local time is compared with the saved last view time. With a 30-minute delay and 10
            // minutes passed, the button stays hidden and the timer is set to 1800 - 600 = 1200
            // seconds.
            bool canShowRewardedVideo = (System.DateTime.Now - Fillwords.Models.PlayerSettings.Instance.LastRewardedVideoViewedTime).TotalMinutes > Fillwords.Models.PlayerSettings.Instance.RewardedVideoDelay;

            playRewardedVideoButton.gameObject.SetActive(canShowRewardedVideo);

            rewardedVideoTimer.gameObject.SetActive(!canShowRewardedVideo);
            if (!canShowRewardedVideo)
            {
                _rewardedVideoTimer = (Fillwords.Models.PlayerSettings.Instance.RewardedVideoDelay * 60f) - (System.DateTime.Now - Fillwords.Models.PlayerSettings.Instance.LastRewardedVideoViewedTime).TotalSeconds;
            }
        }

        void Update()
        {
            if (_saleTimer < 0)
            {
                saleItemView.gameObject.SetActive(false);
                
            }
            else
            {
                _saleTimer -= Time.deltaTime;

                // The sale view stays visible only while time is left. Once the time is gone it is
                // hidden and stays hidden.
                saleItemView.gameObject.SetActive(_saleTimer > 0);
                if(_saleTimer > 0) {
                    saleItemView.itemDescriptionText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.Store.Item.Sale.Description"), Utils.Utils.TimeToStringFormat((int)_saleTimer));
                }
            }

            if (_rewardedVideoTimer < 0)
            {
                playRewardedVideoButton.gameObject.SetActive(true);
                rewardedVideoTimer.gameObject.SetActive(false);
            }
            else
            {
                _rewardedVideoTimer -= Time.deltaTime;

                // When the countdown passes zero, the video button reappears and the timer text is
                // hidden.
                playRewardedVideoButton.gameObject.SetActive(_rewardedVideoTimer < 0);
                rewardedVideoTimer.gameObject.SetActive(_rewardedVideoTimer > 0);
                if (_rewardedVideoTimer > 0)
                {
                    rewardedVideoTimer.text = Utils.Utils.TimeToStringFormat((int)_rewardedVideoTimer);
                }
            }
        }

        public void BuySaleItem()
        {
            Singleton<SoundController>.Instance.PlayClickSound();
            Singleton<PurchasesController>.Instance.BuySaleItem(false);
        }

        public void BuyItem(int itemId)
        {
            Singleton<SoundController>.Instance.PlayClickSound();
            Singleton<PurchasesController>.Instance.BuyItem(itemId);
        }

        public void ShowRewardedVideo()
        {
            Singleton<SoundController>.Instance.PlayClickSound();

            Singleton<PurchasesController>.Instance.ShowRewardedVideo();
        }

        public override void CloseDialog()
        {
            if (Singleton<RouterController>.Instance.gameView.gameObject.activeSelf)
            {
                Singleton<AdsController>.Instance.ShowBannerAd();
            }
            
            base.CloseDialog();
        }
    }
}
