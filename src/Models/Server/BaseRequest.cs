/*
 * Common base for server requests. Subclasses implement sending and cancelling, may override
 * IsSessionRequest and SingleInstance, which default to true, and share GetErrorCode, which reads
 * error.code from a reply and returns 0 when reading it throws.
 */
using System;
using SimpleJSON;

namespace Fillwords.Models.Server
{
    public abstract class BaseRequest
    {
        protected static readonly int UserNotLinkedErrorCode = 7;

        public abstract void SendRequest(Action onComplete);

        public abstract void CancelRequest();

        public virtual bool IsSessionRequest()
        {
            return true;
        }

        public virtual bool SingleInstance()
        {
            return true;
        }

        public int GetErrorCode(JSONNode json)
        {
            try
            {
                return json["error"]["code"].AsInt;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
