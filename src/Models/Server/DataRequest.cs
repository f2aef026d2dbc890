/*
 * Downloads the saved game state. It GETs "data" with the current session code as scode, and when
 * the reply has no error code it wraps the "response" string in a GameState for the success
 * callback. Any non-zero error code, a parse exception or a transport failure goes to the failure
 * callback instead. PlayerSettings.LoadAndRestorePlayerSettings sends this request and hands the
 * result to RestorePlayerSettings. The caller's onComplete runs after either callback on paths
 * that end normally.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils;
using SimpleJSON;

namespace Fillwords.Models.Server
{
    public class DataRequest : BaseRequest
    {
        private Action<GameState> _onSuccess;
        private Action _onFailure;

        public DataRequest(Action<GameState> onSuccess, Action onFailure)
        {
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            // SessionCode is read when the request is sent, not when it is created, so a session
            // stored in between is the one used.
            Singleton<ServerRequestManager>.Instance.DoRequest("data", "GET",
                                                               new Dictionary<string, string>
                                                               {
                                                                   {"scode", PlayerSettings.Instance.SessionCode}
                                                               },
                                                               result =>
                                                               {
                                                                   var succeeded = false;
                                                                   try
                                                                   {
                                                                       var json = JSON.Parse(result);

                                                                       var errorCode = GetErrorCode(json);
                                                                       // Every non-zero code is a failure here, including
                                                                       // UserNotLinkedErrorCode, which AuthRequest treats
                                                                       // as success.
                                                                       if (errorCode != 0)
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

                                                                       // Set before the GameState is built, so an exception
                                                                       // from building it or from the callbacks escapes the
                                                                       // filtered catch instead of reporting failure.
                                                                       succeeded = true;
                                                                       if (_onSuccess != null)
                                                                       {
                                                                           // The "response" string is handed to GameState,
                                                                           // which reads a corrupt one as version -1.
                                                                           _onSuccess.Invoke(new GameState(json["response"].Value));
                                                                       }

                                                                       if (onComplete != null)
                                                                       {
                                                                           onComplete.Invoke();
                                                                       }
                                                                   }
                                                                   catch (Exception) when (!succeeded)
                                                                   {
                                                                       // Handles exceptions raised before success was set,
                                                                       // such as from JSON.Parse.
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
        /// Reports failure without calling onComplete.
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
