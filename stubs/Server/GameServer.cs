// Stand-in for the game's server (the real server is not available): serves the game's API
// in memory on 127.0.0.1. Requests look like {base}/v1.0/{GameId}/{action}/ and every answer
// is HTTP 200 with {"response": ...} or {"error": {"code": N}}.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace FillwordsServer
{
    public class GameServer : IDisposable
    {
        public const int ErrorBadParameter = 1;
        public const int ErrorUnknownSession = 2;
        public const int ErrorUnknownAction = 3;
        public const int ErrorNotLinked = 7;

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private class Profile
        {
            public string Code;
            public string Platform;
            public string Data = "";
            public Dictionary<string, int> Scores = new Dictionary<string, int>();

            public int BestScore()
            {
                int best = 0;
                bool any = false;
                foreach (var score in Scores.Values)
                {
                    if (!any || score > best)
                    {
                        best = score;
                        any = true;
                    }
                }
                return best;
            }
        }

        // All state below is guarded by _lock.
        private readonly object _lock = new object();
        private readonly Dictionary<string, Profile> _profiles = new Dictionary<string, Profile>();
        private readonly Dictionary<string, Dictionary<string, Profile>> _links =
            new Dictionary<string, Dictionary<string, Profile>>
            {
                { "fb", new Dictionary<string, Profile>() },
                { "gp", new Dictionary<string, Profile>() }
            };

        private readonly bool _pickPort;
        private HttpListener _listener;
        private Thread _acceptThread;
        private ManualResetEvent _stopping;

        public GameServer(int port)
        {
            if (port < 0 || port > 65535)
            {
                throw new ArgumentOutOfRangeException(nameof(port));
            }
            _pickPort = port == 0;
            Port = _pickPort ? FindFreePort() : port;
        }

        public int Port { get; private set; }

        public string BaseUri
        {
            get { return "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/api"; }
        }

        public void Start()
        {
            if (_listener != null)
            {
                throw new InvalidOperationException("The server is already started.");
            }

            for (int attempt = 1; ; attempt++)
            {
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/");
                try
                {
                    listener.Start();
                    _listener = listener;
                    break;
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    // A picked port may have been taken in the meantime; pick another one.
                    if (!_pickPort || attempt >= 10)
                    {
                        throw;
                    }
                    Port = FindFreePort();
                }
            }

            _stopping = new ManualResetEvent(false);
            _acceptThread = new Thread(AcceptLoop);
            _acceptThread.IsBackground = true;
            _acceptThread.Name = "FillwordsServer";
            _acceptThread.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            if (listener == null)
            {
                return;
            }
            _stopping.Set();
            listener.Close();
            _acceptThread.Join();
            _stopping.Dispose();
            _listener = null;
            _acceptThread = null;
            _stopping = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void AcceptLoop()
        {
            var listener = _listener;
            var stopping = _stopping;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // A blocking GetContext() is not always woken by Close(), so wait on the stop
                    // signal as well.
                    var pending = listener.BeginGetContext(null, null);
                    if (WaitHandle.WaitAny(new[] { pending.AsyncWaitHandle, stopping }) == 1)
                    {
                        return;
                    }
                    context = listener.EndGetContext(pending);
                }
                catch (Exception)
                {
                    if (stopping.WaitOne(0))
                    {
                        return;
                    }
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string method = request.HttpMethod;
            string rawUrl = request.RawUrl ?? "";
            int queryStart = rawUrl.IndexOf('?');
            string path = queryStart >= 0 ? rawUrl.Substring(0, queryStart) : rawUrl;
            string action = ParseAction(path);
            var parameters = new Dictionary<string, List<string>>();
            JsonObject answer;
            try
            {
                string form = queryStart >= 0 ? rawUrl.Substring(queryStart + 1) : "";
                if (method == "POST")
                {
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        form = reader.ReadToEnd();
                    }
                }
                parameters = ParseForm(form);
                answer = Handle(method, action, parameters);
            }
            catch (Exception e)
            {
                Console.WriteLine("error while serving " + method + " " + rawUrl + ": " + e.Message);
                answer = Error(ErrorBadParameter);
            }

            string answerText = answer.ToJsonString(JsonOptions);
            Console.WriteLine("{0} {1} {2} -> {3}", method, action ?? path,
                              JsonSerializer.Serialize(parameters, JsonOptions), answerText);

            try
            {
                byte[] body = Encoding.UTF8.GetBytes(answerText);
                var response = context.Response;
                response.StatusCode = 200;
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to do.
            }
        }

        // Returns the action after "/v1.0/{GameId}/" (e.g. "en/score"), or null when there is none.
        private static string ParseAction(string path)
        {
            const string marker = "/v1.0/";
            int index = path.IndexOf(marker, StringComparison.Ordinal);
            if (index < 0)
            {
                return null;
            }
            string[] segments = path.Substring(index + marker.Length).Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length < 2)
            {
                return null;
            }
            var parts = new List<string>();
            for (int i = 1; i < segments.Length; i++)
            {
                parts.Add(Uri.UnescapeDataString(segments[i]));
            }
            return string.Join("/", parts);
        }

        private static Dictionary<string, List<string>> ParseForm(string form)
        {
            var result = new Dictionary<string, List<string>>();
            foreach (var pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(equals >= 0 ? pair.Substring(0, equals) : pair);
                string value = equals >= 0 ? WebUtility.UrlDecode(pair.Substring(equals + 1)) : "";
                List<string> values;
                if (!result.TryGetValue(key, out values))
                {
                    values = new List<string>();
                    result[key] = values;
                }
                values.Add(value);
            }
            return result;
        }

        private static string Get(Dictionary<string, List<string>> parameters, string key)
        {
            List<string> values;
            return parameters.TryGetValue(key, out values) && values.Count > 0 ? values[0] : null;
        }

        private static JsonObject Response(JsonNode value)
        {
            return new JsonObject { ["response"] = value };
        }

        private static JsonObject Error(int code)
        {
            return new JsonObject { ["error"] = new JsonObject { ["code"] = code } };
        }

        private JsonObject Handle(string method, string action, Dictionary<string, List<string>> p)
        {
            if (action == null)
            {
                return Error(ErrorUnknownAction);
            }
            bool get = method == "GET";
            bool post = method == "POST";
            string[] parts = action.Split('/');

            lock (_lock)
            {
                if (parts.Length == 1 && parts[0] == "create" && post)
                {
                    return Create(p);
                }
                if (parts.Length == 1 && parts[0] == "data" && get)
                {
                    return GetData(p);
                }
                if (parts.Length == 1 && parts[0] == "data" && post)
                {
                    return SetData(p);
                }
                if (parts.Length == 2 && _links.ContainsKey(parts[1]))
                {
                    if (parts[0] == "oauth" && get)
                    {
                        return OAuth(parts[1], p);
                    }
                    if (parts[0] == "link" && post)
                    {
                        return Link(parts[1], p);
                    }
                    if (parts[0] == "score_list" && get)
                    {
                        return ScoreList(parts[1], p);
                    }
                }
                if (parts.Length == 2 && parts[1] == "score" && post)
                {
                    return SetScore(parts[0], p);
                }
                if (parts.Length == 2 && parts[1] == "score_count" && get)
                {
                    return ScoreCount(parts[0], p);
                }
                return Error(ErrorUnknownAction);
            }
        }

        private Profile FindProfile(Dictionary<string, List<string>> p)
        {
            string code = Get(p, "scode");
            Profile profile;
            return code != null && _profiles.TryGetValue(code, out profile) ? profile : null;
        }

        // The account id is the token's text before its first ':' (tokens are not verified).
        private static string AccountId(Dictionary<string, List<string>> p)
        {
            string token = Get(p, "token");
            if (token == null)
            {
                return null;
            }
            int colon = token.IndexOf(':');
            string id = colon >= 0 ? token.Substring(0, colon) : token;
            return id.Length > 0 ? id : null;
        }

        private static bool TryGetInt(Dictionary<string, List<string>> p, string key, out int value)
        {
            string text = Get(p, key);
            value = 0;
            return text != null
                && int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        private JsonObject Create(Dictionary<string, List<string>> p)
        {
            string platform = Get(p, "platform");
            if (platform == null)
            {
                return Error(ErrorBadParameter);
            }
            string code;
            do
            {
                code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            }
            while (_profiles.ContainsKey(code));
            _profiles[code] = new Profile { Code = code, Platform = platform };
            return Response(code);
        }

        private JsonObject GetData(Dictionary<string, List<string>> p)
        {
            var profile = FindProfile(p);
            if (profile == null)
            {
                return Error(ErrorUnknownSession);
            }
            return Response(profile.Data);
        }

        private JsonObject SetData(Dictionary<string, List<string>> p)
        {
            var profile = FindProfile(p);
            if (profile == null)
            {
                return Error(ErrorUnknownSession);
            }
            string data = Get(p, "data");
            if (data == null)
            {
                return Error(ErrorBadParameter);
            }
            profile.Data = data;
            return Response(true);
        }

        private JsonObject OAuth(string network, Dictionary<string, List<string>> p)
        {
            string accountId = AccountId(p);
            if (accountId == null)
            {
                return Error(ErrorBadParameter);
            }
            Profile profile;
            if (!_links[network].TryGetValue(accountId, out profile))
            {
                return Error(ErrorNotLinked);
            }
            return Response(profile.Code);
        }

        private JsonObject Link(string network, Dictionary<string, List<string>> p)
        {
            var profile = FindProfile(p);
            if (profile == null)
            {
                return Error(ErrorUnknownSession);
            }
            string accountId = AccountId(p);
            if (accountId == null)
            {
                return Error(ErrorBadParameter);
            }
            // Linking an account that is already linked moves it to this profile.
            _links[network][accountId] = profile;
            return Response(true);
        }

        private JsonObject SetScore(string locale, Dictionary<string, List<string>> p)
        {
            var profile = FindProfile(p);
            if (profile == null)
            {
                return Error(ErrorUnknownSession);
            }
            int score;
            if (!TryGetInt(p, "score", out score))
            {
                return Error(ErrorBadParameter);
            }
            profile.Scores[locale] = score;
            return Response(true);
        }

        private JsonObject ScoreCount(string locale, Dictionary<string, List<string>> p)
        {
            int minScore;
            if (!TryGetInt(p, "min_score", out minScore))
            {
                return Error(ErrorBadParameter);
            }
            int count = 0;
            foreach (var profile in _profiles.Values)
            {
                int score;
                if (profile.Scores.TryGetValue(locale, out score) && score >= minScore)
                {
                    count++;
                }
            }
            return Response(count);
        }

        private JsonObject ScoreList(string network, Dictionary<string, List<string>> p)
        {
            var result = new JsonArray();
            List<string> ids;
            if (p.TryGetValue("ids", out ids))
            {
                var seen = new HashSet<string>();
                foreach (var id in ids)
                {
                    Profile profile;
                    if (id.Length > 0 && seen.Add(id) && _links[network].TryGetValue(id, out profile))
                    {
                        result.Add(new JsonObject { ["id"] = id, ["score"] = profile.BestScore() });
                    }
                }
            }
            return Response(result);
        }
    }
}
