// Stand-in for the Unity engine's device and platform side: Application (Android, not the
// editor, language from LANG), Screen (1080x1920), PlayerPrefs kept in a file, Resources read
// from the folder beside the program, the camera and textures (blank, but a real PNG is
// written), AudioSource (records what plays), the Android Java bridge and Social (both log).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        public static string version { get { return "1.0"; } }

        public static string bundleIdentifier { get { return "com.fillwords.game"; } }

        public static bool isQuitting { get; private set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).ToLowerInvariant();
                if (lang.StartsWith("ru")) return SystemLanguage.Russian;
                if (lang.StartsWith("de")) return SystemLanguage.German;
                if (lang.StartsWith("fr")) return SystemLanguage.French;
                if (lang.StartsWith("es")) return SystemLanguage.Spanish;
                if (lang.StartsWith("pt")) return SystemLanguage.Portuguese;
                return lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        /// <summary>FILLWORDS_DATA, else a folder in the home directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("FILLWORDS_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fillwords");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This only logs, while Unity hands the address to the device to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application: OpenURL " + url); }

        /// <summary>
        /// Unity ends the player on Quit. Here the program keeps running, and only the saved prefs
        /// and isQuitting show that the call was made.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application: Quit");
            PlayerPrefs.Save();
            isQuitting = true;
        }
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }
    }

    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Values
        {
            get
            {
                var path = FilePath;
                if (_store == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return _store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values.ints[key] = value; }
        public static void SetString(string key, string value) { Values.strings[key] = value; }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/ beside the program: .json or .txt as a TextAsset, .png as a Sprite; else null.</summary>
        public static Object Load(string path)
        {
            var basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var extension in new[] { ".json", ".txt" })
            {
                if (File.Exists(basePath + extension))
                {
                    return new TextAsset(File.ReadAllText(basePath + extension)) { name = Path.GetFileName(path) };
                }
            }
            return File.Exists(basePath + ".png") ? new Sprite { name = Path.GetFileName(path) } : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera. Here it is the first Camera on
        /// any active object in hierarchy order, whatever its tag and even if the component is
        /// disabled.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        /// <summary>Nothing is drawn: the target stays blank.</summary>
        public void Render()
        {
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture2D : Texture
    {
        private readonly byte[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            // Each pixel takes three bytes whatever format is asked for, so an RGBA32 texture has
            // no alpha here and EncodeToPNG always writes RGB. In Unity an RGBA32 texture keeps
            // its alpha channel.
            _pixels = new byte[width * height * 3];
        }

        /// <summary>The render target is blank, so the pixels read stay black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (var y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(_pixels, y * width * 3, width * 3);
            }
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public byte[] EncodeToJPG()
        {
            throw new NotSupportedException("The engine stand-in encodes PNG only.");
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, data.Length);
            stream.Write(length, 0, 4);
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            stream.Write(body, 0, body.Length);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, (int)Crc32(body));
            stream.Write(crc, 0, 4);
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>No sound is played: the source only records that it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public int playCount { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop even when loop is off, while Unity's turns false
            // once a clip finishes.
            isPlaying = true;
            playCount++;
        }

        public void Stop() { isPlaying = false; }
    }

    /// <summary>Logs every call made through the Java bridge; nothing runs on a device.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log(string.Format("Android: new {0}({1})", className, string.Join(", ", args)));
        }

        protected AndroidJavaObject(string className, bool quiet) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log(string.Format("Android: {0}.{1}({2})", className, methodName, string.Join(", ", args)));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(className + "." + methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Result<T>(className + "." + fieldName);
        }

        private static T Result<T>(string name)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)name;
            }
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)new AndroidJavaObject(name, true);
            }
            return default(T);
        }

        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }

    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log(string.Format("Social: ReportProgress({0}, {1})", achievementID, progress));
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log(string.Format("Social: ReportScore({0}, {1})", score, board));
            callback(true);
        }
    }

    public static class WWW
    {
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This class has no members here, unlike Unity's SceneManager, which loads and lists scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// This class has no members here, unlike Unity's Assert, which has checks such as IsTrue and
    /// AreEqual.
    /// </summary>
    public static class Assert
    {
    }
}
