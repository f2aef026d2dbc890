/*
 * Drives the game through scripted commands (clicks, traces, waits and hint presses) and checks
 * the rendered screen text and saved player settings while levels are played. Most tests start on
 * the first level through a shared helper. Board lines print each cell's letter followed by '-'
 * while it is unfound, and by the found word's index once it is traced (T0 E0 A0). Level one hides
 * WORD on a 2×2 board. Level two is a 3×3 board whose rows read TEA, ATE and CUP.
 */
using System.IO;
using Fillwords.Controllers;
using Fillwords.Models;
using Xunit;

namespace Fillwords.Tests
{
    public class PlayLevelTests
    {
        /// <summary>
        /// Opens the first level from the main menu. Its tutorial dialog is still up, so callers
        /// click OkButton before they trace anything.
        /// </summary>
        private static Game StartFirstLevel()
        {
            var game = new Game();
            game.Run("click PlayButton");
            return game;
        }

        [Fact]
        public void FirstLevelShowsTheTutorialAndTracingItsWordCompletesIt()
        {
            var game = StartFirstLevel();
            // The first level opens with its tutorial dialog over a 2×2 board whose cells are all
            // still unfound.
            Assert.Contains("TutorialInfoDialog(Clone)/Content/Message: This board hides a single word", game.Screen);
            Assert.Contains("  W- O-\n  D- R-", game.Screen);

            // Closing the tutorial brings up the hand cursor, and the completed word below removes
            // it again.
            game.Run("click OkButton");
            Assert.Contains("Game/BoardView/TutorialCursor/Hand", game.Screen);

            game.TraceWord(0, 0, 0);
            Assert.Contains("Game/GameProgress/CongratsText:", game.Screen);
            Assert.DoesNotContain("TutorialCursor/Hand", game.Screen);

            // The congratulations appear at once, but pack progress and the Continue button only
            // appear after the wait. One of the pack's two levels solved gives 50%.
            game.Run("wait 3");
            Assert.Contains("Game/GameProgress/PackProgress/Percent: 50%", game.Screen);
            Assert.Contains("Game/GameProgress/ContinueButton/Label: Continue", game.Screen);

            // Continue loads level two's 3×3 board.
            game.Run("click ContinueButton");
            Assert.Contains("  T- E- A-\n  A- T- E-\n  C- U- P-", game.Screen);
        }

        [Fact]
        public void WrongTriesShowTheirWarningsAndTheHintCursor()
        {
            var game = StartFirstLevel();
            game.Run("click OkButton");
            // Level one is solved first, so the checks below run on level two's 3×3 board.
            game.CompleteLevel(0, 0);

            // Cells 0,0 1,0 2,0 read T, A, C. The first wrong try gives no dialog, only the select
            // sound at pitch 1.1, and repeating the same try brings up the warning.
            game.Run("trace 0,0 1,0 2,0");
            Assert.DoesNotContain("InfoDialog", game.Screen);
            Assert.Equal(1.1f, SoundController.Instance.selectCharacterAudioSource.pitch, 3);
            game.Run("trace 0,0 1,0 2,0");
            Assert.Contains("InfoDialog(Clone)/Content/Message: The word TAC is not hidden on this board.", game.Screen);
            game.Run("click OkButton");

            // A two-letter path first shows the hint cursor, then shows nothing, and on the third
            // try gives the minimum-length warning.
            game.Run("trace 0,0 0,1");
            Assert.Contains("HintTutorialCursor/Hand", game.Screen);
            game.Run("trace 0,0 0,1");
            Assert.DoesNotContain("InfoDialog", game.Screen);
            game.Run("trace 0,0 0,1");
            Assert.Contains("InfoDialog(Clone)/Content/Message: Words have at least 3 letters.", game.Screen);
            game.Run("click OkButton");

            // Cells 1,1 1,2 0,2 spell TEA, a real word, but not on the cells where it is hidden.
            // It is refused and the board stays unmarked.
            game.Run("trace 1,1 1,2 0,2");
            Assert.Contains("Message: TEA is one of the words, but it is hidden on other cells.", game.Screen);
            Assert.Contains("  T- E- A-\n  A- T- E-", game.Screen);
        }

        [Fact]
        public void EachHintRevealsALetterAndTheClickAfterTheLastFindsTheWord()
        {
            var game = StartFirstLevel();
            game.Run("click OkButton");
            // Each press reveals the next letter of the word and costs one hint, taking the badge
            // from 10 to 9.
            game.Run("click HintButton");
            Assert.Contains("HintWord/HintCharacter(Clone)/Character: W\n", game.Screen);
            Assert.Contains("HintButton/Badge/Count: 9", game.Screen);

            game.Run("click HintButton");
            game.Run("click HintButton");
            game.Run("click HintButton");
            Assert.Contains("Character: W\nCanvas/Game/HintWord/HintCharacter(Clone)/Character: O\n"
                + "Canvas/Game/HintWord/HintCharacter(Clone)/Character: R\nCanvas/Game/HintWord/HintCharacter(Clone)/Character: D\n", game.Screen);
            Assert.Contains("  W- O-\n  D- R-", game.Screen);

            // With all four letters revealed, a fifth press finds the word itself and completes
            // the level. Five presses leave 10 − 5 = 5 hints.
            game.Run("click HintButton");
            Assert.Contains("Game/GameProgress/CongratsText:", game.Screen);
            Assert.Equal(5, PlayerSettings.Instance.HintsAmount);
        }

        [Fact]
        public void MenuButtonLeavesTheLevelForThePackList()
        {
            var game = StartFirstLevel();
            game.Run("click OkButton");
            game.Run("click MenuButton");
            Assert.Contains("Canvas/SelectPack/Title: Packs", game.Screen);
            Assert.DoesNotContain("board:", game.Screen);
        }

        [Fact]
        public void StartingAgainRestoresFoundWordsAndRevealedLetters()
        {
            var game = StartFirstLevel();
            game.Run("click OkButton");
            game.CompleteLevel(0, 0);
            game.TraceWord(0, 1, 0);
            game.Run("click HintButton");
            game.Run("click HintButton");

            // Restart keeps the saved data, so reopening level two shows TEA found as word 0 and
            // the two letters already revealed by the hints.
            game.Restart();
            game.Run("click PlayButton");
            Assert.Contains("  T0 E0 A0\n  A- T- E-", game.Screen);
            Assert.Contains("HintCharacter(Clone)/Character: A\nCanvas/Game/HintWord/HintCharacter(Clone)/Character: T\n", game.Screen);
        }

        [Fact]
        public void LastLevelOfAPackSwitchesToTheNextPack()
        {
            var game = StartFirstLevel();
            game.Run("click OkButton");
            game.CompleteLevel(0, 0);
            // Level two holds three words, and tracing all of them finishes the second and last
            // level of the first pack.
            for (var i = 0; i < 3; i++)
            {
                game.TraceWord(0, 1, i);
            }
            Assert.Contains("PackProgress/FullView/Title: First Steps", game.Screen);

            // After the wait the pack view switches to the next pack, and Continue opens its first
            // level with its own tutorial. The unlocked pack id rises to 1.
            game.Run("wait 4");
            Assert.Contains("PackProgress/FullView/Title: Warm-Up", game.Screen);
            game.Run("click ContinueButton");
            Assert.Contains("TutorialInfoDialog(Clone)/Content/Message: This board hides two words.", game.Screen);
            Assert.Equal(1, PlayerSettings.Instance.UnlockedPackId);
        }

        [Fact]
        public void ReachingTheBonusTargetAwardsHints()
        {
            // The hook runs before the game starts, so the bonus target is 24 words with only 2
            // still to find.
            var game = new Game(beforeStart: () =>
            {
                PlayerSettings.Instance.BonusHintsAimWordsAmount = 24;
                PlayerSettings.Instance.BonusHintsRemainWordsAmount = 2;
            });
            game.Run("click PlayButton");
            game.Run("click OkButton");
            Assert.Contains("BonusHintsButton/Info: Words left: 2", game.Screen);
            // Level one's single word leaves 1 to go. The next word reaches the target and gives
            // +2, leaving 10 + 2 = 12 hints.
            game.CompleteLevel(0, 0);
            Assert.Contains("BonusHintsButton/Info: Words left: 1", game.Screen);

            game.TraceWord(0, 1, 0);
            Assert.Contains("BonusHintsInfoDialog(Clone)/Content/DoneMessage: You found 24 words!", game.Screen);
            Assert.Contains("BonusHintsInfoDialog(Clone)/Content/HintsAmount: Bonus hints: +2", game.Screen);
            Assert.Equal(12, PlayerSettings.Instance.HintsAmount);
        }

        [Fact]
        public void AskFriendsWritesTheScreenshotAndSharesIt()
        {
            var game = StartFirstLevel();
            // The share button saves a screenshot under the game's data path and starts an Android
            // share intent, whose text and call are read from the screen log.
            game.Run("click AskFriendsButton");
            var png = File.ReadAllBytes(Path.Combine(game.DataPath, "share_screenshot.png"));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
            Assert.Contains("EXTRA_TEXT, Can you help me find the words in this puzzle? https://", game.Screen);
            Assert.Contains("log: Android: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)", game.Screen);
        }
    }
}
