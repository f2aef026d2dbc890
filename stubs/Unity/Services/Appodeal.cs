// Stand-in for the Appodeal ad network SDK. An ad type counts as loaded once it has been
// initialized; showing one calls the listener's callbacks at once. Every call is logged.
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded();
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER_BOTTOM = 2;
        public const int REWARDED_VIDEO = 4;

        private static int _initializedTypes;
        private static IInterstitialAdListener _interstitialListener;
        private static IRewardedVideoAdListener _rewardedVideoListener;

        public static bool IsBannerShowing { get; private set; }

        public static void disableNetwork(string network)
        {
            Debug.Log("Appodeal: disableNetwork(" + network + ")");
        }

        public static void disableLocationPermissionCheck()
        {
            Debug.Log("Appodeal: disableLocationPermissionCheck()");
        }

        public static void disableWriteExternalStoragePermissionCheck()
        {
            Debug.Log("Appodeal: disableWriteExternalStoragePermissionCheck()");
        }

        public static void setLogging(bool logging)
        {
            Debug.Log("Appodeal: setLogging(" + logging + ")");
        }

        public static void setTesting(bool testing)
        {
            Debug.Log("Appodeal: setTesting(" + testing + ")");
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            Debug.Log("Appodeal: setInterstitialCallbacks(" + (listener == null ? "null" : listener.GetType().Name) + ")");
            _interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            Debug.Log("Appodeal: setRewardedVideoCallbacks(" + (listener == null ? "null" : listener.GetType().Name) + ")");
            _rewardedVideoListener = listener;
        }

        public static void initialize(string appKey, int adTypes)
        {
            Debug.Log("Appodeal: initialize(" + appKey + ", " + TypeNames(adTypes) + ")");
            // The Loaded and FailedToLoad callbacks, and onInterstitialClicked, are never called
            // here, whereas the SDK reports each finished or failed load and each click through
            // them.
            _initializedTypes |= adTypes;
        }

        public static bool isLoaded(int adType)
        {
            bool loaded = adType != 0 && (_initializedTypes & adType) == adType;
            Debug.Log("Appodeal: isLoaded(" + TypeNames(adType) + ") = " + loaded);
            return loaded;
        }

        public static bool show(int adType)
        {
            if (adType == 0 || (_initializedTypes & adType) != adType)
            {
                Debug.Log("Appodeal: show(" + TypeNames(adType) + ") = False, not loaded");
                return false;
            }
            Debug.Log("Appodeal: show(" + TypeNames(adType) + ") = True");
            if ((adType & BANNER_BOTTOM) != 0)
            {
                IsBannerShowing = true;
            }
            if ((adType & INTERSTITIAL) != 0 && _interstitialListener != null)
            {
                _interstitialListener.onInterstitialShown();
                _interstitialListener.onInterstitialClosed();
            }
            if ((adType & REWARDED_VIDEO) != 0 && _rewardedVideoListener != null)
            {
                _rewardedVideoListener.onRewardedVideoShown();
                // The reward is always 1 "hint", whereas the SDK passes the amount and name set up
                // for the placement.
                _rewardedVideoListener.onRewardedVideoFinished(1, "hint");
                _rewardedVideoListener.onRewardedVideoClosed();
            }
            return true;
        }

        public static void hide(int adType)
        {
            Debug.Log("Appodeal: hide(" + TypeNames(adType) + ")");
            if ((adType & BANNER_BOTTOM) != 0)
            {
                IsBannerShowing = false;
            }
        }

        private static string TypeNames(int adTypes)
        {
            string names = "";
            if ((adTypes & BANNER_BOTTOM) != 0)
            {
                names += "|BANNER_BOTTOM";
            }
            if ((adTypes & INTERSTITIAL) != 0)
            {
                names += "|INTERSTITIAL";
            }
            if ((adTypes & REWARDED_VIDEO) != 0)
            {
                names += "|REWARDED_VIDEO";
            }
            return names.Length == 0 ? adTypes.ToString() : names.Substring(1);
        }
    }
}
