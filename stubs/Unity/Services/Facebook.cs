// Stand-in for the Facebook SDK for Unity (Facebook.Unity): nothing goes to the network and no
// dialog is shown; callbacks run at once and every call is logged. The account that signs in comes
// from environment variables read at each login: FILLWORDS_FB_USER (user id; unset or empty: the
// login is cancelled), FILLWORDS_FB_TOKEN (access token, default "<user id>:fb-token") and
// FILLWORDS_FB_FRIENDS (comma-separated friend ids). As the SDK does, the login is kept between
// launches (in FacebookLogin.txt beside PlayerPrefs) and restored by FB.Init; FB.LogOut forgets it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>The signed-in user's token; null while logged out.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>
        /// This token has no expiry time or permission list, unlike the SDK's AccessToken, so a
        /// login here never lapses.
        /// </summary>
        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
    }

    public static class FB
    {
        private static List<string> _friends = new List<string>();
        private static int _lastRequestId = 1000;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        private static string LoginFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "FacebookLogin.txt"); }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (!IsLoggedIn && File.Exists(LoginFilePath))
            {
                var lines = File.ReadAllLines(LoginFilePath);
                if (lines.Length >= 2)
                {
                    SetLogin(lines[0], lines[1]);
                }
            }
            Debug.Log("Facebook: Init() " + (IsLoggedIn ? "restored login of " + AccessToken.CurrentAccessToken.UserId : "not logged in"));
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new Result();
            // The requested permissions are only logged, not granted or checked, whereas the SDK
            // asks the user for them.
            var userId = Environment.GetEnvironmentVariable("FILLWORDS_FB_USER");
            if (!IsInitialized)
            {
                result.Error = "FB.Init() has not been called";
            }
            else if (string.IsNullOrEmpty(userId))
            {
                result.Cancelled = true;
            }
            else
            {
                var token = Environment.GetEnvironmentVariable("FILLWORDS_FB_TOKEN");
                SetLogin(userId, string.IsNullOrEmpty(token) ? userId + ":fb-token" : token);
                File.WriteAllLines(LoginFilePath, new[] { userId, AccessToken.CurrentAccessToken.TokenString });
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            Debug.Log("Facebook: LogInWithReadPermissions(" + string.Join(",", permissions ?? new string[0]) + ") "
                      + (result.AccessToken != null ? "user " + result.AccessToken.UserId : result.Cancelled ? "cancelled" : "error: " + result.Error));
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            Debug.Log("Facebook: LogOut()");
            AccessToken.CurrentAccessToken = null;
            _friends = new List<string>();
            File.Delete(LoginFilePath);
        }

        /// <summary>
        /// Answers "me/friends" (the friends' ids, as the Graph API's "data" list; needs a login)
        /// and "{id}/picture" (a blank 50x50 texture); any other query gets an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            // Anything after '?' is dropped, so query parameters such as a picture's type, width
            // or height, which the Graph API honours, have no effect here.
            var path = query.Split('?')[0].Trim('/');
            if (!IsInitialized)
            {
                result.Error = "FB.Init() has not been called";
            }
            else if (method == HttpMethod.GET && path == "me/friends")
            {
                if (IsLoggedIn)
                {
                    var data = new List<object>();
                    foreach (var id in _friends)
                    {
                        // Each entry carries only "id", whereas the Graph API also returns each
                        // friend's "name" by default.
                        data.Add(new Dictionary<string, object> { { "id", id } });
                    }
                    result.ResultDictionary = new Dictionary<string, object> { { "data", data } };
                }
                else
                {
                    result.Error = "An active access token must be used to query information about the current user.";
                }
            }
            else if (method == HttpMethod.GET && path.EndsWith("/picture") && path.Length > "/picture".Length)
            {
                result.Texture = new Texture2D(50, 50, TextureFormat.RGB24, false) { name = path };
            }
            else
            {
                result.Error = "Unsupported request: " + method + " " + query;
            }
            Debug.Log("Facebook: API(" + query + ", " + method + ") "
                      + (result.Error != null ? "error: " + result.Error : result.Texture != null ? "picture" : "friends " + string.Join(",", _friends)));
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// The request goes to "to" when given, else to every friend not in excludeIds (at most
        /// maxRecipients); with nobody to send to, the dialog counts as cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
                                      IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "",
                                      string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // The filters and data arguments are ignored, and the title is only logged, whereas
            // the SDK passes them to its request dialog.
            var result = new Result();
            var recipients = new List<string>(to ?? _friends);
            if (to == null && excludeIds != null)
            {
                var excluded = new List<string>(excludeIds);
                recipients.RemoveAll(excluded.Contains);
            }
            if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
            {
                recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
            }
            if (!IsInitialized)
            {
                result.Error = "FB.Init() has not been called";
            }
            else if (!IsLoggedIn)
            {
                result.Error = "The user is not logged in";
            }
            else if (recipients.Count == 0)
            {
                result.Cancelled = true;
            }
            else
            {
                result.RequestID = (++_lastRequestId).ToString();
                result.To = recipients;
            }
            Debug.Log("Facebook: AppRequest(" + message + ", " + title + ") "
                      + (result.RequestID != null ? "request " + result.RequestID + " to " + string.Join(",", recipients) : result.Cancelled ? "cancelled" : "error: " + result.Error));
            if (callback != null)
            {
                callback(result);
            }
        }

        private static void SetLogin(string userId, string token)
        {
            AccessToken.CurrentAccessToken = new AccessToken(token, userId);
            _friends = new List<string>();
            foreach (var id in (Environment.GetEnvironmentVariable("FILLWORDS_FB_FRIENDS") ?? string.Empty).Split(','))
            {
                if (id.Trim().Length > 0 && !_friends.Contains(id.Trim()))
                {
                    _friends.Add(id.Trim());
                }
            }
        }
    }
}
