/*
 * Asks the server how many scores reach a given minimum for the current locale, and hands that
 * count to a callback. This is not a session request, so ServerRequestManager sends it at once
 * with a null completion action instead of queueing it. The reply is read as a plain integer under
 * "response". A negative value, a parse error or a transport failure all end in the failure
 * callback.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils.Localization;
using SimpleJSON;
using UnityEngine;

namespace Fillwords.Models.Server
{
    public class ScoreCountRequest : BaseRequest
    {
        private int _minScore;
        private Action<int> _onSuccess;
        private Action _onFailure;

        public ScoreCountRequest(int minScore, Action<int> onSuccess, Action onFailure)
        {
            _minScore = minScore;
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            var action = string.Format("{0}/score_count", LocalizationUtils.Instance.GetLocaleName());
            // The action path starts with the locale name, so counts are per locale, and the query
            // becomes min_score=N, for example min_score=500.
            ServerRequestManager.Instance.DoRequest(action, "GET", new Dictionary<string, string>() { { "min_score", _minScore.ToString() } }, (result) =>
            {
                var succeeded = false;
                try
                {
                    var parsed = JSON.Parse(result);
                    var scoreCount = parsed["response"].AsInt;
                    // This handler checks no error code, so a negative count is the only reply
                    // value it treats as failure.
                    if (scoreCount < 0)
                    {
                        if (_onFailure != null)
                            _onFailure();
                        if (onComplete != null)
                            onComplete();
                        return;
                    }
                    succeeded = true;
                    if (_onSuccess != null)
                        _onSuccess(scoreCount);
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

        public override bool IsSessionRequest()
        {
            return false;
        }

        public override bool SingleInstance()
        {
            return false;
        }

    }
}
