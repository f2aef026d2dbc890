/*
 * Checks model rules in isolation: word paths on the first board, the mapping between a total
 * score and a pack and level, parsing of saved state strings, salted storage of the hint count,
 * unlocked progress that only rises, and player info descriptions. Most tests build the models
 * directly. The path test needs a started game to get real board cells.
 */
using System;
using System.Linq;
using System.Text;
using Fillwords.Models;
using UnityEngine;
using Xunit;

namespace Fillwords.Tests
{
    /// <summary>The model rules that the jobs rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void WordPathTakesAdjacentCellsCutsAtAReturnAndListsItsCellsSorted()
        {
            var game = new Game(Game.NoServer);
            game.Run("click PlayButton");
            // Cells are keyed by letter. The first board holds w, o, d, r as cells 0 to 3 in row
            // order, with w and o on the top row.
            var cells = game.Player.BoardCells().ToDictionary(cell => cell.Character);
            var path = new WordPath(2);

            Assert.True(path.AddCharacterCell(cells["w"]));
            // r sits diagonally from w and is refused. Tracing w, o, r, d visits cells 0, 1, 3, 2,
            // yet they are listed sorted as 0;1;2;3.
            Assert.False(path.AddCharacterCell(cells["r"]));
            foreach (var character in new[] { "o", "r", "d" })
            {
                Assert.True(path.AddCharacterCell(cells[character]));
            }
            Assert.Equal("word", path.Word);
            Assert.Equal("0;1;2;3", path.PathToString());

            // Adding o, which is already on the path, cuts the path back to it instead of failing.
            Assert.True(path.AddCharacterCell(cells["o"]));
            Assert.Equal("wo", path.Word);
            Assert.Equal("0;1", path.PathToString());
        }

        [Fact]
        public void PacksInfoTurnsScoresIntoPackAndLevelAndBack()
        {
            var packsInfo = new GameObject("PacksInfo").AddComponent<PacksInfo>();
            packsInfo.packLevelsCount = new[] { 10, 20 };

            // With 10 and 20 levels, score 15 is the 10 levels of pack 0 plus level 5 of pack 1.
            // Score 30 is past every level, so x is -1, yet (1, 20) still maps back to 30.
            Assert.Equal(new IntVector2(0, 9), packsInfo.ScoreToLevelInfo(9));
            Assert.Equal(new IntVector2(1, 0), packsInfo.ScoreToLevelInfo(10));
            Assert.Equal(new IntVector2(1, 5), packsInfo.ScoreToLevelInfo(15));
            Assert.Equal(-1, packsInfo.ScoreToLevelInfo(30).x);
            Assert.Equal(15, packsInfo.LevelInfoToScore(new IntVector2(1, 5)));
            Assert.Equal(30, packsInfo.LevelInfoToScore(new IntVector2(1, 20)));
            Assert.Equal(30, packsInfo.TotalScore());
        }

        [Fact]
        public void GameStateReadsPairsAndCountsOnlyLocalesInItsVersion()
        {
            // The version sums only the locale counts: en 3 + ru 4 = 7, leaving out h and na. An
            // odd number of fields gives 0 and a non-number gives -1, and both keep no parameters.
            var state = new GameState("h;50;na;1;en;3;ru;4");
            Assert.Equal(7, state.Version);
            Assert.Equal("h;50;na;1;en;3;ru;4", state.GetParametersString());

            var odd = new GameState("h;50;en");
            Assert.Equal(0, odd.Version);
            Assert.Equal(string.Empty, odd.GetParametersString());

            var bad = new GameState("en;3;ru;x");
            Assert.Equal(-1, bad.Version);
            Assert.Equal(string.Empty, bad.GetParametersString());
        }

        [Fact]
        public void HintsReadBackThroughTheirSaltedFormAndUnlockedProgressOnlyRises()
        {
            new Game(Game.NoServer);
            var settings = PlayerSettings.Instance;
            Assert.Equal(Fillword.Utils.Consts.InitHintAmount, settings.HintsAmount);
            // The stored string differs from the plain count, yet it reads back as 7. A value
            // encoded with another salt reads as 0.
            settings.UpdateHints(7);
            Assert.NotEqual("7", PlayerPrefs.GetString("_HintsAmount"));
            Assert.Equal(7, settings.HintsAmount);
            PlayerPrefs.SetString("_HintsAmount", Convert.ToBase64String(Encoding.UTF8.GetBytes("WRONG_SALT7")));
            Assert.Equal(0, settings.HintsAmount);

            // Lower values are ignored, both for the unlocked pack and for a pack's unlocked
            // level.
            settings.UnlockedPackId = 3;
            settings.UnlockedPackId = 1;
            Assert.Equal(3, settings.UnlockedPackId);
            settings.SetUnlockedLevelId(3, 1);
            settings.SetUnlockedLevelId(3, 0);
            Assert.Equal(1, settings.UnlockedLevelId(3));
        }

        [Fact]
        public void PlayerInfoRoundTripsAndABadDescriptionLosesItsId()
        {
            var info = new PlayerInfo(new PlayerInfo("friend", 12, true, 80).Description());
            Assert.Equal(("friend", 12, true, 80), (info.id, info.score, info.isBot, info.speed));

            // A description with only three fields still fills in the score and the flag, but
            // leaves the id null.
            var bad = new PlayerInfo("friend 5 True");
            Assert.Null(bad.id);
            Assert.Equal((5, true), (bad.score, bad.isBot));
        }
    }
}
