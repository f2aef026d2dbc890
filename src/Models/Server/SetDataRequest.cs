/*
 * Uploads the serialized game state to the server as a POST to the data action, along with the
 * player's session code. Both values are read when the request is sent, not when it is built, so a
 * queued request uses what is current at that moment. A zero error code calls the success
 * callback. Anything else, including a parse error or a transport failure, calls the failure
 * callback, and the completion action that advances ServerRequestManager's queue runs on each of
 * these paths.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace Fillwords.Models.Server
{
    public class SetDataRequest : BaseRequest
    {
        private Action _onSuccess;
        private Action _onFailure;

        private GameState _gameState;

        public SetDataRequest(GameState gameState, Action onSuccess, Action onFailure)
        {
            _gameState = gameState;

            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            ServerRequestManager.Instance.DoRequest("data", "POST", new Dictionary<string, string>() { { "scode", PlayerSettings.Instance.SessionCode }, { "data", _gameState.GetParametersString() } }, (result) =>
            {
                var succeeded = false;
                try
                {
                    var parsed = JSON.Parse(result);
                    var errorCode = GetErrorCode(parsed);
                    if (errorCode != 0)
                    {
                        if (_onFailure != null)
                            _onFailure();
                        if (onComplete != null)
                            onComplete();
                        return;
                    }
                    succeeded = true;
                    if (_onSuccess != null)
                        _onSuccess();
                    if (onComplete != null)
                        onComplete();
                }
                catch (Exception e) when (!succeeded)
                {
                    if (_onFailure != null)
                        _onFailure();
                    if (onComplete != null)
                        onComplete();
                }
            }, () =>
            {
                if (_onFailure != null)
                    _onFailure();
                if (onComplete != null)
                    onComplete();
            });
        }

        /// <summary>
        /// The manager calls this when it drops the request from its queue. It reports failure but
        /// does not run the completion action.
        /// </summary>
        public override void CancelRequest()
        {
            if (_onFailure != null)
                _onFailure();
        }
    }
}
