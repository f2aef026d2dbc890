/*
 * Handles Facebook and Google Play sign-in, Facebook invites and friends' scores, and the Google
 * Play cloud save. Both logins end in SignIn, which sends the token to the server. If the server
 * returns a session, that profile's saved state is loaded; otherwise the account is linked to the
 * current profile. Either success path goes through OnSignedIn, which marks the network linked,
 * grants the one-time login bonus, updates the buttons and runs the caller's callback. The bonus
 * hints for logging in and for a first sent invite are each granted once, through flags in
 * PlayerSettings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using Fillword.Utils;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Models.Server;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace Fillwords.Controllers
{
    /// <summary>
    /// Facebook and Google Play sign-in. A signed-in account is linked to a server profile: an
    /// account already linked switches the game to its profile and pulls its saved state, a new one
    /// is linked to the current profile. Also loads Facebook friends for the progress arc, sends
    /// invites and writes the Google Play cloud save.
    /// </summary>
    public class SocialController : Singleton<SocialController>
    {
        /// <summary>
        /// The name of the single cloud save slot that SaveGame opens and overwrites.
        /// </summary>
        private static readonly string CloudSaveName = "GameState";
        /// <summary>
        /// user_friends is what lets LoadFriends read the friend list.
        /// </summary>
        private static readonly string[] FacebookReadPermissions = { "public_profile", "user_friends" };

        public GameObject facebookLoginButton;
        public GameObject googlePlayLoginButton;
        public GameObject inviteFriendsButton;

        private void Start()
        {
            FB.Init(() =>
            {
                // Friends are loaded on start only if the account was linked before and the
                // Facebook session is still valid.
                if (PlayerSettings.Instance.IsSocialNetworkLinked(SocialNetwork.Facebook) && FB.IsLoggedIn)
                {
                    LoadFriends();
                }
            });

            PlayGamesPlatform.Activate();
            // A linked player is signed in again silently, so that cloud saves keep working.
            if (PlayerSettings.Instance.IsSocialNetworkLinked(SocialNetwork.GooglePlay))
            {
                // true asks for a silent sign-in. The result is ignored, so a failure only leaves
                // SaveGame doing nothing.
                PlayGamesPlatform.Instance.Authenticate(success => { }, true);
            }

            // This runs before the async callbacks above finish, so the button states reflect only
            // the stored links.
            UpdateLoginButtonState();
        }

        public void OnFacebookLoginClick()
        {
            Singleton<SoundController>.Instance.PlayClickSound();

            FB.LogInWithReadPermissions(FacebookReadPermissions, result =>
            {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
                {
                    Debug.Log("SocialController: Facebook login failed: " + (result.Cancelled ? "cancelled" : result.Error));
                    return;
                }

                // The user id is read here because the callback runs only after the server sign-in
                // completes.
                var userId = result.AccessToken.UserId;
                SignIn(SocialNetwork.Facebook, result.AccessToken.TokenString, () =>
                {
                    Singleton<Analytics>.Instance.SetFacebookId(userId);
                    LoadFriends();
                });
            });
        }

        public void OnGooglePlayLoginClick()
        {
            Singleton<SoundController>.Instance.PlayClickSound();

            PlayGamesPlatform.Instance.Authenticate(success =>
            {
                // The server auth code is asked for only after a successful authentication, and an
                // empty code is treated the same as a failed sign-in.
                var serverAuthCode = success ? PlayGamesPlatform.Instance.GetServerAuthCode() : null;
                if (string.IsNullOrEmpty(serverAuthCode))
                {
                    Debug.Log("SocialController: Google Play sign-in failed");
                    return;
                }

                // There is no extra step after a Google Play sign-in; friends are loaded only for
                // Facebook.
                SignIn(SocialNetwork.GooglePlay, serverAuthCode, null);
            });
        }

        public void OnInviteFriendsClick()
        {
            Singleton<SoundController>.Instance.PlayClickSound();

            // With an existing session the invite is sent at once. Otherwise the user logs in
            // first, and the invite is sent only if that login succeeded. This login does not go
            // through SignIn, so it neither links the account nor grants the login bonus.
            if (FB.IsLoggedIn)
            {
                SendInvite();
                return;
            }

            FB.LogInWithReadPermissions(FacebookReadPermissions, result =>
            {
                if (FB.IsLoggedIn)
                {
                    SendInvite();
                }
            });
        }

        public void UpdateLoginButtonState()
        {
            var isFacebookLinked = PlayerSettings.Instance.IsSocialNetworkLinked(SocialNetwork.Facebook);
            // The invite button shows only once Facebook is linked, the opposite of the Facebook
            // login button.
            SetButtonActive(facebookLoginButton, !isFacebookLinked);
            SetButtonActive(googlePlayLoginButton, !PlayerSettings.Instance.IsSocialNetworkLinked(SocialNetwork.GooglePlay));
            SetButtonActive(inviteFriendsButton, isFacebookLinked);
        }

        /// <summary>
        /// Writes the current game state to the Google Play cloud save; does nothing while not
        /// signed in to Google Play.
        /// </summary>
        public void SaveGame()
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                return;
            }

            // The state is serialized before the save opens, so the cloud gets the state as it was
            // at this call.
            var data = Encoding.UTF8.GetBytes(new GameState().GetParametersString());
            var savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // Conflicts between devices are resolved by keeping the copy with the longest
            // playtime.
            savedGameClient.OpenWithAutomaticConflictResolution(CloudSaveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    Debug.Log("SocialController: cloud save not opened: " + status);
                    return;
                }

                savedGameClient.CommitUpdate(metadata, new SavedGameMetadataUpdate.Builder().Build(), data, (commitStatus, savedMetadata) =>
                {
                    if (commitStatus != SavedGameRequestStatus.Success)
                    {
                        Debug.Log("SocialController: cloud save not written: " + commitStatus);
                    }
                });
            });
        }

        private void SignIn(SocialNetwork socialNetwork, string token, Action onSignedIn)
        {
            // Both paths of the server reply share these callbacks, so OnSignedIn runs once per
            // successful sign-in, whichever path was taken.
            Action onSuccess = () => OnSignedIn(socialNetwork, onSignedIn);
            Action onFailure = () => Debug.Log("SocialController: sign-in with " + socialNetwork + " failed");

            Singleton<ServerRequestManager>.Instance.SendRequest(new AuthRequest(socialNetwork, token, session =>
            {
                if (session != null)
                {
                    // The account has a profile already: the game now uses it and takes its state.
                    // That profile had its login bonus when the account was linked.
                    PlayerSettings.Instance.IsReceiveSocialLoginBonus = true;
                    PlayerSettings.Instance.LoadAndRestorePlayerSettings(onSuccess, onFailure);
                }
                else
                {
                    // With no session the account has no profile yet, so it is linked to the
                    // current one. The bonus flag is left as it is here, so OnSignedIn may grant
                    // the bonus.
                    Singleton<ServerRequestManager>.Instance.SendRequest(new LinkRequest(socialNetwork, token, onSuccess, onFailure));
                }
            }, onFailure));
        }

        private void OnSignedIn(SocialNetwork socialNetwork, Action onSignedIn)
        {
            Debug.Log("SocialController: signed in with " + socialNetwork);
            // The network is marked linked before the bonus check, so UpdateLoginButtonState below
            // hides its login button.
            PlayerSettings.Instance.SetSocialNetworkLinked(socialNetwork, true);

            if (!PlayerSettings.Instance.IsReceiveSocialLoginBonus)
            {
                // The flag is set before granting, so the bonus is given at most once per profile.
                PlayerSettings.Instance.IsReceiveSocialLoginBonus = true;
                GiveBonusHints(Consts.SocialLoginBonusHintsCount, "social_login");
            }

            UpdateLoginButtonState();

            if (onSignedIn != null)
            {
                onSignedIn();
            }
        }

        private void SendInvite()
        {
            var text = LocalizedStringHelper.Instance.LocalizedString("Social.InviteFriends");
            // The localized text serves as both the message and the title of the request dialog.
            FB.AppRequest(text, null, null, null, null, string.Empty, text, result =>
            {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                {
                    Debug.Log("SocialController: invite not sent: " + (result.Cancelled ? "cancelled" : result.Error));
                    return;
                }

                // Only the first sent invite pays a bonus; later invites are just sent.
                if (!PlayerSettings.Instance.IsReceiveSocialInviteFriendsBonus)
                {
                    PlayerSettings.Instance.IsReceiveSocialInviteFriendsBonus = true;
                    GiveBonusHints(Consts.SocialInviteFriendsBonusHintsCount, "social_invite");
                }
            });
        }

        private void GiveBonusHints(int hintsCount, string itemId)
        {
            // The hints are added, then every visible counter is refreshed before the dialog shows
            // the amount.
            PlayerSettings.Instance.HintsAmount += hintsCount;
            PurchasesController.UpdateAllHintsAmountText();
            Singleton<DialogsManager>.Instance.ShowReceiveHintsDialog(hintsCount);
            // itemId here is only the analytics source tag, social_login or social_invite.
            Singleton<Analytics>.Instance.TrackHintsAmountChanges(true, hintsCount, "reward", itemId);
        }

        /// <summary>
        /// Asks the server for the scores of the Facebook friends who play; they replace the arc's
        /// players (bots included) unless none of them plays.
        /// </summary>
        private void LoadFriends()
        {
            // The limit caps the friend list on the Graph API side, and the Count check below caps
            // it again locally.
            FB.API("/me/friends?fields=id&limit=" + Consts.ScoreListRequestMaxFriendsCount, HttpMethod.GET, result =>
            {
                var friendIds = new List<string>();
                object data = null;
                if (string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null)
                {
                    result.ResultDictionary.TryGetValue("data", out data);
                }

                // data is expected to be a list of dictionaries, each with an id. Anything else is
                // skipped rather than failing.
                var friends = data as IEnumerable<object>;
                if (friends != null)
                {
                    foreach (var friend in friends)
                    {
                        var friendInfo = friend as IDictionary<string, object>;
                        object id;
                        if (friendIds.Count < Consts.ScoreListRequestMaxFriendsCount && friendInfo != null && friendInfo.TryGetValue("id", out id) && id != null)
                        {
                            friendIds.Add(id.ToString());
                        }
                    }
                }

                // With no ids no server request is sent, so the stored friends list is kept.
                if (friendIds.Count == 0)
                {
                    Debug.Log("SocialController: no Facebook friends loaded" + (string.IsNullOrEmpty(result.Error) ? string.Empty : ": " + result.Error));
                    return;
                }

                Singleton<ServerRequestManager>.Instance.SendRequest(new ScoreListRequest(SocialNetwork.Facebook, friendIds, playerInfos =>
                {
                    // An empty answer also keeps the previous FriendsInfoList.
                    if (playerInfos.Count == 0)
                    {
                        return;
                    }

                    PlayerSettings.Instance.FriendsInfoList = playerInfos;
                    // The arc is redrawn only while the main menu is active.
                    if (Singleton<MainMenuController>.Instance.gameObject.activeSelf)
                    {
                        Singleton<MainMenuController>.Instance.gameProgressArcView.UpdatePlayerInfos();
                    }
                }, () => Debug.Log("SocialController: friends' scores not loaded")));
            });
        }

        private static void SetButtonActive(GameObject button, bool isActive)
        {
            // Buttons left unassigned in the scene are skipped.
            if (button != null)
            {
                button.SetActive(isActive);
            }
        }
    }
}
