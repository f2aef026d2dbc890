// Stand-in for UnityEngine.Networking.UnityWebRequest: the HTTP call is made through HttpClient,
// synchronously, with a short timeout; the operation it returns is already done.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request gives up after three seconds and the timeout's message becomes error,
        /// whereas Unity's UnityWebRequest waits without limit by default, since its timeout is 0.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
        private readonly HttpRequestMessage _request;

        private UnityWebRequest(HttpRequestMessage request)
        {
            _request = request;
            downloadHandler = new DownloadHandler();
        }

        public DownloadHandler downloadHandler { get; private set; }

        public bool isError { get; private set; }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));
        }

        /// <summary>The fields go as an application/x-www-form-urlencoded body.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formFields) });
        }

        public AsyncOperation Send()
        {
            try
            {
                using (var response = Client.Send(_request))
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception e)
            {
                isError = true;
                error = e.GetBaseException().Message;
            }
            return new AsyncOperation { isDone = true };
        }

        public void Dispose()
        {
            _request.Dispose();
        }
    }
}
