/*
 * Exercises Facebook and Google Play sign-in, friend pins on the progress arc, invite bonuses and
 * cloud saves. Signed-in users, friend lists and tokens come from FILLWORDS_* environment
 * variables. Every test runs its body through Test so that these are cleared afterwards, and uses
 * fresh ids so its accounts differ from other tests'. Signing in links the account to the server
 * session, gives a one-time +10 hint bonus, and can bring back the progress saved for that
 * account.
 */
using System;
using System.Linq;
using System.Text;
using Facebook.Unity;
using Fillwords.Models;
using Fillwords.Models.Server;
using Fillwords.Views;
using GooglePlayGames;
using Xunit;

namespace Fillwords.Tests
{
    public class SocialTests
    {
        /// <summary>
        /// Dialog text of the +10 hint bonus, given for the first link and for the first invite
        /// that goes through.
        /// </summary>
        private const string Bonus = "ReceiveHintsDialog(Clone)/Content/Message: You received hints: +10";

        /// <summary>
        /// A fresh 32-hex-digit id, so each test signs in to new accounts.
        /// </summary>
        private static string Id() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// Sets the users, the friend list and the tokens. A null argument removes its variable, so
        /// Env() clears all five.
        /// </summary>
        private static void Env(string fb = null, string friends = null, string gp = null, string fbToken = null, string gpToken = null)
        {
            Environment.SetEnvironmentVariable("FILLWORDS_FB_USER", fb);
            Environment.SetEnvironmentVariable("FILLWORDS_FB_FRIENDS", friends);
            Environment.SetEnvironmentVariable("FILLWORDS_FB_TOKEN", fbToken);
            Environment.SetEnvironmentVariable("FILLWORDS_GP_USER", gp);
            Environment.SetEnvironmentVariable("FILLWORDS_GP_TOKEN", gpToken);
        }

        /// <summary>
        /// Clears the variables even when an assertion throws, so the next test starts with none
        /// set.
        /// </summary>
        private static void Test(Action body)
        {
            try { body(); } finally { Env(); }
        }

        /// <summary>
        /// Signs in with the given button and dismisses the bonus dialog.
        /// </summary>
        private static Game SignedIn(string button)
        {
            var game = new Game();
            game.Run("click " + button);
            game.Run("click OkButton");
            return game;
        }

        /// <summary>
        /// Completes the first count levels of pack 0, which raises the score by count.
        /// </summary>
        private static void PlayLevels(Game game, int count)
        {
            game.Run("click PlayButton");
            game.Run("click OkButton");
            for (var i = 0; i < count; i++)
            {
                game.CompleteLevel(0, i);
            }
        }

        /// <summary>
        /// Avatar sprite names of the arc's pins in screen order. A friend's pin shows their id
        /// followed by /picture, and the player's own pin shows PlayerAvatar.
        /// </summary>
        private static string[] Pins(Game game) =>
            game.Player.FindAll<PlayerProfilePinView>("PlayerPin(Clone)").Select(p => p.avatarImage.sprite.name).ToArray();

        /// <summary>
        /// The Google Play cloud save stored under GameState, read as text.
        /// </summary>
        private static string Cloud() => Encoding.UTF8.GetString(PlayGamesPlatform.Cloud["GameState"]);

        [Fact]
        public void FacebookSignInLinksGivesTheBonusOnceAndHidesTheButton() => Test(() =>
        {
            Env(fb: Id());
            var game = new Game();
            // Linking gives +10 on top of the initial 10 and swaps the login button for the invite
            // button.
            game.Run("click FacebookLoginButton");
            Assert.Contains(Bonus, game.Screen);
            Assert.Contains("MainMenu/HintsAmount: Hints: 20", game.Screen);
            Assert.DoesNotContain("FacebookLoginButton", game.Screen);
            Assert.Contains("MainMenu/InviteFriendsButton/Label: Invite friends", game.Screen);
            Assert.Contains("log: SocialController: no Facebook friends loaded", game.Screen);

            game.Run("click OkButton");
            game.Restart();
            Assert.DoesNotContain("FacebookLoginButton", game.Screen);
            // The Facebook link survives the restart. Adding Google Play gives no second bonus and
            // hides the last login button.
            Env(gp: Id());
            game.Run("click GooglePlayLoginButton");
            Assert.Contains("log: SocialController: signed in with GooglePlay", game.Screen);
            Assert.DoesNotContain("ReceiveHintsDialog", game.Screen);
            Assert.Contains("Hints: 20", game.Screen);
            Assert.DoesNotContain("LoginButton", game.Screen);
        });

        [Fact]
        public void AFriendSeesTheFirstPersonOnTheArcWithTheirScore() => Test(() =>
        {
            string first = Id(), second = Id();
            Env(fb: first);
            // The first player reaches score 2 and is then listed as the second player's friend.
            PlayLevels(SignedIn("FacebookLoginButton"), 2);

            Env(fb: second, friends: first);
            var game = new Game();
            game.Run("click FacebookLoginButton");
            // The friend's pin comes before the player's own. With two levels a pack, score 2
            // places it in pack 1, so it takes that pack's color.
            Assert.Equal(new[] { first + "/picture", "PlayerAvatar" }, Pins(game));
            var pin = game.Player.FindAll<PlayerProfilePinView>("PlayerPin(Clone)").First();
            Assert.Equal(PacksInfo.Instance.packColors[1], pin.pinImage.color);
        });

        [Fact]
        public void OnANewDeviceSignInBringsBackProgressAndHints() => Test(() =>
        {
            Env(fb: Id());
            // The first device ends with one level done and 19 hints.
            var first = SignedIn("FacebookLoginButton");
            PlayLevels(first, 1);
            first.Run("click HintButton");
            var session = PlayerSettings.Instance.SessionCode;

            // A second device starts unlinked with 10 hints. Signing in to the same account adopts
            // that account's session and state instead of giving the bonus.
            var game = new Game();
            Assert.Contains("Hints: 10", game.Screen);
            game.Run("click FacebookLoginButton");
            Assert.Equal(session, PlayerSettings.Instance.SessionCode);
            Assert.Contains("MainMenu/HintsAmount: Hints: 19", game.Screen);
            Assert.Contains("MainMenu/PackProgress/Percent: 50%", game.Screen);
            Assert.DoesNotContain("ReceiveHintsDialog", game.Screen);
            Assert.DoesNotContain("FacebookLoginButton", game.Screen);
            game.Run("click PacksButton");
            Assert.Contains("Content/Title: First Steps\nCanvas/SelectPack/Content/PackItem(Clone)/Content/Levels: 1/2", game.Screen);
        });

        [Fact]
        public void GooglePlaySignInLinksAndEverySyncWritesTheCloudSave() => Test(() =>
        {
            Env(gp: Id());
            var game = new Game();
            // The sign-in bonus reaches the cloud save at once. Google Play alone shows no invite
            // button.
            game.Run("click GooglePlayLoginButton");
            Assert.Contains(Bonus, game.Screen);
            Assert.DoesNotContain("GooglePlayLoginButton", game.Screen);
            Assert.Contains("FacebookLoginButton", game.Screen);
            Assert.DoesNotContain("InviteFriendsButton", game.Screen);
            Assert.Equal("h;20;na;0;en;0;ru;0;de;0;fr;0;es;0;pt;0", Cloud());

            // After sign-out, the restart signs in silently, and finishing a level updates the
            // cloud copy to en 1.
            PlayGamesPlatform.Instance.SignOut();
            game.Restart();
            Assert.Contains("GooglePlay: Authenticate(silent=True) user", game.Screen);
            PlayLevels(game, 1);
            Assert.StartsWith("h;20;na;0;en;1;", Cloud());
        });

        [Fact]
        public void TheInviteBonusIsGivenOnce() => Test(() =>
        {
            Env(fb: Id(), friends: Id());
            var game = SignedIn("FacebookLoginButton");
            // A first invite with a friend gives +10, taking 20 to 30. A second invite sends the
            // request but gives no bonus.
            game.Run("click InviteFriendsButton");
            Assert.Contains(Bonus, game.Screen);
            Assert.Contains("Hints: 30", game.Screen);
            game.Run("click OkButton");
            game.Run("click InviteFriendsButton");
            Assert.Matches("Facebook: AppRequest\\(.*\\) request \\d+ to", game.Screen);
            Assert.DoesNotContain("ReceiveHintsDialog", game.Screen);
            Assert.Contains("Hints: 30", game.Screen);
        });

        /// <summary>
        /// Tries both sign-ins and checks that each expected failure was logged and nothing
        /// changed. There are still 10 hints and both buttons, and neither the invite button nor
        /// the bonus dialog appears anywhere in the log.
        /// </summary>
        private static void SignInChangesNothing(Game game, params string[] failures)
        {
            game.Run("click FacebookLoginButton");
            game.Run("click GooglePlayLoginButton");
            Assert.All(failures, failure => Assert.Contains("log: SocialController: " + failure + "\n", game.Log));
            Assert.Contains("MainMenu/HintsAmount: Hints: 10", game.Screen);
            Assert.Contains("FacebookLoginButton", game.Screen);
            Assert.Contains("GooglePlayLoginButton", game.Screen);
            Assert.DoesNotContain("InviteFriendsButton", game.Log);
            Assert.DoesNotContain("ReceiveHintsDialog", game.Log);
        }

        [Fact]
        public void RefusedSignInOrAStoppedServerChangesNothing() => Test(() =>
        {
            // With no users set, both logins are refused. With users set but no server, the server
            // step fails.
            SignInChangesNothing(new Game(), "Facebook login failed: cancelled", "Google Play sign-in failed");
            Env(fb: Id(), gp: Id());
            SignInChangesNothing(new Game(Game.NoServer), "sign-in with Facebook failed", "sign-in with GooglePlay failed");
        });

        [Fact]
        public void AnAuthOrLinkErrorFromTheServerChangesNothing() => Test(() =>
        {
            // Tokens marked :no-account fail the server sign-in, and so does linking to a session
            // the server doesn't know.
            Env(fb: Id(), gp: Id(), fbToken: ":no-account", gpToken: ":no-account");
            SignInChangesNothing(new Game(), "sign-in with Facebook failed", "sign-in with GooglePlay failed");
            Env(fb: Id(), gp: Id());
            SignInChangesNothing(new Game(beforeStart: () => PlayerSettings.Instance.SessionCode = "lost-session"),
                "sign-in with Facebook failed", "sign-in with GooglePlay failed");
        });

        [Fact]
        public void FriendsShowOnceTheyPlayAndAreReloadedAtStart() => Test(() =>
        {
            string first = Id(), second = Id();
            // Signing in before the friend has an account puts a bot in the first pin.
            Env(fb: second, friends: first);
            var game = SignedIn("FacebookLoginButton");
            Assert.StartsWith("BotAvatar", Pins(game)[0]);

            // The friend signs in and is logged out. Then the second player's game restarts from
            // its data path, Init restores that login, and the reloaded friend list now shows the
            // first player.
            Env(fb: first);
            SignedIn("FacebookLoginButton");
            FB.LogOut();
            Env(fb: second, friends: first);
            game = new Game(dataPath: game.DataPath);
            Assert.Contains("Facebook: Init() restored login of " + second, game.Screen);
            Assert.Equal(new[] { first + "/picture", "PlayerAvatar" }, Pins(game));
        });

        [Fact]
        public void InviteSignsInFirstAndACancelledInviteGivesNoBonus() => Test(() =>
        {
            // The flag marks Facebook as linked but no user is set, so invite does nothing.
            var game = new Game(beforeStart: () => PlayerSettings.Instance.SetSocialNetworkLinked(SocialNetwork.Facebook, true));
            game.Run("click InviteFriendsButton");
            Assert.DoesNotContain("AppRequest", game.Screen);

            var user = Id();
            // With a user set, invite signs in first. With no friends set, the request is
            // cancelled and hints stay 10.
            Env(fb: user);
            game.Run("click InviteFriendsButton");
            Assert.Contains("user " + user + "\nlog: Facebook: AppRequest(Invite friends, Invite friends) cancelled", game.Screen);
            Assert.Contains("Hints: 10", game.Screen);

            // With a friend set, the invite goes through and gives the bonus.
            FB.LogOut();
            Env(fb: user, friends: Id());
            game.Run("click InviteFriendsButton");
            Assert.Contains(Bonus, game.Screen);
            Assert.Contains("Hints: 20", game.Screen);
        });

        [Fact]
        public void SigningIntoAnAccountKeepsNewerProgressOfThisDevice() => Test(() =>
        {
            // The account is created with no progress. Another device then reaches score 2 before
            // signing in, and its newer progress is kept rather than the account's.
            Env(fb: Id());
            SignedIn("FacebookLoginButton");
            var game = new Game();
            PlayLevels(game, 2);
            game.Run("click MenuButton");
            game.Run("click BackButton");
            game.Run("click FacebookLoginButton");
            Assert.Contains("log: SocialController: signed in with Facebook", game.Screen);
            game.Run("click PacksButton");
            Assert.Contains("Content/Title: First Steps\nCanvas/SelectPack/Content/PackItem(Clone)/Content/Levels: 2/2", game.Screen);
        });
    }
}
