/*
 * Links a social network account to the current session. It POSTs to "link/" plus the network's
 * StringValue with the stored session code and the network token. An error code of 0 calls the
 * success callback with no data and leaves SessionCode as it is. Any other code, a parse exception
 * or a transport failure calls the failure callback. The caller's onComplete runs after the result
 * callback on every path that ends normally.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils;
using SimpleJSON;

namespace Fillwords.Models.Server
{
    public class LinkRequest : BaseRequest
    {
        /// <summary>
        /// Constructor values are read only when SendRequest runs.
        /// </summary>
        private SocialNetwork _socialNetwork;
        private string _token;
        private Action _onSuccess;
        private Action _onFailure;

        public LinkRequest(SocialNetwork socialNetwork, string token, Action onSuccess, Action onFailure)
        {
            _socialNetwork = socialNetwork;
            _token = token;
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            var action = string.Format("link/{0}", _socialNetwork.StringValue());
            // Both parameters are taken at send time, with SessionCode read from PlayerSettings at
            // that moment.
            Singleton<ServerRequestManager>.Instance.DoRequest(action, "POST",
                                                               new Dictionary<string, string>
                                                               {
                                                                   {"scode", PlayerSettings.Instance.SessionCode},
                                                                   {"token", _token}
                                                               },
                                                               result =>
                                                               {
                                                                   var succeeded = false;
                                                                   try
                                                                   {
                                                                       var json = JSON.Parse(result);

                                                                       var errorCode = GetErrorCode(json);
                                                                       // GetErrorCode returns 0 when reading the code
                                                                       // throws, so such a reply also counts as linked.
                                                                       if (errorCode == 0)
                                                                       {
                                                                           // Set first so that exceptions from the callbacks
                                                                           // pass the catch filter untouched.
                                                                           succeeded = true;
                                                                           if (_onSuccess != null)
                                                                           {
                                                                               _onSuccess.Invoke();
                                                                           }

                                                                           if (onComplete != null)
                                                                           {
                                                                               onComplete.Invoke();
                                                                           }
                                                                       }
                                                                       else
                                                                       {
                                                                           // UserNotLinkedErrorCode also ends here as failure.
                                                                           if (_onFailure != null)
                                                                           {
                                                                               _onFailure.Invoke();
                                                                           }

                                                                           if (onComplete != null)
                                                                           {
                                                                               onComplete.Invoke();
                                                                           }
                                                                       }
                                                                   }
                                                                   catch (Exception) when (!succeeded)
                                                                   {
                                                                       // Reached for exceptions thrown before success was
                                                                       // set, such as a JSON parse failure.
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
        /// Cancelling calls only the failure callback; onComplete is not involved.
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
