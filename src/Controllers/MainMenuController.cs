/*
 * Drives the main menu: each time it is enabled it refreshes the pack progress view from
 * PlayerSettings, and every frame it recomputes the time until the next daily level to show or
 * hide the countdown. The buttons play the click sound and hand off to the router, the store or
 * the dialogs. Play and daily level both open the game view and start the game once it is shown,
 * and they differ only in the flags passed to StartGame.
 */
using System;
using Fillword.Utils;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Utils.Localization;
using Fillwords.Views;
using Fillwords.Views.Packs;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers
{
    /// <summary>
    /// The main menu: the progress arc, the last active pack's progress and the ways into the
    /// game.
    /// </summary>
    public class MainMenuController : Fillwords.Utils.Singleton<MainMenuController>
    {
        // Public
        public GameProgressArcView gameProgressArcView;
        public PackProgressView packProgressView;
        public Text dailyLevelTimerText;


        // Messages
        private void OnEnable()
        {
            UpdatePackProgressView();
        }

        private void Update()
        {
            // This is recomputed from the clock every frame and not cached, so the label hides
            // itself as soon as the delay runs out.
            var secondsLeft = DailyLevelSecondsLeft();
            dailyLevelTimerText.gameObject.SetActive(secondsLeft > 0);
            if (secondsLeft > 0)
            {
                dailyLevelTimerText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Menu.DailyLevel.Timer"),
                    Fillwords.Utils.Utils.TimeToStringFormat(secondsLeft));
            }
        }


        // Public
        public void UpdatePackProgressView()
        {
            var packId = PlayerSettings.Instance.LastActivePackId;
            // Progress is the last active level index over the pack's level count, for example 15
            // of 30 gives 0.5. The numerator is cast first, so the division is done in float.
            packProgressView.SetupView(packId,
                (float)PlayerSettings.Instance.LastActiveLevelId(packId) / Fillwords.Utils.Singleton<PacksInfo>.Instance.packLevelsCount[packId]);
        }

        public void OnPlayClick()
        {
            SoundController.Instance.PlayClickSound();
            RouterController.Instance.ShowGameView(null, () => GameController.Instance.StartGame(false, true));
        }

        public void OnPacksClick()
        {
            SoundController.Instance.PlayClickSound();
            RouterController.Instance.ShowSelectPackView();
        }

        /// <summary>
        /// Does nothing until DailyLevelDelayHours have passed since the last daily level; the
        /// first one opens with its tutorial dialog.
        /// </summary>
        public void OnDailyLevelClick()
        {
            if (DailyLevelSecondsLeft() > 0)
            {
                return;
            }
            SoundController.Instance.PlayClickSound();
            RouterController.Instance.ShowGameView(null, () => GameController.Instance.StartGame(true));
            if (!PlayerSettings.Instance.IsDailyLevelTutorialDialogShown)
            {
                // The flag is set before the dialog opens, so later daily levels skip the
                // tutorial.
                PlayerSettings.Instance.IsDailyLevelTutorialDialogShown = true;
                DialogsManager.Instance.ShowDailyLevelTutorialDialog();
            }
        }

        public void OnStoreClick()
        {
            SoundController.Instance.PlayClickSound();
            PurchasesController.Instance.OpenStore();
        }

        public void OnSettingsClick()
        {
            SoundController.Instance.PlayClickSound();
            DialogsManager.Instance.ShowSettingsDialog();
        }


        // Private
        private int DailyLevelSecondsLeft()
        {
            var passed = DateTime.Now - PlayerSettings.Instance.LastDailyLevelCompleteDate;
            // The result is the full delay minus the time since the last completion, rounded up.
            // For example, with a 24-hour delay and 23.5 hours passed, 86400 - 84600 gives 1800.
            // Zero or below means the daily level is available.
            return (int)Math.Ceiling(Consts.DailyLevelDelayHours * 3600 - passed.TotalSeconds);
        }
    }
}
