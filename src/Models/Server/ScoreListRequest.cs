/*
 * Fetches scores for a list of user ids on one social network and turns the reply into PlayerInfo
 * objects. The ids are packed into a repeated ids= query string and passed to ServerRequestManager
 * under an empty key, which its GET builder appends as is instead of escaping it again. A zero
 * error code yields a list capped at Consts.ProgressArcMaxFriendsCount. A nonzero code, a parse
 * error or a transport failure calls the failure callback, and the completion action runs on each
 * path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fillword.Utils;
using SimpleJSON;
using UnityEngine;

namespace Fillwords.Models.Server
{
    public class ScoreListRequest : BaseRequest
    {
        private SocialNetwork _socialNetwork;

        private List<string> _userIds;

        private Action<List<PlayerInfo>> _onSuccess;
        private Action _onFailure;

        public ScoreListRequest(SocialNetwork socialNetwork, List<string> userIds, Action<List<PlayerInfo>> onSuccess, Action onFailure)
        {
            _socialNetwork = socialNetwork;
            _userIds = userIds;

            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        public override void SendRequest(Action onComplete)
        {
            var action = string.Format("score_list/{0}", _socialNetwork.StringValue());

            var stringBuilder = new StringBuilder();
            // Each id is escaped on its own and the ids are joined with &, so ids a, b and c give
            // ids=a&ids=b&ids=c. An empty list gives an empty string, and the URL then gets no
            // query at all.
            for (int i = 0; i < _userIds.Count; ++i)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append("&");
                }
                stringBuilder.Append("ids").Append("=").Append(WWW.EscapeURL(_userIds[i]));
            }

            ServerRequestManager.Instance.DoRequest(action, "GET", new Dictionary<string, string>() { { string.Empty, stringBuilder.ToString() } }, (result) =>
            {
                var succeeded = false;
                try
                {
                    var parsed = JSON.Parse(result);
                    var errorCode = GetErrorCode(parsed);
                    if (errorCode == 0)
                    {
                        var playersList = new List<PlayerInfo>();
                        var idsArray = parsed["response"].AsArray;
                        for (int i = 0; i < idsArray.Count; ++i)
                        {
                            // Entries past the cap are dropped in server order, so with 40 entries
                            // only the first 30 are kept.
                            if (playersList.Count >= Consts.ProgressArcMaxFriendsCount)
                                break;
                            playersList.Add(new PlayerInfo(idsArray[i]["id"].Value, idsArray[i]["score"].AsInt, false, 100));
                        }
                        succeeded = true;
                        if (_onSuccess != null)
                            _onSuccess(playersList);
                        if (onComplete != null)
                            onComplete();
                    }
                    else
                    {
                        if (_onFailure != null)
                            _onFailure();
                        if (onComplete != null)
                            onComplete();
                    }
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
