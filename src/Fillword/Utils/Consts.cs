/*
 * Holds game-wide tuning numbers as static readonly fields, plus a store page address built from
 * the app's bundle identifier.
 */
using SimpleJSON;
using UnityEngine;

namespace Fillword.Utils
{
    public class Consts
    {

        public static readonly int InitHintAmount = 10;

        public static readonly int RateAppDialogMinPassedLevelsCount = 10;

        public static readonly int BonusHintsMinWordsAmount = 36;

        public static readonly int BonusHintsMaxWordsAmount = 72;
        public static readonly int BonusWordsForHintRate = 12;

        public static readonly int MaxTryWrongWordCount = 1;

        public static readonly int MaxTryWrongWordLengthCount = 2;

        public static readonly int HintsTutorialMaxTryWrongWordCount = 3;

        public static readonly int MaxBotsCount = 10;

        public static readonly int DailyLevelDelayHours = 24;

        public static readonly int DailyLevelHintsBonus = 5;

        public static readonly int[] RewardedVideoDelayMinutes = new int[] { 1, 5, 10, 30, 120, 240 };


        public static readonly int SocialLoginBonusHintsCount = 10;

        public static readonly int SocialInviteFriendsBonusHintsCount = 10;

        public static readonly int ScoreListRequestMaxFriendsCount = 100;
        /// <summary>
        /// ScoreListRequest stops adding players once its list reaches this count, so at most 30
        /// entries reach its success callback.
        /// </summary>
        public static readonly int ProgressArcMaxFriendsCount = 30;

        /// <summary>
        /// This is evaluated once, when the class is first initialized, so the bundle identifier is
        /// read a single time.
        /// </summary>
        public static readonly string StoreLink = "https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier;

    }
}
