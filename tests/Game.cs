using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook.Unity;
using FillwordsPlayer;
using FillwordsServer;
using GooglePlayGames;
using Unity.Notifications.Android;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fillwords.Tests
{
    /// <summary>
    /// A device running the game: its own data folder, the scene that the player builds, and
    /// the server stand-in shared by all tests. Every command checks that nothing threw.
    /// </summary>
    public sealed class Game
    {
        public static readonly GameServer Server = StartServer();

        /// <summary>A loopback address where nothing listens: the server is down.</summary>
        public const string NoServer = "http://127.0.0.1:9/api";

        public Player Player { get; private set; }
        public string DataPath { get; private set; }
        public string Screen { get; private set; }
        public string Log { get; private set; } = string.Empty;

        /// <summary>A new device; beforeStart runs once its data folder is set, before the scene loads.</summary>
        public Game(string serverUri = null, string dataPath = null, Action beforeStart = null)
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("fillwords").FullName;
            Environment.SetEnvironmentVariable("FILLWORDS_DATA", DataPath);
            Environment.SetEnvironmentVariable("FILLWORDS_SERVER", serverUri ?? Server.BaseUri);
            PlayerLoop.Reset();
            if (dataPath == null)
            {
                FB.LogOut();
                PlayGamesPlatform.Instance.SignOut();
                PlayGamesPlatform.Cloud.Clear();
                AndroidNotificationCenter.CancelAllScheduledNotifications();
            }
            UnityEngine.Random.InitState(7);
            beforeStart?.Invoke();
            Start();
        }

        /// <summary>Quits and starts the game again on the same device.</summary>
        public void Restart()
        {
            PlayerPrefs.Save();
            Start();
        }

        public string Run(string command)
        {
            Screen = Player.Run(command);
            Log += Screen;
            Assert.Empty(PlayerLoop.Exceptions);
            return Screen;
        }

        /// <summary>Traces a word of a level of the level file: its cells as "R,C".</summary>
        public string TraceWord(int pack, int level, int word, string locale = "en")
        {
            return Run("trace " + Words(pack, level, locale)[word]);
        }

        /// <summary>Finds every word of the level, waits for the progress animation and continues.</summary>
        public void CompleteLevel(int pack, int level, string locale = "en")
        {
            for (var i = 0; i < Words(pack, level, locale).Count; i++)
            {
                TraceWord(pack, level, i, locale);
            }
            Run("wait 4");
            if (pack >= 0)
            {
                Run("click ContinueButton");
            }
        }

        public static List<string> Words(int pack, int level, string locale = "en")
        {
            var levels = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", locale + ".json"))).RootElement;
            var data = pack < 0 ? levels.GetProperty("daily")[level] : levels.GetProperty("packs")[pack][level];
            var size = (int)Math.Sqrt(data.GetProperty("characters").GetString().Length);
            return data.GetProperty("words").EnumerateArray()
                .Select(word => string.Join(" ", word.EnumerateArray().Select(cell => cell.GetInt32() / size + "," + cell.GetInt32() % size)))
                .ToList();
        }

        private void Start()
        {
            PlayerLoop.Reset();
            UnityEngine.Debug.TakeMessages();
            Player = new Player();
            Screen = Player.Screen();
            Log = Screen;
            Assert.Empty(PlayerLoop.Exceptions);
        }

        private static GameServer StartServer()
        {
            var server = new GameServer(0);
            server.Start();
            return server;
        }
    }
}
