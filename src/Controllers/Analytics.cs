/*
 * Forwards game events to Firebase Analytics, GameAnalytics or both, through one singleton. A
 * purchase logs a Firebase event, a Google Play business event built from the store receipt, a
 * hint resource event and a purchaser custom dimension. The other methods cover hint gains and
 * spends, level progression, the Facebook id and generic design events, each mapped to the event
 * shape its service expects.
 */
using System;
using Firebase.Analytics;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using GameAnalyticsSDK;
using SimpleJSON;
using UnityEngine.Purchasing;

namespace Fillwords.Controllers
{
    public class Analytics : Singleton<Analytics>
    {
        public void TrackIAP(PurchaseEventArgs args, int hintsAmount, string purchasePlace)
        {
            FirebaseAnalytics.LogEvent("store_finish_buy_product", "product_id", args.purchasedProduct.definition.id);
            // The receipt is read as nested JSON: its Payload field holds a second JSON document
            // whose json and signature fields go to GameAnalytics. Any parse or lookup failure is
            // swallowed, so the hint event and purchaser dimension below are still sent.
            try
            {
                JSONNode json = JSON.Parse(args.purchasedProduct.receipt);
                string payload = json["Payload"].Value;
                JSONNode serverJson = JSON.Parse(payload);
                string purchaseJson = serverJson["json"].Value;
                string signature = serverJson["signature"].Value;
                // The price is sent in minor units, so 1.99 becomes 199. The cast drops any
                // fraction below one minor unit.
                GameAnalytics.NewBusinessEventGooglePlay(args.purchasedProduct.metadata.isoCurrencyCode, (int) (args.purchasedProduct.metadata.localizedPrice * 100), "hintsPack", args.purchasedProduct.definition.id, purchasePlace, purchaseJson, signature);
            }
            catch (Exception)
            {
            }
            TrackHintsAmountChanges(true, hintsAmount, "purchase", args.purchasedProduct.definition.id);
            GameAnalytics.SetCustomDimension01("purchaser");
        }
        public void TrackHintsAmountChanges(bool addHints, int amount, string itemType, string itemId)
        {
            // Source marks hints gained and Sink marks hints spent, both under the resource
            // currency "hint".
            GameAnalytics.NewResourceEvent(addHints ? GAResourceFlowType.Source : GAResourceFlowType.Sink, "hint", amount, itemType, itemId);
        }
        public void TrackLevelProgress(bool start, int packId, int levelId)
        {
            // Pack and level ids become progression tiers such as pack_2 and level_15.
            GameAnalytics.NewProgressionEvent(start ? GAProgressionStatus.Start : GAProgressionStatus.Complete, "level", "pack_" + packId, "level_" + levelId);
        }
        public void SetFacebookId(string facebookId)
        {
            FirebaseAnalytics.SetUserProperty("facebook_user_id", facebookId);
            GameAnalytics.SetFacebookId(facebookId);
        }


        // Event Tracking
        public void TrackEvent(string eventName)
        {
            FirebaseAnalytics.LogEvent(eventName);
            GameAnalytics.NewDesignEvent(eventName);
        }
        public void TrackEvent(string eventName, string parameterName, int parameterValue)
        {
            FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
            // GameAnalytics receives one colon-joined design event id, for example
            // level_start:pack:3.
            GameAnalytics.NewDesignEvent(eventName + ":" + parameterName + ":" + parameterValue);
        }
        public void TrackEvent(string eventName, string parameterName, string parameterValue)
        {
            FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
            GameAnalytics.NewDesignEvent(eventName + ":" + parameterName + ":" + parameterValue);
        }
        public void TrackPlayingLevelTime(int levelId, int playingLevelTime)
        {
            Parameter[] parameters =
            {
                new Parameter(FirebaseAnalytics.ParameterLevel, levelId),
                new Parameter("locale", LocalizationUtils.Instance.GetLocaleName()),
                new Parameter("playing_time", playingLevelTime)
            };
            FirebaseAnalytics.LogEvent("complete_level", parameters);
            // The GameAnalytics id carries the same three values colon-joined, for example
            // complete_level:12:en:95.
            GameAnalytics.NewDesignEvent(string.Format("complete_level:{0}:{1}:{2}", levelId,
                LocalizationUtils.Instance.GetLocaleName(), playingLevelTime));
        }
    }
}
