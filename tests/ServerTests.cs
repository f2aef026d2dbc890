/*
 * End-to-end checks against a running game server: creating a profile and its session, sending
 * scores and showing level statistics, pulling and pushing the saved state, restoring a newer
 * state at start, and how the request queue handles failures. Helpers call the server's HTTP API
 * directly to read or overwrite a session's data and to count players. The game sends its own
 * requests through ServerRequestManager. State strings hold hints (h), then pairs for na and each
 * locale, and their version decides which side wins.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using Fillwords.Models;
using Fillwords.Models.Server;
using Xunit;

namespace Fillwords.Tests
{
    public class ServerTests
    {
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Tail of a state string with zero for na and for every locale, as a profile with no
        /// progress saves it.
        /// </summary>
        private const string Rest = ";na;0;en;0;ru;0;de;0;fr;0;es;0;pt;0";

        /// <summary>
        /// Builds the action URI under the server base. It GETs when no form is given and otherwise
        /// POSTs the form URL-encoded, blocking on the result and parsing the JSON reply.
        /// </summary>
        private static JsonElement Ask(string action, string query, Dictionary<string, string> form = null)
        {
            var uri = Game.Server.BaseUri + "/v1.0/YOUR_GAME_ID/" + action + "/?" + query;
            var answer = form == null ? Http.GetStringAsync(uri).Result
                : Http.PostAsync(uri, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            return JsonDocument.Parse(answer).RootElement;
        }

        /// <summary>
        /// The session's saved state string, read from the response field.
        /// </summary>
        private static string Data(string session) => Ask("data", "scode=" + session).GetProperty("response").GetString();

        private static void Save(string session, string data) => Ask("data", "", new() { ["scode"] = session, ["data"] = data });

        /// <summary>
        /// Number of English players whose score is at least minScore.
        /// </summary>
        private static int Count(int minScore) => Ask("en/score_count", "min_score=" + minScore).GetProperty("response").GetInt32();

        private static void Send(BaseRequest request) => ServerRequestManager.Instance.SendRequest(request);

        /// <summary>
        /// Starts a game against the given server and goes past level one's tutorial.
        /// </summary>
        private static Game InLevel(string server = null)
        {
            var game = new Game(server);
            game.Run("click PlayButton");
            game.Run("click OkButton");
            return game;
        }

        [Fact]
        public void FirstRequestCreatesAProfileAndStoresItsSession()
        {
            var game = new Game();
            // Starting the game is enough to create a profile. The session is set at once, and the
            // server holds an empty state for it.
            var session = PlayerSettings.Instance.SessionCode;
            Assert.NotEmpty(session);
            Assert.Equal("", Data(session));

            // A restart reuses the stored session rather than creating another one.
            game.Restart();
            Assert.Equal(session, PlayerSettings.Instance.SessionCode);
        }

        [Fact]
        public void CompletedLevelSendsTheScoreAndTheNextLevelShowsWhoGotFurther()
        {
            // Players who had reached score 2 before this run. If that were 5, level two shows 5,
            // finishing it makes 6, and a fresh profile's level two then shows 6.
            var before = Count(2);
            var game = InLevel();
            game.CompleteLevel(0, 0);
            Assert.Contains("Game/StatisticText: Players who solved this level: " + before + "\n", game.Screen);
            game.CompleteLevel(0, 1);
            Assert.Equal(before + 1, Count(2));

            game = InLevel();
            game.CompleteLevel(0, 0);
            Assert.Contains("Game/StatisticText: Players who solved this level: " + (before + 1) + "\n", game.Screen);
        }

        [Fact]
        public void AHintChangePullsTheStateThenPushesIt()
        {
            var game = InLevel();
            var session = PlayerSettings.Instance.SessionCode;
            // Using a hint pushes the state: 10 − 1 = 9 hints and no progress.
            game.Run("click HintButton");
            Assert.Equal("h;9" + Rest, Data(session));

            // The server copy now has version 1 (ru 1) against the local 0, so the next hint press
            // pulls it first. The badge shows 30, and the server keeps the saved string.
            Save(session, "h;30;na;0;en;0;ru;1;de;0;fr;0;es;0;pt;0");
            game.Run("click HintButton");
            Assert.Contains("HintButton/Badge/Count: 30", game.Screen);
            Assert.Equal("h;30;na;0;en;0;ru;1;de;0;fr;0;es;0;pt;0", Data(session));
        }

        [Fact]
        public void ANewerStateSavedByAnotherDeviceIsRestoredAtTheNextStart()
        {
            var game = new Game();
            var session = PlayerSettings.Instance.SessionCode;
            // A second device shares the session and holds 25 hints. Its progress of en 9 and ru 2
            // is pushed once the wait lets the request run.
            var other = new Game(beforeStart: () =>
            {
                PlayerSettings.Instance.SessionCode = session;
                PlayerSettings.Instance.UpdateHints(25);
            });
            PlayerSettings.Instance.UpdateProgress(9, "en");
            PlayerSettings.Instance.UpdateProgress(2, "ru");
            Send(new SetDataRequest(new GameState(), null, null));
            other.Run("wait 1");

            // Reopening the first device's data restores the newer state. With two levels a pack,
            // score 9 is pack 4, level 1, so that pack is half done.
            game = new Game(dataPath: game.DataPath);
            Assert.Contains("MainMenu/PackProgress/Percent: 50%", game.Screen);
            Assert.Contains("MainMenu/HintsAmount: Hints: 25", game.Screen);
            Assert.Equal(2, PlayerSettings.Instance.CurrentScore("ru"));
            game.Run("click PlayButton");
            Assert.Contains("NewProgressionEvent(Start, level, pack_4, level_1)", game.Screen);
            Assert.Contains("HintButton/Badge/Count: 25", game.Screen);

            // A finished game comes back as the last pack with all its levels done.
            Save(session, "h;25;na;0;en;26;ru;2;de;0;fr;0;es;0;pt;0");
            game = new Game(beforeStart: () => PlayerSettings.Instance.SessionCode = session);
            game.Run("click PacksButton");
            // Score 26 fills 13 packs of two levels, each listed as 2/2, and Play still opens a
            // board.
            Assert.Equal(13, Regex.Matches(game.Screen, "Levels: 2/2").Count);
            game.Run("click BackButton");
            Assert.Contains("  E- T- Y- R- K-", game.Run("click PlayButton"));

            // A restore while English is shown drops the board saved in Russian, where the
            // restored level is another one.
            game = new Game();
            session = PlayerSettings.Instance.SessionCode;
            // In Russian, pack 0 is finished and a word is found on pack 1, level 0, which leaves
            // that board saved.
            foreach (var click in new[] { "SettingsButton", "LanguageButton", "ru", "CloseButton", "PlayButton", "OkButton" })
            {
                game.Run("click " + click);
            }
            game.CompleteLevel(0, 0, "ru");
            game.CompleteLevel(0, 1, "ru");
            game.Run("click OkButton");
            game.TraceWord(1, 0, 0, "ru");
            foreach (var click in new[] { "MenuButton", "BackButton", "SettingsButton", "LanguageButton", "en", "CloseButton" })
            {
                game.Run("click " + click);
            }
            // Russian 3 outranks the local 2 and points at pack 1, level 1. The board saved for
            // level 0 is not applied, so no letter on the new board carries a found-word index.
            Save(session, "h;10;na;0;en;0;ru;3;de;0;fr;0;es;0;pt;0");
            game.Restart();
            foreach (var click in new[] { "SettingsButton", "LanguageButton", "ru", "CloseButton", "PlayButton" })
            {
                game.Run("click " + click);
            }
            Assert.Contains("NewProgressionEvent(Start, level, pack_1, level_1)", game.Screen);
            Assert.DoesNotMatch(@"\p{L}\d", game.Screen.Substring(game.Screen.IndexOf("board:")));
        }

        [Fact]
        public void ACorruptOrNotNewerServerStateChangesNothing()
        {
            var game = InLevel();
            game.CompleteLevel(0, 0);
            var session = PlayerSettings.Instance.SessionCode;
            // The first string is corrupt. The second has version 1 (na is not counted), equal to
            // the local version after level one. Neither may change the hints, the scores or the
            // ads flag.
            foreach (var data in new[] { "h;50;ru;9;en;x", "h;50;na;1;en;0;ru;1" })
            {
                Save(session, data);
                game.Restart();
                Assert.Contains("MainMenu/HintsAmount: Hints: 10", game.Screen);
                Assert.Equal(1, PlayerSettings.Instance.CurrentScore("en"));
                Assert.Equal(0, PlayerSettings.Instance.CurrentScore("ru"));
                Assert.False(PlayerSettings.Instance.NoAds);
            }
        }

        [Fact]
        public void AStatePulledWhileTheMenuIsUpRefreshesIt()
        {
            var game = new Game();
            // The local hint count is changed after the save, so seeing 25 on the menu shows that
            // the pulled state was applied. Score 9 draws pack 4 half done.
            Save(PlayerSettings.Instance.SessionCode, "h;25;na;0;en;9;ru;0;de;0;fr;0;es;0;pt;0");
            PlayerSettings.Instance.HintsAmount = 11;
            game.Run("wait 1");
            Assert.Contains("MainMenu/GameProgressArc/PackLogo(Clone)/Title: Puzzle Solver", game.Screen);
            Assert.Contains("MainMenu/PackProgress/Percent: 50%", game.Screen);
            Assert.Contains("MainMenu/HintsAmount: Hints: 25", game.Screen);
        }

        [Fact]
        public void WithoutTheServerTheGamePlaysOnWithNoStatistic()
        {
            // Without a server the session stays empty and no statistic line appears, yet hints
            // still work: level two reveals T.
            var game = InLevel(Game.NoServer);
            Assert.DoesNotContain("StatisticText", game.Screen);
            game.CompleteLevel(0, 0);
            game.Run("click HintButton");
            Assert.Contains("HintWord/HintCharacter(Clone)/Character: T\n", game.Screen);
            Assert.DoesNotContain("StatisticText", game.Screen);
            Assert.Equal("", PlayerSettings.Instance.SessionCode);
        }

        [Fact]
        public void AnUnknownSessionsRequestsFail()
        {
            // A session the server doesn't know makes every request below call its failure
            // callback, in the order sent, and the session is not replaced.
            var game = new Game(beforeStart: () => PlayerSettings.Instance.SessionCode = "unknown");
            Assert.Contains("MainMenu/PlayButton/Label: Play", game.Screen);
            var log = "";
            Send(new DataRequest(_ => log += "data ", () => log += "no-data "));
            Send(new SetDataRequest(new GameState(), () => log += "set ", () => log += "no-set "));
            Send(new SetScoreRequest(() => log += "score ", () => log += "no-score "));
            game.Run("wait 1");
            Assert.Equal("no-data no-set no-score ", log);
            Assert.Equal("unknown", PlayerSettings.Instance.SessionCode);
        }

        [Fact]
        public void TheQueueIsCancelledBehindAFailedCreationAndKeepsOneWaitingRequestOfAType()
        {
            // Creating the session fails, so both waiting requests fail together and a single
            // failure is logged.
            var game = new Game(Game.NoServer);
            var log = "";
            Send(new DataRequest(_ => log += "data ", () => log += "no-data "));
            Send(new SetScoreRequest(() => log += "score ", () => log += "no-score "));
            game.Run("wait 1");
            Assert.Equal("no-data no-score ", log);
            Assert.Single(Regex.Matches(game.Screen, "onFailure"));

            // With the server set, the next creation succeeds. The two data requests wait behind
            // it and only the later one is kept, so 1 fails and 2 succeeds. The set-data requests
            // are sent with a session in place, and both succeed.
            Environment.SetEnvironmentVariable("FILLWORDS_SERVER", Game.Server.BaseUri);
            log = "";
            Send(new DataRequest(_ => log += "1 ", () => log += "no-1 "));
            Send(new DataRequest(_ => log += "2 ", () => log += "no-2 "));
            game.Run("wait 1");
            Send(new SetDataRequest(new GameState(), () => log += "3 ", () => log += "no-3 "));
            Send(new SetDataRequest(new GameState(), () => log += "4 ", () => log += "no-4 "));
            game.Run("wait 1");
            Assert.Equal("no-1 2 3 4 ", log);
            Assert.NotEmpty(PlayerSettings.Instance.SessionCode);
        }
    }
}
