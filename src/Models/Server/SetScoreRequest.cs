/*
 * Posts the player's current score for the current locale to the server, together with the session
 * code. A zero error code in the reply calls the success callback. A nonzero code, a parse error
 * or a transport failure calls the failure callback instead. The completion action runs on each of
 * these paths so that a queued request lets the next one proceed.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils.Localization;
using SimpleJSON;

namespace Fillwords.Models.Server
{
    public class SetScoreRequest : BaseRequest
    {
        private Action _onSuccess;
        private Action _onFailure;

        public SetScoreRequest(Action onSuccess, Action onFailure)
        {
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            var action = string.Format("{0}/score", LocalizationUtils.Instance.GetLocaleName());
            // The score is read at send time, so a request that waited in the queue submits the
            // latest score rather than the one current when it was created.
            var score = PlayerSettings.Instance.CurrentScore(null);
            ServerRequestManager.Instance.DoRequest(action, "POST", new Dictionary<string, string>() { { "scode", PlayerSettings.Instance.SessionCode }, { "score", score.ToString() } }, (result) =>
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

        public override void CancelRequest()
        {
            if (_onFailure != null)
                _onFailure();
        }
    }
}
