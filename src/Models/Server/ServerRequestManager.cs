/*
 * Runs every HTTP call to the game server and serializes session requests through a queue.
 * Requests that are not session requests are sent at once. Session requests are appended, and only
 * the head of the queue is in flight; the next one starts when the head calls its completion
 * action. While the player is not authorized, a CreateProfileRequest is queued ahead of the new
 * request. If that request completes without authorizing the player, every queued request is
 * cancelled. DoRequest runs each call as a coroutine and reports the response body or a failure
 * through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Fillwords.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Fillwords.Models.Server
{
    public class ServerRequestManager : Singleton<ServerRequestManager>
    {
        /// <summary>
        /// Index 0 is the request now in flight, and the rest wait their turn.
        /// </summary>
        private List<BaseRequest> _sessionRequestsQueue = new List<BaseRequest>();

        // The environment variable FILLWORDS_SERVER points the game at another server.
        private static string ServerUri => Environment.GetEnvironmentVariable("FILLWORDS_SERVER") ?? "http://accounts.belreza.com:8080/api";
        private static readonly string Version = "v1.0";
        private static readonly string GameId = "YOUR_GAME_ID";

        public ServerRequestManager()
        {

        }

        public void SendRequest(BaseRequest request)
        {
            if (!request.IsSessionRequest())
            {
                request.SendRequest(null);
                return;
            }
            if (request.SingleInstance())
                RemoveRequestsByType(request.GetType());
            // This is checked before anything is added, so only a call that finds the queue idle
            // starts it; otherwise OnRequestComplete picks the new entries up later.
            var wasEmpty = (_sessionRequestsQueue.Count == 0);
            if (!PlayerSettings.Instance.IsAuthorized && !IsRequestsQueueContainRequestType(typeof(CreateProfileRequest)))
                _sessionRequestsQueue.Add(new CreateProfileRequest(null, null));
            _sessionRequestsQueue.Add(request);
            if (wasEmpty)
                SendNextRequest();
        }

        #region requests queue

        private void RemoveRequestsByType(Type requestType)
        {
            // The loop stops at index 1, so the in-flight head is never cancelled or removed. Each
            // removed request gets CancelRequest, which in the shown requests calls its failure
            // callback.
            for (int i = _sessionRequestsQueue.Count - 1; i >= 1; --i)
            {
                if (_sessionRequestsQueue[i].GetType() == requestType)
                {
                    _sessionRequestsQueue[i].CancelRequest();
                    _sessionRequestsQueue.RemoveAt(i);
                }
            }
        }

        private bool IsRequestsQueueContainRequestType(Type requestType)
        {
            for (int i = 0; i < _sessionRequestsQueue.Count; ++i)
            {
                if (_sessionRequestsQueue[i].GetType() == requestType)
                    return true;
            }
            return false;
        }

        private void SendNextRequest()
        {
            if (_sessionRequestsQueue.Count == 0)
                return;
            _sessionRequestsQueue[0].SendRequest(() => { OnRequestComplete(); });
        }

        private void OnRequestComplete()
        {
            if (_sessionRequestsQueue.Count == 0)
                return;
            var request = _sessionRequestsQueue[0];
            _sessionRequestsQueue.RemoveAt(0);

            // If the profile request left the player unauthorized, the waiting requests are failed
            // through CancelRequest and dropped rather than sent.
            if (request.GetType() == typeof(CreateProfileRequest) && !PlayerSettings.Instance.IsAuthorized)
            {
                for (int i = 0; i < _sessionRequestsQueue.Count; ++i)
                {
                    _sessionRequestsQueue[i].CancelRequest();
                }
                _sessionRequestsQueue.Clear();
            }

            if (_sessionRequestsQueue.Count > 0)
                SendNextRequest();
        }

        #endregion

        public void DoRequest(string action, string method, Dictionary<string, string> parameters, Action<string> onSuccess, Action onFailure)
        {
            StartCoroutine(HttpRequest(action, method, parameters, onSuccess, onFailure));
        }

        private IEnumerator HttpRequest(string action, string method, Dictionary<string, string> parameters, Action<string> onSuccess, Action onFailure)
        {
            if (parameters == null)
                parameters = new Dictionary<string, string>();

            // Every call goes to base/version/game id/action with a trailing slash, and the action
            // may itself contain slashes, as in a locale-prefixed score path.
            var uri = string.Format("{0}/{1}/{2}/{3}/", ServerUri, Version, GameId, action);
            UnityWebRequest www;
            if ("POST".Equals(method))
            {
                www = UnityWebRequest.Post(uri, parameters);
            }
            else
            {
                var stringBuilder = new StringBuilder();
                foreach (var parameter in parameters)
                {
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Append("&");
                    }
                    // An empty key marks a prebuilt query fragment, which is added without
                    // escaping. Other pairs are escaped, so {min_score: 5} yields ?min_score=5.
                    if (string.IsNullOrEmpty(parameter.Key))
                    {
                        stringBuilder.Append(parameter.Value);
                    }
                    else
                    {
                        stringBuilder.Append(WWW.EscapeURL(parameter.Key)).Append("=").Append(WWW.EscapeURL(parameter.Value));
                    }
                }
                uri = uri + (stringBuilder.Length == 0 ? string.Empty : "?" + stringBuilder);
                www = UnityWebRequest.Get(uri);
            }

            if (www == null)
            {
                if (onFailure != null)
                    onFailure();
                yield break;
            }

            // The coroutine resumes here when the request finishes; this method sets no timeout.
            yield return www.Send();

            if ((www.isError))
            {
                Debug.Log("onFailure: " + www.error);
                if (onFailure != null)
                    onFailure();
            }
            else
            {
                if (onSuccess != null)
                    onSuccess(www.downloadHandler.text);
            }
            // The request is disposed only after the callback has read the body.
            www.Dispose();
        }
    }
}
