/*
 * Asks the server to create a profile by POSTing to "create" with the Unity platform name. It
 * stores the returned session string in PlayerSettings.SessionCode and passes it to the success
 * callback. Unlike the other requests, it checks no error code; success depends only on whether
 * "response" holds a non-empty string. Parse errors and transport failure call the failure
 * callback, and the caller's onComplete follows the result callback on each path that ends
 * normally.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils;
using SimpleJSON;
using UnityEngine;

namespace Fillwords.Models.Server
{
    public class CreateProfileRequest : BaseRequest
    {
        private Action<string> _onSuccess;
        private Action _onFailure;

        public CreateProfileRequest(Action<string> onSuccess, Action onFailure)
        {
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            // Application.platform.ToString() sends the RuntimePlatform enum name, such as Android
            // or IPhonePlayer.
            Singleton<ServerRequestManager>.Instance.DoRequest("create", "POST",
                                                              new Dictionary<string, string>
                                                              {
                                                                  {"platform", Application.platform.ToString()}
                                                              },
                                                              result =>
                                                              {
                                                                  // Becomes true only once success is certain, so the
                                                                  // filter on the catch below does not turn an
                                                                  // exception from _onSuccess or onComplete into a
                                                                  // second, failure report.
                                                                  var succeeded = false;
                                                                  try
                                                                  {
                                                                      var json = JSON.Parse(result);

                                                                      string session = json["response"].Value;

                                                                      // Any reply without a non-empty session string ends
                                                                      // here as failure, whatever else it holds.
                                                                      if (string.IsNullOrEmpty(session))
                                                                      {
                                                                          if (_onFailure != null)
                                                                          {
                                                                              _onFailure.Invoke();
                                                                          }

                                                                          if (onComplete != null)
                                                                          {
                                                                              onComplete.Invoke();
                                                                          }

                                                                          return;
                                                                      }

                                                                      // Written before _onSuccess runs, so the callback
                                                                      // can already send requests that use the session.
                                                                      PlayerSettings.Instance.SessionCode = session;

                                                                      succeeded = true;
                                                                      if (_onSuccess != null)
                                                                      {
                                                                          _onSuccess.Invoke(session);
                                                                      }

                                                                      if (onComplete != null)
                                                                      {
                                                                          onComplete.Invoke();
                                                                      }
                                                                  }
                                                                  catch (Exception) when (!succeeded)
                                                                  {
                                                                      // Covers exceptions from JSON.Parse or from reading
                                                                      // the reply before success was set.
                                                                      if (_onFailure != null)
                                                                      {
                                                                          _onFailure.Invoke();
                                                                      }

                                                                      if (onComplete != null)
                                                                      {
                                                                          onComplete.Invoke();
                                                                      }
                                                                  }
                                                              },
                                                              () =>
                                                              {
                                                                  // Called by DoRequest when the request itself fails.
                                                                  if (_onFailure != null)
                                                                  {
                                                                      _onFailure.Invoke();
                                                                  }

                                                                  if (onComplete != null)
                                                                  {
                                                                      onComplete.Invoke();
                                                                  }
                                                              });
        }

        /// <summary>
        /// Reports failure only; onComplete is not part of cancellation.
        /// </summary>
        public override void CancelRequest()
        {
            if (_onFailure != null)
            {
                _onFailure.Invoke();
            }
        }
    }
}
