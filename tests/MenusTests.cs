/*
 * Checks the menus end to end through the Game harness. Each test starts one or more devices with
 * new Game, which gives a fresh data folder, no sign-ins, cloud saves or scheduled notifications,
 * and Random seeded with 7. It drives them with text commands (click, drag, wait, toggle, back)
 * and asserts on the rendered screen text or on the static Instance properties of settings and
 * controllers. AtPack and beforeStart write PlayerSettings before the scene loads, so a test can
 * open at a given pack and level without playing up to it. These statics, the notification center
 * and the one server are shared, so the harness runs tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fillwords.Controllers;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Views;
using FillwordsPlayer;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Fillwords.Tests
{
    public class MenusTests
    {
        /// <summary>
        /// Passing true finds inactive pins as well, so a hidden pin still counts toward the totals
        /// and the tests check activeSelf separately.
        /// </summary>
        private static PlayerProfilePinView[] Pins() => Object.FindObjectsOfType<PlayerProfilePinView>(true);

        /// <summary>
        /// The four settings are written in beforeStart, after the data folder is set and before
        /// the scene loads. The menu therefore opens with packs 0 to pack unlocked, pack active,
        /// and level both last active and unlocked. With AtPack(1), packs 0 and 1 are playable,
        /// which is why the pack list below shows two ProgressMask images.
        /// </summary>
        private static Game AtPack(int pack, int level = 0) => new Game(beforeStart: () =>
        {
            PlayerSettings.Instance.UnlockedPackId = pack;
            PlayerSettings.Instance.LastActivePackId = pack;
            PlayerSettings.Instance.SetLastActiveLevelId(pack, level);
            PlayerSettings.Instance.SetUnlockedLevelId(pack, level);
        });

        /// <summary>
        /// With no clicks this only opens the Settings dialog. Otherwise each name is clicked in
        /// order inside it, so ("LanguageButton", "de", "CloseButton") opens the language list,
        /// picks German and closes.
        /// </summary>
        private static void Settings(Game game, params string[] clicks)
        {
            game.Run("click SettingsButton");
            foreach (var click in clicks)
            {
                game.Run("click " + click);
            }
        }

        [Fact]
        public void StartShowsTheLoadingScreenThenTheMenuWithItsArcThatDragsAround()
        {
            var game = new Game();
            // The scene is built again and run a frame at a time, to see the loading screen.
            PlayerLoop.Reset();
            SceneBuilder.Build();
            PlayerLoop.RunFrame();
            Assert.Contains("Dialogs/LoadingScreen/LoadingView/Text: Loading...", game.Player.Screen());
            Assert.DoesNotContain("MainMenu", game.Player.Screen());

            // One simulated second is enough for loading to end and the main menu to show a fresh
            // pack's 0%.
            var screen = game.Run("wait 1");
            Assert.DoesNotContain("Loading", screen);
            Assert.Contains("Canvas/MainMenu/PackProgress/Percent: 0%", screen);
            // Eleven pins: the player's own, which is shown, and ten bots whose avatars are all
            // different.
            Assert.Equal(11, Pins().Length);
            Assert.True(Pins().Single(p => p.avatarImage.sprite.name == "PlayerAvatar").gameObject.activeSelf);
            Assert.Equal(10, Pins().Select(p => p.avatarImage.sprite.name).Where(n => n.StartsWith("BotAvatar")).Distinct().Count());
            Assert.Contains("GameProgressArc/PackLogo(Clone)/Title: First Steps", screen);

            // A 100-unit drag to the left moves the arc on from the first pack's logo to the next
            // one.
            screen = game.Run("drag GameProgressArc -100 0");
            Assert.DoesNotContain("Title: First Steps", screen);
            Assert.Contains("GameProgressArc/PackLogo(Clone)/Title: Sharp Eye", screen);
        }

        [Fact]
        public void TheMenuShowsTheServersSavedStateAndStillOpensWithoutAServer()
        {
            // The first device starts the first level, closes its opening dialog with OkButton and
            // completes it, which gives the menu's 50% seen below.
            var first = new Game();
            first.Run("click PlayButton");
            first.Run("click OkButton");
            first.CompleteLevel(0, 0);
            var code = PlayerSettings.Instance.SessionCode;

            // The second device gets a new data folder and is handed only the first device's
            // session code before its scene loads, yet its menu must show the first device's
            // progress.
            var second = new Game(beforeStart: () => PlayerSettings.Instance.SessionCode = code);
            Assert.Contains("Canvas/MainMenu/PackProgress/Percent: 50%", second.Screen);

            // Game.NoServer points at a loopback port where nothing listens. The menu must still
            // come up, with its Play label and without a loading screen left standing.
            var offline = new Game(Game.NoServer);
            Assert.Contains("Canvas/MainMenu/PlayButton/Label: Play", offline.Screen);
            Assert.DoesNotContain("Loading", offline.Screen);
        }

        [Fact]
        public void ArcStopsAtItsEndsAndKeepsPinsForFinishedPlayersAndBots()
        {
            var game = new Game();
            // Dragging right from the first pack must leave it in place, and a long left drag must
            // stop at the last title rather than run past it.
            game.Run("drag GameProgressArc 100 0");
            Assert.Contains("Title: First Steps", game.Screen);
            game.Run("drag GameProgressArc -1000 0");
            Assert.Contains("Title: Word Legend", game.Screen);
            Assert.DoesNotContain("Title: Word Hunter", game.Screen);

            // A finished game, and a bot whose score reached the last level in its hourly simulation.
            new Game(beforeStart: () =>
            {
                PlayerSettings.Instance.UnlockedPackId = 12;
                PlayerSettings.Instance.SetUnlockedLevelId(12, 2);
                PlayerSettings.Instance.FriendsInfoList = new List<PlayerInfo> { new PlayerInfo("3", 26, true) };
                PlayerSettings.Instance.LastBotsSimulationDate = DateTime.Now.AddHours(-1);
            });
            // Finishing the game and a bot at the end of the arc must not lose a pin: still
            // eleven, with the player's shown.
            Assert.Equal(11, Pins().Length);
            Assert.True(Pins().Single(p => p.avatarImage.sprite.name == "PlayerAvatar").gameObject.activeSelf);
        }

        [Fact]
        public void PackListPlaysUnlockedPacksOnly()
        {
            var game = AtPack(1);
            game.Run("click PacksButton");
            Assert.Equal(2, game.Player.FindAll<Image>("ProgressMask").Count());

            // Item 2 lies past the two unlocked packs, so clicking it keeps the pack list open.
            // Item 0 opens the first pack's board.
            game.Run("click PackItem(Clone) 2");
            Assert.Contains("Canvas/SelectPack/Title: Packs", game.Screen);
            game.Run("click PackItem(Clone) 0");
            Assert.Contains("  W- O-\n  D- R-", game.Screen);
        }

        [Fact]
        public void PackListCentresTheLastActivePackWhoseProgressTheMenuShows()
        {
            var game = AtPack(1);
            game.Run("click PacksButton");
            // Pack 1 is opened from the list, and its level 0 is completed so that the list shows
            // it at 1 of 2 levels.
            game.Run("click PackItem(Clone) 1");
            game.Run("click OkButton");
            game.CompleteLevel(1, 0);
            game.Run("click MenuButton");
            Assert.Contains("Content/Title: Warm-Up\nCanvas/SelectPack/Content/PackItem(Clone)/Content/Levels: 1/2", game.Screen);
            // The list is scrolled to centre the last active pack at y 300. Of the first three
            // items the middle one is fully opaque and its neighbours are dimmed to 0.75.
            Assert.Equal(300f, SelectPackController.Instance.contentView.anchoredPosition.y);
            var alphas = game.Player.FindAll<CanvasGroup>("PackItem(Clone)/Content").Select(c => c.alpha).ToList();
            Assert.Equal(new[] { 0.75f, 1f, 0.75f }, alphas.Take(3));

            game.Run("click BackButton");
            // Back on the main menu, the progress panel follows the pack last played rather than
            // pack 0: 50% and pack 1's icon.
            Assert.Contains("Canvas/MainMenu/PackProgress/Percent: 50%", game.Screen);
            Assert.Equal("PackIcon1", MainMenuController.Instance.packProgressView.packIconImage.sprite.name);
        }

        [Fact]
        public void FirstDailyLevelShowsItsTutorialAndRewardsHintsThenWaits()
        {
            var game = new Game();
            game.Run("click DailyLevelButton");
            Assert.Contains("DailyLevelTutorialDialog(Clone)/Content/Message: A new daily level", game.Screen);
            game.Run("click OkButton");
            // Pack -1 makes Game.Words read the daily list, and CompleteLevel then waits without
            // clicking ContinueButton, leaving the reward dialog open.
            game.CompleteLevel(-1, 0);
            Assert.Contains("ReceiveHintsDialog(Clone)/Content/Message: You received hints: +5", game.Screen);
            // 15 is the 10 hints a new player holds (Hints: 10 in the language test) plus the 5
            // just received.
            Assert.Equal(15, PlayerSettings.Instance.HintsAmount);
            var reminder = Assert.Single(AndroidNotificationCenter.Scheduled);
            // The only reminder is set exactly 24 hours after the completion time that was stored.
            Assert.Equal(PlayerSettings.Instance.LastDailyLevelCompleteDate.AddHours(24), reminder.FireTime);

            game.Run("click OkButton");
            // The countdown starts at 24 hours, so the pattern takes 23 or 24 in the hour place; a
            // second click on the button must then open no board.
            Assert.Matches("DailyLevelButton/Timer: Next level in 2[34]:", game.Screen);
            game.Run("click DailyLevelButton");
            Assert.DoesNotContain("board:", game.Screen);
        }

        [Fact]
        public void DailyLevelOpensADayLaterWithTheNextBoardAndOneReminder()
        {
            var game = new Game();
            game.Run("click DailyLevelButton");
            game.Run("click OkButton");
            game.CompleteLevel(-1, 0);
            game.Run("click OkButton");

            // Moving the completion 23 hours back leaves about an hour, hence 00 or 01 in the hour
            // place. At 24 hours back the timer must be gone once wait 0 redraws the screen.
            PlayerSettings.Instance.LastDailyLevelCompleteDate = DateTime.Now.AddHours(-23);
            Assert.Matches("Timer: Next level in 0[01]:", game.Run("click DailyLevelButton"));
            PlayerSettings.Instance.LastDailyLevelCompleteDate = DateTime.Now.AddHours(-24);
            Assert.DoesNotContain("Timer", game.Run("wait 0"));
            game.Run("click DailyLevelButton");
            // The second daily board opens straight away: the tutorial dialog comes only with the
            // first daily level.
            Assert.Contains("  M- D- R- A-", game.Screen);
            Assert.DoesNotContain("Dialog(Clone)", game.Screen);
            game.CompleteLevel(-1, 1);
            // After the second daily level there is still exactly one reminder, so the new one
            // replaces the old instead of adding to it.
            Assert.Single(AndroidNotificationCenter.Scheduled);

            game.Run("click OkButton");
            // DateTime.MinValue counts as far more than a day ago, so the third daily board opens.
            PlayerSettings.Instance.LastDailyLevelCompleteDate = DateTime.MinValue;
            game.Run("click DailyLevelButton");
            Assert.Contains("  T- Y- E- K-", game.Screen);
        }

        [Fact]
        public void SoundSwitchesOffAndOn()
        {
            var game = new Game();
            var click = SoundController.Instance.clickAudioSource;
            Settings(game);
            // The count is taken after Settings opens, so the SettingsButton click is not part of
            // it.
            var plays = click.playCount;
            game.Run("toggle SoundToggle off");
            game.Run("click CloseButton");
            Assert.Equal(plays, click.playCount);

            Settings(game);
            game.Run("toggle SoundToggle on");
            // Reopening Settings happened while muted and made no sound, so the single extra play
            // comes from switching the sound back on.
            Assert.Equal(plays + 1, click.playCount);
            Assert.False(PlayerSettings.Instance.IsSoundMuted);
        }

        [Fact]
        public void MutedSoundStaysOffAfterRestartAndSilencesTheGame()
        {
            var game = new Game();
            Settings(game);
            game.Run("toggle SoundToggle off");
            // Restart saves PlayerPrefs and starts the scene again on the same data folder, so the
            // mute must survive in the saved settings.
            game.Restart();
            Settings(game);
            Assert.False(game.Player.Find<Toggle>("SoundToggle").isOn);
            game.Run("click CloseButton");
            game.Run("click PlayButton");
            // Zero plays of the start-level sound mean the level PlayButton opened stayed silent.
            Assert.Equal(0, SoundController.Instance.startLevelAudioSource.playCount);
        }

        [Fact]
        public void GermanHasItsOwnBoardsAndProgressAndEnglishComesBack()
        {
            var game = new Game();
            game.Run("click PlayButton");
            game.Run("click OkButton");
            game.CompleteLevel(0, 0);
            game.Run("click MenuButton");
            // MenuButton leads to the pack list, and back leads from it to the main menu, where
            // the Settings button is.
            game.Run("back");

            Settings(game, "LanguageButton", "de", "CloseButton");
            Assert.Contains("Canvas/MainMenu/PlayButton/Label: Spielen", game.Screen);
            // Progress is kept per language: German shows 0% after the English level was done, and
            // its first board differs from the English one.
            Assert.Contains("Canvas/MainMenu/PackProgress/Percent: 0%", game.Screen);
            Assert.Contains("Canvas/MainMenu/HintsAmount: Tipps: 10", game.Screen);
            Assert.Contains("GameProgressArc/PackLogo(Clone)/Title: Erste Schritte", game.Screen);
            game.Run("click PlayButton");
            Assert.Contains("  B- A-\n  M- U-", game.Screen);
            game.Run("click OkButton");
            game.Run("click MenuButton");
            game.Run("back");

            Settings(game, "LanguageButton", "en", "CloseButton");
            // Switching back brings English's own 50% again, and the hint count reads 10 in both
            // languages.
            Assert.Contains("Canvas/MainMenu/PackProgress/Percent: 50%", game.Screen);
            Assert.Contains("Canvas/MainMenu/HintsAmount: Hints: 10", game.Screen);
        }

        [Fact]
        public void RateDialogComesAfterTheSecondPackAndRateOpensTheStore()
        {
            var game = AtPack(1, 1);
            game.Run("click PlayButton");
            Assert.DoesNotContain("RateAppDialog", game.Screen);
            // Level 1 of pack 1 is the last level of the second pack, so no rate dialog shows on
            // Play and finishing it brings one.
            game.CompleteLevel(1, 1);
            Assert.Contains("RateAppDialog(Clone)/Content/Title: Enjoying the game?", game.Screen);

            game.Run("click RateButton");
            // The store page is opened through Application.OpenURL, which shows up as this log
            // line.
            Assert.Contains("log: Application: OpenURL https://play.google.com/store/apps/details?id=com.fillwords.game", game.Screen);
            game.Run("click MenuButton");
            // Finishing pack 1 unlocked item 2. Its board must open without the rate dialog coming
            // back once Rate was chosen.
            game.Run("click PackItem(Clone) 2");
            Assert.Contains("board:", game.Screen);
            Assert.DoesNotContain("RateAppDialog", game.Screen);
        }

        [Fact]
        public void RateLaterWaitsADayWhileCancelEndsTheQuestion()
        {
            var culture = CultureInfo.CurrentCulture;
            // Later runs second, so the DelayRateAppDateTime checked after the loop is the one
            // Later set; each round uses a new device at pack 2, where the dialog comes up on
            // Play.
            foreach (var button in new[] { "CancelButton", "LaterButton" })
            {
                var game = AtPack(2);
                game.Run("click PlayButton");
                // The choice is saved under de-DE and read back under en-US, so the stored delay
                // must survive the change of date and number formats.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                game.Run("click " + button);
                // The device's regional settings change before the next check.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                game.Run("click MenuButton");
                game.Run("click PackItem(Clone) 2");
                Assert.Contains("board:", game.Screen);
                Assert.DoesNotContain("RateAppDialog", game.Screen);
                // Only Cancel ends the question for good; Later just postpones it.
                Assert.Equal(button == "CancelButton", RateAppDialogController.IsRateAppShown);
            }
            // Later puts the question off by a day, with an hour's slack either way for the test's
            // own running time.
            Assert.InRange(RateAppDialogController.DelayRateAppDateTime, DateTime.UtcNow.AddHours(23), DateTime.UtcNow.AddHours(25));
            // Brings back the culture the test run started with, since CurrentCulture outlasts
            // this test.
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void BackClosesDialogsButTheRateOneThenWalksBackToQuit()
        {
            var game = AtPack(2);
            Settings(game);
            game.Run("back");
            Assert.DoesNotContain("SettingsDialog", game.Screen);

            game.Run("click PlayButton");
            // Back while the rate dialog is up must leave it open; only its own buttons close it.
            game.Run("back");
            Assert.Contains("RateAppDialog(Clone)/Content/Title", game.Screen);
            game.Run("click LaterButton");
            // After Later, each back goes one screen up: from the level to the pack list, then to
            // the main menu, and from there it quits the application.
            Assert.Contains("Canvas/SelectPack/Title: Packs", game.Run("back"));
            Assert.Contains("Canvas/MainMenu/PlayButton", game.Run("back"));
            Assert.Contains("log: Application: Quit", game.Run("back"));
        }

        [Fact]
        public void BackClosesOnlyTheNewestDialogAndLeavesFinishedLevelsSafely()
        {
            var game = new Game();
            Settings(game, "LanguageButton");
            // With the language list open over Settings, one back closes only the list and leaves
            // Settings showing.
            game.Run("back");
            Assert.DoesNotContain("SelectLanguageDialog", game.Screen);
            Assert.Contains("SettingsDialog(Clone)/Content/Title: Settings", game.Screen);
            game.Run("click CloseButton");

            game.Run("click PlayButton");
            game.Run("click OkButton");
            game.TraceWord(0, 0, 0);
            // That one word finishes this level. Back pressed during the progress animation must
            // not undo it, as a second later the Continue button is offered and leads to the next
            // board.
            game.Run("back");
            Assert.Contains("Game/GameProgress/ContinueButton/Label: Continue", game.Run("wait 1"));
            game.Run("click ContinueButton");
            Assert.Contains("  T- E- A-", game.Screen);

            game.Run("click MenuButton");
            game.Run("back");
            game.Run("click DailyLevelButton");
            game.Run("click OkButton");
            // CompleteLevel with pack -1 stops after the progress wait without clicking Continue,
            // so this back must take the player out of the finished daily level to the main menu
            // with no board left.
            game.CompleteLevel(-1, 0);
            Assert.Contains("Canvas/MainMenu/PlayButton", game.Run("back"));
            Assert.DoesNotContain("board:", game.Screen);
        }
    }
}
