/*
 * Wraps the Appodeal SDK for banner, interstitial and rewarded-video ads, and is also the listener
 * for its interstitial and rewarded-video callbacks. Start turns off some ad networks, sets up
 * logging and testing, and then initializes the SDK. Players with no-ads get only rewarded video.
 * ShowInterstitialAd paces interstitials with a countdown of calls plus a 30-second cooldown on
 * forced requests. A finished rewarded video grants one hint, moves the rewarded-video wait
 * schedule in PlayerSettings forward, and reports the reward to analytics.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Fillword.Utils;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using UnityEngine;

namespace Fillwords.Controllers
{
    public class AdsController : Singleton<AdsController>, IRewardedVideoAdListener, IInterstitialAdListener
    {
        // Public
        public bool testing, logging;
        
        // Private
        private DateTime _lastViewedInterstitialAdTime = DateTime.MinValue;
        /// <summary>
        /// Calls left before an interstitial is due. ShowInterstitialAd counts it down, and it is
        /// drawn again after each ad that is actually shown.
        /// </summary>
        private int _interstitialAdLevelsDelay;

        public string androidAppKey = "YOUR_APPODEAL_APP_KEY";
        public string iOSAppKey = string.Empty;
        public int interstitialAdLevelsDelayMin = 4;
        /// <summary>
        /// Both bounds are inclusive. The draw adds one to the max because the integer overload of
        /// Random.Range excludes its upper bound, so 4 and 6 yield 4, 5 or 6.
        /// </summary>
        public int interstitialAdLevelsDelayMax = 6;
        /// <summary>
        /// Chance that a forced request skips the countdown, unless it comes during the 30-second
        /// cooldown.
        /// </summary>
        public float forceInterstitialAdProbability = .7f;


        // Messages
        private void Start()
        {
            var appKey = androidAppKey;
            
            Appodeal.disableNetwork("startapp");
            Appodeal.disableNetwork("chartboost");
            Appodeal.disableNetwork("inmobi");
            Appodeal.disableNetwork("applovin");

            Appodeal.disableLocationPermissionCheck();
            Appodeal.disableWriteExternalStoragePermissionCheck();
            Appodeal.setLogging(logging);
            Appodeal.setTesting(testing);
            Appodeal.setInterstitialCallbacks(this);
            
            // With no-ads only rewarded video is initialized, so banners and interstitials are
            // never loaded. The show methods also check NoAds.
            if (PlayerSettings.Instance.NoAds)
            {
                Appodeal.initialize(appKey, Appodeal.REWARDED_VIDEO);
            }
            else
            {
                Appodeal.initialize(appKey, Appodeal.BANNER_BOTTOM | Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
            }
            Appodeal.setRewardedVideoCallbacks(this);
            // The first countdown is drawn the same way as the one after each shown interstitial.
            _interstitialAdLevelsDelay = UnityEngine.Random.Range(interstitialAdLevelsDelayMin,
                interstitialAdLevelsDelayMax + 1);
        }


        // Public
        public void ShowInterstitialAd(bool force = false)
        {
            // Within 30 seconds of the last shown interstitial a forced request is ignored, but
            // the countdown below still decrements. Otherwise a forced request passes only with
            // forceInterstitialAdProbability, so 0.7 lets about 7 in 10 through.
            if ((DateTime.Now - _lastViewedInterstitialAdTime).TotalSeconds < 30)
            {
                force = false;
            }
            else if (force)
            {
                force = UnityEngine.Random.Range(0f, 1f) < forceInterstitialAdProbability;
            }
            
            if (!PlayerSettings.Instance.NoAds)
            {
                _interstitialAdLevelsDelay--;
                if (_interstitialAdLevelsDelay <= 0 || force)
                {
                    // If no ad is loaded the countdown stays at or below zero, so the next call
                    // tries again. The timestamp and countdown reset only after a show.
                    if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
                    {
                        Appodeal.show(Appodeal.INTERSTITIAL);
                        _lastViewedInterstitialAdTime = DateTime.Now;
                        _interstitialAdLevelsDelay = UnityEngine.Random.Range(interstitialAdLevelsDelayMin,
                            interstitialAdLevelsDelayMax + 1);
                    }
                }
            }
        }
        public void ShowBannerAd()
        {
            if (!PlayerSettings.Instance.NoAds)
            {
                Appodeal.show(Appodeal.BANNER_BOTTOM);
            } 
        }
        public void HideBannerAd()
        {
            Appodeal.hide(Appodeal.BANNER_BOTTOM);
        }

        public bool IsRewardedVideoAvailable()
        {
            return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
        }
        public void ShowRewardedVideo()
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }


        // Callbacks
        public void onRewardedVideoLoaded()
        {
        }
        public void onRewardedVideoFailedToLoad()
        {
        }

        public void onRewardedVideoShown()
        {
        }
        /// <summary>
        /// Grants one hint, refreshes every hint counter and shows the reward dialog. It then
        /// records the view time and takes the next wait from Consts.RewardedVideoDelayMinutes at
        /// the current index before advancing that index, so each view moves one step along the
        /// table. An open store dialog, if found, refreshes its timer.
        /// </summary>
        public void onRewardedVideoFinished(int amount, string name)
        {
            PlayerSettings.Instance.HintsAmount++;
            PurchasesController.UpdateAllHintsAmountText();
            DialogsManager.Instance.ShowReceiveHintsDialog(1);
            PlayerSettings.Instance.LastRewardedVideoViewedTime = DateTime.Now;
            PlayerSettings.Instance.RewardedVideoDelay = Consts.RewardedVideoDelayMinutes[PlayerSettings.Instance.RewardedVideoDelayIndex];
            PlayerSettings.Instance.RewardedVideoDelayIndex++;
            StoreDialogController storeDialogController = FindObjectOfType<StoreDialogController>();
            if (storeDialogController != null)
            {
                storeDialogController.UpdateRewardedVideoTimer();
            }
            
            Analytics.Instance.TrackHintsAmountChanges(true, 1, "reward", "videoAds");
        }
        public void onRewardedVideoClosed()
        {
        }

        public void onInterstitialLoaded()
        {
        }
        public void onInterstitialFailedToLoad()
        {
        }
        /// <summary>
        /// Only shown and clicked interstitials are reported to analytics.
        /// </summary>
        public void onInterstitialShown()
        {
            Analytics.Instance.TrackEvent("ad_inters_shown");
        }
        public void onInterstitialClosed()
        {
        }
        public void onInterstitialClicked()
        {
            Analytics.Instance.TrackEvent("ad_inters_click");
        }
    }
}
