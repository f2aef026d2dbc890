/*
 * Exchanges a social network token for a server session. It sends a GET to "oauth/" plus the
 * network's StringValue with the token, and when the reply carries a session string it stores that
 * in PlayerSettings.SessionCode before calling the success callback. A reply with error code
 * UserNotLinkedErrorCode counts as success with a null session. An empty session, a parse error or
 * a transport failure calls the failure callback. The caller's onComplete runs after the result
 * callback on every path where the callbacks throw no exception.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils;
using SimpleJSON;

namespace Fillwords.Models.Server
{
    public class AuthRequest : BaseRequest
    {
        /// <summary>
        /// Captured at construction and read only when SendRequest runs.
        /// </summary>
        private SocialNetwork _socialNetwork;
        private string _token;
        private Action<string> _onSuccess;
        private Action _onFailure;

        public AuthRequest(SocialNetwork socialNetwork, string token, Action<string> onSuccess, Action onFailure)
        {
            _socialNetwork = socialNetwork;
            _token = token;
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            var action = string.Format("oauth/{0}", _socialNetwork.StringValue());
            Singleton<ServerRequestManager>.Instance.DoRequest(action, "GET",
                                                               new Dictionary<string, string>
                                                               {
                                                                   {"token", _token}
                                                               },
                                                               result =>
                                                               {
                                                                   // Set just before the success callbacks run, so the
                                                                   // exception filter below lets exceptions thrown by
                                                                   // _onSuccess or onComplete escape instead of also
                                                                   // reporting failure.
                                                                   var succeeded = false;
                                                                   try
                                                                   {
                                                                       var json = JSON.Parse(result);

                                                                       var errorCode = GetErrorCode(json);
                                                                       // Checked before the session, so this case reports
                                                                       // success with no session present and leaves the
                                                                       // stored SessionCode unchanged.
                                                                       if (errorCode == UserNotLinkedErrorCode)
                                                                       {
                                                                           succeeded = true;
                                                                           if (_onSuccess != null)
                                                                           {
                                                                               _onSuccess.Invoke(null);
                                                                           }

                                                                           if (onComplete != null)
                                                                           {
                                                                               onComplete.Invoke();
                                                                           }

                                                                           return;
                                                                       }

                                                                       // The check below treats a null or empty session as
                                                                       // failure.
                                                                       string session = json["response"].Value;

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

                                                                       // Stored before _onSuccess runs, so the callback and
                                                                       // later requests already see the new session.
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
                                                                       // Reached only for exceptions thrown before
                                                                       // succeeded was set, such as while parsing the
                                                                       // reply.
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
        /// Cancelling reports failure but does not call onComplete, which this method does not
        /// receive.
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
