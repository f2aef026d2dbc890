/*
 * Keeps the player's local state in Unity PlayerPrefs behind one shared instance, with each
 * property reading or writing its own key and most setters saving right away. Progress keys, such
 * as unlocked pack and level, last active pack and level, board state and playing time, get a
 * locale name appended, and per-pack keys also get the pack id, so each language keeps separate
 * progress. The hint count is stored encoded through GetSecureInt and SetSecureInt. The setters
 * for hints, unlocked pack, unlocked level and NoAds call SyncPlayerSettings when their value
 * changes. That fetches the server's GameState, applies it in RestorePlayerSettings only if its
 * version is newer, and then uploads a new GameState.
 */
using System;
using Fillword.Utils;
using Fillwords.Controllers;
using Fillwords.Models.Server;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Fillwords.Models
{
    public class PlayerSettings
    {
        /// <summary>
        /// Created eagerly when the class is first used; with the private constructor below,
        /// outside code reaches it only through Instance.
        /// </summary>
        private static readonly PlayerSettings _instance = new PlayerSettings();
        /// <summary>
        /// Prefix written before the number in every secure value. GetSecureInt rejects stored
        /// strings that do not begin with it, so changing this text makes already saved hint counts
        /// read as 0.
        /// </summary>
        private static readonly string CodeSalt = "CODE_SALT_PLACEHOLDER";

        /// <summary>
        /// PlayerPrefs key names. Several are only prefixes that get a locale name, a pack id or a
        /// social network value appended where they are used, so renaming one leaves the data
        /// already saved under the old key unread.
        /// </summary>
        private static readonly string SessionCodePropertyName = "_scode";
        private static readonly string ApplicationOpensCountPropertyName = "_ApplicationOpensCount";
        private static readonly string HintsAmountPropertyName = "_HintsAmount";
        private static readonly string BonusHintsAimWordsAmountPropertyName = "_BonusHintsAimWordsAmount";
        private static readonly string BonusHintsRemainWordsAmountPropertyName = "_BonusHintsRemainWordsAmount";

        private static readonly string SaleStartDatePropertyName = "_SaleStartDate";
        private static readonly string IsSaleDialogShownPropertyName = "_IsSaleDialogShown";
        private static readonly string CurrentSaleItemIndexPropertyName = "_CurrentSaleItemIndex";
        private static readonly string MaxSoldSaleItemIndexPropertyName = "_MaxSoldSaleItemIndex";

        private static readonly string BoardStatePropertyName = "_BoardState";
        private static readonly string FriendsInfoPropertyName = "_FriendsInfo";
        private static readonly string LastBotsSimulationDatePropertyName = "_LastBotsSimulationDate";
        private static readonly string LastDailyLevelCompleteDatePropertyName = "_LastDailyLevelCompleteDate";

        private static readonly string IsReceiveSocialLoginBonusPropertyName = "_IsReceiveSocialLoginBonus";
        private static readonly string IsReceiveSocialInviteFriendsBonusPropertyName = "IsReceiveSocialInviteFriendsBonus";
        private static readonly string LastActivePackIdPropertyName = "_LastActiveUnlockedPackId";
        private static readonly string UnlockedPackIdPropertyName = "_UnlockedPackId";
        private static readonly string UnlockedLevelIdPropertyName = "_UnlockedLevelId";
        private static readonly string LastActiveLevelIdPropertyName = "_LastActiveLevelId";
        private static readonly string IsHintsTutorialShownPropertyName = "_IsHintsTutorialShown";

        private static readonly string IsDailyLevelTutorialShownPropertyName = "_IsDailyLevelTutorialShown";
        private static readonly string IsDailyLevelTutorialDialogShownPropertyName = "_IsDailyLevelTutorialDialogShown";

        private static readonly string NoAdsPropertyName = "_NoAds";
        private static readonly string IsSocialNetworkLinkedPropertyName = "_IsSocialNetworkLinked";
        private static readonly string IsSoundMutedPropertyName = "_IsSoundMuted";
        private static readonly string LocaleNamePropertyName = "_LocaleName";
        private static readonly string LastRewardedVideoViewedTimePropertyName = "_LastRewardedVideoViewedTime";
        private static readonly string PlayingLevelTimePropertyName = "_PlayingLevelTime";

        private static readonly string RewardedVideoDelayPropertyName = "_RewardedVideoDelay";
        private static readonly string RewardedVideoDelayIndexPropertyName = "_RewardedVideoDelayIndex";

        private static Action s_OnPlayerProgressChanged;
        private static Action<bool> s_OnPlayerNoAdsChanged;

        private PlayerSettings()
        {
        }

        public static PlayerSettings Instance
        {
            get { return _instance; }
        }

        #region Progress

        /// <summary>
        /// Fetches the server copy of the game state with a DataRequest sent through
        /// ServerRequestManager. A successful reply goes to RestorePlayerSettings, which then calls
        /// onSuccess, while onFailure is handed straight to the request and runs on an error reply,
        /// a transport failure or a cancel.
        /// </summary>
        public void LoadAndRestorePlayerSettings(Action onSuccess, Action onFailure)
        {
            Singleton<ServerRequestManager>.Instance.SendRequest(new DataRequest(
                                                                     gameState =>
                                                                     {
                                                                         RestorePlayerSettings(gameState, onSuccess);
                                                                     },
                                                                     onFailure));
        }

        /// <summary>
        /// Applies a server GameState only when its Version is strictly greater than that of a
        /// freshly built local GameState: server 5 against local 4 is saved, while 4 against 4
        /// leaves local data untouched. After saving, it refreshes the main menu and the pack list
        /// only if their objects are active, then updates the hint texts. onSuccess runs in both
        /// cases, so a caller cannot tell from it whether anything changed.
        /// </summary>
        public void RestorePlayerSettings(GameState gameState, Action onSuccess)
        {
            if (gameState.Version > new GameState().Version)
            {
                gameState.SaveState();

                if (Singleton<MainMenuController>.Instance.gameObject.activeSelf)
                {
                    Singleton<MainMenuController>.Instance.UpdatePackProgressView();
                    Singleton<MainMenuController>.Instance.gameProgressArcView.UpdatePlayerInfos();
                }

                if (Singleton<SelectPackController>.Instance.gameObject.activeSelf)
                {
                    Singleton<SelectPackController>.Instance.ScrollToLastActivePack();
                }

                PurchasesController.UpdateAllHintsAmountText();
            }

            if (onSuccess != null)
            {
                onSuccess.Invoke();
            }
        }

        /// <summary>
        /// Runs a two-step round trip. It first loads and applies the server state, and only in
        /// that success callback uploads a SetDataRequest built from a new GameState, so a newer
        /// server copy is taken in before local data is sent. If the load fails, nothing is
        /// uploaded. SocialController.SaveGame is called right after the load is sent, without
        /// waiting for either request.
        /// </summary>
        public void SyncPlayerSettings()
        {
            LoadAndRestorePlayerSettings(
                () =>
                {
                    Singleton<ServerRequestManager>.Instance.SendRequest(new SetDataRequest(new GameState(), null, null));
                },
                null);

            Singleton<SocialController>.Instance.SaveGame();
        }

        /// <summary>
        /// Converts the saved progress of one locale into a score. It reads that locale's unlocked
        /// pack, then the unlocked level stored under the locale plus that pack id, and passes the
        /// pair to PacksInfo.LevelInfoToScore. A null or empty locale falls back to the current
        /// one. For example, with locale "en" and unlocked pack 3, the level key is
        /// "_UnlockedLevelIden3".
        /// </summary>
        public int CurrentScore(string locale = null)
        {
            if (string.IsNullOrEmpty(locale))
            {
                locale = LocalizationUtils.Instance.GetLocaleName();
            }

            var packId = PlayerPrefs.GetInt(UnlockedPackIdPropertyName + locale, 0);
            var levelId = PlayerPrefs.GetInt(UnlockedLevelIdPropertyName + locale + packId, 0);

            return Singleton<PacksInfo>.Instance.LevelInfoToScore(new IntVector2(packId, levelId));
        }

        #endregion

        /// <summary>
        /// True when any non-empty session code is stored; the code is not checked against the
        /// server here.
        /// </summary>
        public bool IsAuthorized
        {
            get { return !String.IsNullOrEmpty(SessionCode); }
        }

        /// <summary>
        /// Stored as plain text. AuthRequest and CreateProfileRequest set it after a successful
        /// reply, and DataRequest and LinkRequest send it as the scode parameter.
        /// </summary>
        public string SessionCode
        {
            get { return PlayerPrefs.GetString(SessionCodePropertyName, string.Empty); }
            set
            {
                PlayerPrefs.SetString(SessionCodePropertyName, value);
                PlayerPrefs.Save();
            }
        }

        public int ApplicationOpensCount
        {
            get { return PlayerPrefs.GetInt(ApplicationOpensCountPropertyName, 0); }
            set
            {
                PlayerPrefs.SetInt(ApplicationOpensCountPropertyName, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Decodes the stored value with a default of -1, so a missing key yields
        /// Consts.InitHintAmount, while a stored 0 stays 0.
        /// </summary>
        public int HintsAmount
        {
            get
            {
                var savedValue = GetSecureInt(HintsAmountPropertyName, -1);
                return savedValue < 0 ? Fillword.Utils.Consts.InitHintAmount : savedValue;
            }
            set
            {
                // Read before writing so the sync below fires only on a real change.
                var oldValue = HintsAmount;

                // The achievement is reported at full progress on every set to 200 or more,
                // whether or not the amount changed; the result callback does nothing.
                if (value >= 200)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100d, result => { });
                }

                SetSecureInt(HintsAmountPropertyName, value);

                // Setting the same count writes and saves again but does not sync.
                if (value != oldValue)
                {
                    SyncPlayerSettings();
                }
            }
        }

        /// <summary>
        /// Writes the encoded count without the achievement report and without the
        /// SyncPlayerSettings call that the HintsAmount setter makes.
        /// </summary>
        public void UpdateHints(int hintsCount)
        {
            SetSecureInt(HintsAmountPropertyName, hintsCount);
        }

        public int BonusHintsAimWordsAmount
        {
            // Defaults to -1 when never set, whereas BonusHintsRemainWordsAmount defaults to 0.
            get { return PlayerPrefs.GetInt(BonusHintsAimWordsAmountPropertyName, -1); }
            set
            {
                PlayerPrefs.SetInt(BonusHintsAimWordsAmountPropertyName, value);
                PlayerPrefs.Save();
            }
        }

        public int BonusHintsRemainWordsAmount
        {
            get { return PlayerPrefs.GetInt(BonusHintsRemainWordsAmountPropertyName, 0); }
            set
            {
                PlayerPrefs.SetInt(BonusHintsRemainWordsAmountPropertyName, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Keyed by the current locale, so switching language reads a different value; a missing
        /// key reads as pack 0.
        /// </summary>
        public int LastActivePackId
        {
            get { return PlayerPrefs.GetInt(LastActivePackIdPropertyName + LocalizationUtils.Instance.GetLocaleName(), 0); }
            set
            {
                PlayerPrefs.SetInt(LastActivePackIdPropertyName + LocalizationUtils.Instance.GetLocaleName(), value);
                PlayerPrefs.Save();
            }
        }

        public int UnlockedPackId
        {
            get { return PlayerPrefs.GetInt(UnlockedPackIdPropertyName + LocalizationUtils.Instance.GetLocaleName(), 0); }
            set
            {
                var oldValue = UnlockedPackId;
                // Moves only forward: Math.Max keeps the larger of the stored and the new id, so
                // setting 2 over a stored 4 leaves 4 and does not sync.
                var newValue = Math.Max(UnlockedPackId, value);
                PlayerPrefs.SetInt(UnlockedPackIdPropertyName + LocalizationUtils.Instance.GetLocaleName(), newValue);
                PlayerPrefs.Save();

                if (oldValue != newValue)
                {
                    SyncPlayerSettings();
                }
            }
        }

        /// <summary>
        /// Same forward-only rule for each pack and locale: with 7 stored, passing 5 keeps 7, while
        /// passing 9 stores 9 and triggers SyncPlayerSettings.
        /// </summary>
        public void SetUnlockedLevelId(int packId, int levelId)
        {
            var oldValue = UnlockedLevelId(packId);
            var newValue = Math.Max(levelId, UnlockedLevelId(packId));
            PlayerPrefs.SetInt(UnlockedLevelIdPropertyName + LocalizationUtils.Instance.GetLocaleName() + packId, newValue);
            PlayerPrefs.Save();

            if (oldValue != newValue)
            {
                SyncPlayerSettings();
            }
        }

        public int UnlockedLevelId(int packId)
        {
            return PlayerPrefs.GetInt(UnlockedLevelIdPropertyName + LocalizationUtils.Instance.GetLocaleName() + packId, 0);
        }

        /// <summary>
        /// Rebuilds progress for the given locale from a score, overwriting values instead of
        /// taking the maximum as the setters do, and writing directly without SyncPlayerSettings.
        /// PacksInfo.ScoreToReachedLevelInfo gives the reached pack in x and the level in y.
        /// </summary>
        public void UpdateProgress(int score, string localeName)
        {
            // A finished game's active level starts its last pack again.
            var levelInfo = Singleton<PacksInfo>.Instance.ScoreToReachedLevelInfo(score);

            // Every pack before the reached one is marked fully unlocked using its count from
            // packLevelsCount; for reached pack 2, packs 0 and 1 get their full counts.
            for (var packId = 0; packId < levelInfo.x; packId++)
            {
                PlayerPrefs.SetInt(UnlockedLevelIdPropertyName + localeName + packId, Singleton<PacksInfo>.Instance.packLevelsCount[packId]);
            }

            // Inclusive bound, so the reached pack's saved board is cleared too, in localeName.
            for (var packId = 0; packId <= levelInfo.x; packId++)
            {
                PlayerPrefs.SetString(BoardStatePropertyName + localeName + packId, string.Empty);
                PlayerPrefs.Save();
            }

            // Worked example: reached (2, 5) with 5 levels in pack 2 sets unlocked pack 2,
            // unlocked level 5 in pack 2, last active pack 2, and last active level 5 % 5 = 0.
            PlayerPrefs.SetInt(UnlockedPackIdPropertyName + localeName, levelInfo.x);
            PlayerPrefs.SetInt(UnlockedLevelIdPropertyName + localeName + levelInfo.x, levelInfo.y);
            PlayerPrefs.SetInt(LastActivePackIdPropertyName + localeName, levelInfo.x);
            PlayerPrefs.SetInt(LastActiveLevelIdPropertyName + localeName + levelInfo.x, levelInfo.y % Singleton<PacksInfo>.Instance.packLevelsCount[levelInfo.x]);
        }

        /// <summary>
        /// Stored per locale and pack, and not limited by the unlocked level.
        /// </summary>
        public void SetLastActiveLevelId(int packId, int levelId)
        {
            PlayerPrefs.SetInt(LastActiveLevelIdPropertyName + LocalizationUtils.Instance.GetLocaleName() + packId, levelId);
            PlayerPrefs.Save();
        }

        public int LastActiveLevelId(int packId)
        {
            return PlayerPrefs.GetInt(LastActiveLevelIdPropertyName + LocalizationUtils.Instance.GetLocaleName() + packId, 0);
        }

        /// <summary>
        /// Stored as the DateTime.ToBinary value in decimal text, which keeps the Kind. A missing
        /// key reads as DateTime.MinValue, and a non-numeric string makes long.Parse throw.
        /// </summary>
        public DateTime SaleStartDate
        {
            get
            {
                var str = PlayerPrefs.GetString(SaleStartDatePropertyName, string.Empty);
                return string.IsNullOrEmpty(str) ? DateTime.MinValue : DateTime.FromBinary(long.Parse(str));
            }
            set
            {
                PlayerPrefs.SetString(SaleStartDatePropertyName, value.ToBinary().ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Flags are stored as 1 or 0, and any positive int reads as true; a missing key reads as
        /// false.
        /// </summary>
        public bool IsSaleDialogShown
        {
            get { return PlayerPrefs.GetInt(IsSaleDialogShownPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsSaleDialogShownPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public int CurrentSaleItemIndex
        {
            get { return PlayerPrefs.GetInt(CurrentSaleItemIndexPropertyName, 0); }
            set
            {
                // Clamped to the last index of the sale store items, so with 3 items, setting 5
                // stores 2; only the upper bound is limited.
                PlayerPrefs.SetInt(CurrentSaleItemIndexPropertyName, Math.Min(value, Singleton<PurchasesController>.Instance.saleStoreItems.Count - 1));
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Defaults to -1 when nothing is recorded. The setter keeps the larger of the stored and
        /// new values, so setting 1 over a stored 3 leaves 3.
        /// </summary>
        public int MaxSoldSaleItemIndex
        {
            get { return PlayerPrefs.GetInt(MaxSoldSaleItemIndexPropertyName, -1); }
            set
            {
                PlayerPrefs.SetInt(MaxSoldSaleItemIndexPropertyName, Math.Max(MaxSoldSaleItemIndex, value));
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Saved per current locale and pack; UpdateProgress clears these same keys for the packs
        /// it rewrites.
        /// </summary>
        public void SetBoardState(int packId, string boardState)
        {
            PlayerPrefs.SetString(BoardStatePropertyName + LocalizationUtils.Instance.GetLocaleName() + packId, boardState);
            PlayerPrefs.Save();
        }

        public string GetBoardState(int packId)
        {
            return PlayerPrefs.GetString(BoardStatePropertyName + LocalizationUtils.Instance.GetLocaleName() + packId, string.Empty);
        }

        /// <summary>
        /// Friends are stored as one string of PlayerInfo descriptions joined by ';'. The getter
        /// builds a new list on each call, so changes to the returned list persist only after it is
        /// assigned back.
        /// </summary>
        public System.Collections.Generic.List<PlayerInfo> FriendsInfoList
        {
            get
            {
                var res = new System.Collections.Generic.List<PlayerInfo>();
                var infostrings = PlayerPrefs.GetString(FriendsInfoPropertyName, string.Empty).Split(';');

                for (var i = 0; i < infostrings.Length; i++)
                {
                    // Skips empty pieces, such as the single one produced by splitting a missing
                    // value.
                    if (string.IsNullOrEmpty(infostrings[i]))
                    {
                        continue;
                    }
                    var playerInfo = new PlayerInfo(infostrings[i].Trim());
                    // Entries whose parsed id is empty are dropped.
                    if (!string.IsNullOrEmpty(playerInfo.id))
                    {
                        res.Add(playerInfo);
                    }
                }
                return res;
            }
            set
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The separator goes only between entries, so three friends give two ';' and an
                // empty list stores an empty string.
                for (var i = 0; i < value.Count; i++)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(";");
                    }
                    sb.Append(value[i].Description());
                }
                PlayerPrefs.SetString(FriendsInfoPropertyName, sb.ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Unlike the other dates, a missing value reads as the current local time, so the time
        /// elapsed since it starts at zero.
        /// </summary>
        public DateTime LastBotsSimulationDate
        {
            get
            {
                var str = PlayerPrefs.GetString(LastBotsSimulationDatePropertyName, string.Empty);
                return string.IsNullOrEmpty(str) ? DateTime.Now : DateTime.FromBinary(long.Parse(str));
            }
            set
            {
                PlayerPrefs.SetString(LastBotsSimulationDatePropertyName, value.ToBinary().ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Same encoding as SaleStartDate; a missing value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastDailyLevelCompleteDate
        {
            get
            {
                var str = PlayerPrefs.GetString(LastDailyLevelCompleteDatePropertyName, String.Empty);
                return String.IsNullOrEmpty(str) ? DateTime.MinValue : DateTime.FromBinary(Int64.Parse(str));
            }
            set
            {
                PlayerPrefs.SetString(LastDailyLevelCompleteDatePropertyName, value.ToBinary().ToString());
                PlayerPrefs.Save();
            }
        }

        public bool IsReceiveSocialLoginBonus
        {
            get { return PlayerPrefs.GetInt(IsReceiveSocialLoginBonusPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsReceiveSocialLoginBonusPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public bool IsReceiveSocialInviteFriendsBonus
        {
            get { return PlayerPrefs.GetInt(IsReceiveSocialInviteFriendsBonusPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsReceiveSocialInviteFriendsBonusPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public bool IsHintsTutorialShown
        {
            get { return PlayerPrefs.GetInt(IsHintsTutorialShownPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsHintsTutorialShownPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public bool IsDailyLevelTutorialShown
        {
            get { return PlayerPrefs.GetInt(IsDailyLevelTutorialShownPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsDailyLevelTutorialShownPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public bool IsDailyLevelTutorialDialogShown
        {
            get { return PlayerPrefs.GetInt(IsDailyLevelTutorialDialogShownPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsDailyLevelTutorialDialogShownPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Setting an unchanged value still writes and saves, but SyncPlayerSettings runs only on a
        /// change.
        /// </summary>
        public bool NoAds
        {
            get { return PlayerPrefs.GetInt(NoAdsPropertyName, 0) > 0; }
            set
            {
                var oldValue = NoAds;
                PlayerPrefs.SetInt(NoAdsPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();

                if (value != oldValue)
                {
                    SyncPlayerSettings();
                }
            }
        }

        /// <summary>
        /// Writes the raw int without syncing, so any positive value later reads as NoAds true.
        /// </summary>
        public void UpdateNoAds(int noAds)
        {
            PlayerPrefs.SetInt(NoAdsPropertyName, noAds);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Keyed by the network's StringValue and not by locale, so link state is shared across
        /// languages.
        /// </summary>
        public bool IsSocialNetworkLinked(SocialNetwork socialNetwork)
        {
            return PlayerPrefs.GetInt(IsSocialNetworkLinkedPropertyName + socialNetwork.StringValue(), 0) > 0;
        }

        public void SetSocialNetworkLinked(SocialNetwork socialNetwork, bool isLinked)
        {
            PlayerPrefs.SetInt(IsSocialNetworkLinkedPropertyName + socialNetwork.StringValue(), isLinked ? 1 : 0);
            PlayerPrefs.Save();
        }

        public bool IsSoundMuted
        {
            get { return PlayerPrefs.GetInt(IsSoundMutedPropertyName, 0) > 0; }
            set
            {
                PlayerPrefs.SetInt(IsSoundMutedPropertyName, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public string LocaleName
        {
            get { return PlayerPrefs.GetString(LocaleNamePropertyName, string.Empty); }
            set
            {
                PlayerPrefs.SetString(LocaleNamePropertyName, value);
                PlayerPrefs.Save();
            }
        }

        public DateTime LastRewardedVideoViewedTime
        {
            get
            {
                var str = PlayerPrefs.GetString(LastRewardedVideoViewedTimePropertyName, string.Empty);
                return string.IsNullOrEmpty(str) ? DateTime.MinValue : DateTime.FromBinary(long.Parse(str));
            }
            set
            {
                PlayerPrefs.SetString(LastRewardedVideoViewedTimePropertyName, value.ToBinary().ToString());
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Per current locale, like the progress keys.
        /// </summary>
        public int PlayingLevelTime
        {
            get { return PlayerPrefs.GetInt(PlayingLevelTimePropertyName + LocalizationUtils.Instance.GetLocaleName(), 0); }
            set
            {
                PlayerPrefs.SetInt(PlayingLevelTimePropertyName + LocalizationUtils.Instance.GetLocaleName(), value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// The stored delay is used only on a Russian device locale, where it defaults to the first
        /// entry of Consts.RewardedVideoDelayMinutes. On other locales the getter returns the last
        /// entry and ignores what the setter stored.
        /// </summary>
        public int RewardedVideoDelay
        {
            get
            {
                return LocalizationUtils.Instance.IsRussianDeviceLocale()
                   ? PlayerPrefs.GetInt(RewardedVideoDelayPropertyName, Fillword.Utils.Consts.RewardedVideoDelayMinutes[0])
                   : Fillword.Utils.Consts.RewardedVideoDelayMinutes[Fillword.Utils.Consts.RewardedVideoDelayMinutes.Length - 1];
            }
            set
            {
                PlayerPrefs.SetInt(RewardedVideoDelayPropertyName, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// The getter caps the stored index at the last position, and the setter wraps it: with 3
        /// delays, setting 4 stores 1 and setting 3 stores 0.
        /// </summary>
        public int RewardedVideoDelayIndex
        {
            get { return Math.Min(PlayerPrefs.GetInt(RewardedVideoDelayIndexPropertyName, 0), Fillword.Utils.Consts.RewardedVideoDelayMinutes.Length - 1); }
            set
            {
                PlayerPrefs.SetInt(RewardedVideoDelayIndexPropertyName, value % Fillword.Utils.Consts.RewardedVideoDelayMinutes.Length);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Reverses SetSecureInt: it Base64-decodes the stored string to UTF-8 text, checks for the
        /// CodeSalt prefix and parses the rest as an int. A missing key returns defaultValue and a
        /// value lacking the prefix returns 0. Text that is not Base64, or not a number after the
        /// prefix, throws to the caller.
        /// </summary>
        private int GetSecureInt(string key, int defaultValue = 0)
        {
            var strValue = PlayerPrefs.GetString(key, string.Empty);
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultValue;
            }

            var bytes = System.Convert.FromBase64String(strValue);
            string encodedValue = System.Text.Encoding.UTF8.GetString(bytes);

            if (!encodedValue.StartsWith(CodeSalt))
            {
                return 0;
            }

            return int.Parse(encodedValue.Substring(CodeSalt.Length));
        }

        /// <summary>
        /// Stores CodeSalt followed by the decimal number, UTF-8 encoded and then turned into
        /// Base64 text, and saves at once. For 15 the text before encoding is CodeSalt + "15", and
        /// -1 becomes CodeSalt + "-1", which GetSecureInt parses back.
        /// </summary>
        private void SetSecureInt(string key, int intValue)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(CodeSalt + intValue);
            var strValue = System.Convert.ToBase64String(bytes);
            PlayerPrefs.SetString(key, strValue);
            PlayerPrefs.Save();
        }
    }
}
