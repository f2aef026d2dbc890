// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi,
// GooglePlayGames.BasicApi.SavedGame): nothing goes to the network and no UI is shown; callbacks run
// at once and every call is logged. Authenticate signs in the account named by FILLWORDS_GP_USER
// (unset or empty: the sign-in fails), and GetServerAuthCode then gives FILLWORDS_GP_TOKEN (default
// "<user id>:gp-token"); both are read at each Authenticate. Saved games are kept in memory, in
// PlayGamesPlatform.Cloud (saved game name to the last committed bytes).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>Saved games of the stand-in: name to the last committed bytes.</summary>
        public static readonly Dictionary<string, byte[]> Cloud = new Dictionary<string, byte[]>();

        private static PlayGamesPlatform _instance;

        private readonly ISavedGameClient _savedGameClient = new SavedGameClient();
        private string _userId;
        private string _serverAuthCode;

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        public ISavedGameClient SavedGame
        {
            get { return _savedGameClient; }
        }

        public static PlayGamesPlatform Activate()
        {
            Debug.Log("GooglePlay: Activate()");
            return Instance;
        }

        /// <summary>A silent sign-in behaves the same: the stand-in shows no UI either way.</summary>
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            var userId = Environment.GetEnvironmentVariable("FILLWORDS_GP_USER");
            if (string.IsNullOrEmpty(userId))
            {
                _userId = null;
                _serverAuthCode = null;
            }
            else
            {
                var token = Environment.GetEnvironmentVariable("FILLWORDS_GP_TOKEN");
                _userId = userId;
                _serverAuthCode = string.IsNullOrEmpty(token) ? userId + ":gp-token" : token;
            }
            Debug.Log("GooglePlay: Authenticate(silent=" + silent + ") " + (_userId != null ? "user " + _userId : "failed"));
            if (callback != null)
            {
                callback(_userId != null);
            }
        }

        public bool IsAuthenticated()
        {
            return _userId != null;
        }

        /// <summary>The server auth code of the signed-in account; null when not signed in.</summary>
        public string GetServerAuthCode()
        {
            Debug.Log("GooglePlay: GetServerAuthCode() " + (_serverAuthCode ?? "not signed in"));
            return _serverAuthCode;
        }

        public void SignOut()
        {
            Debug.Log("GooglePlay: SignOut()");
            _userId = null;
            _serverAuthCode = null;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged,
        UseManual,
        UseLastKnownGood,
        UseMostRecentlySaved
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
                                                 Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                          Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public bool IsOpen { get; set; }

        public string Filename { get; set; }
    }

    internal class SavedGameClient : ISavedGameClient
    {
        /// <summary>
        /// source and resolutionStrategy are only logged: with one in-memory copy per name there is
        /// no cache to pick against and no conflict to resolve, whatever is passed.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
                                                        Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var status = !PlayGamesPlatform.Instance.IsAuthenticated() ? SavedGameRequestStatus.AuthenticationError
                : string.IsNullOrEmpty(filename) ? SavedGameRequestStatus.BadInputError
                : SavedGameRequestStatus.Success;
            Debug.Log("GooglePlay: OpenWithAutomaticConflictResolution(" + filename + ", " + source + ", " + resolutionStrategy + ") " + status);
            callback(status, status == SavedGameRequestStatus.Success ? new SavedGameMetadata { IsOpen = true, Filename = filename } : null);
        }

        /// <summary>
        /// updateForMetadata is ignored, unlike the plugin, which applies the description, played
        /// time and cover image it carries; the Builder here has no setters, so it carries nothing.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                                 Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var status = !PlayGamesPlatform.Instance.IsAuthenticated() ? SavedGameRequestStatus.AuthenticationError
                : metadata == null || !metadata.IsOpen || updatedBinaryData == null ? SavedGameRequestStatus.BadInputError
                : SavedGameRequestStatus.Success;
            if (status == SavedGameRequestStatus.Success)
            {
                PlayGamesPlatform.Cloud[metadata.Filename] = (byte[])updatedBinaryData.Clone();
                // As in the plugin, opened metadata serves a single commit.
                var opened = metadata as SavedGameMetadata;
                if (opened != null)
                {
                    opened.IsOpen = false;
                }
            }
            Debug.Log("GooglePlay: CommitUpdate(" + (metadata != null ? metadata.Filename : "null") + ", "
                      + (updatedBinaryData != null ? updatedBinaryData.Length : 0) + " bytes) " + status);
            callback(status, status == SavedGameRequestStatus.Success ? new SavedGameMetadata { IsOpen = false, Filename = metadata.Filename } : null);
        }
    }
}
