// Stand-in for the Unity engine: Debug, Application, PlayerPrefs, Screen, Input, SystemInfo, Resources and the other services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's engine services for a plain .NET host. Log lines go to the host's output
    /// and to Player.log, then on to Application's log events. Paths and preferences live under one
    /// data folder, and many device and screen queries return fixed values.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Debug
    {
        static TextWriter s_Out;
        // Where the log goes: the console host's output, or standard output.
        public static TextWriter Out { get { return s_Out ?? Console.Out; } set { s_Out = value == null ? null : TextWriter.Synchronized(value); } }
        /// <summary>
        /// Always true here, unlike Unity, where it is true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(LogType type, object message, Object context = null, string stack = null)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            try { Out.WriteLine(prefix + text); } catch (ObjectDisposedException) { }
            WritePlayerLog(prefix + text + (type == LogType.Exception ? "\n" + stack : ""));
            Application.RaiseLog(text, stack ?? (type == LogType.Log || type == LogType.Warning ? "" : StackTraceUtility.ExtractStackTrace()), type);
        }
        // The player log, persistentDataPath/Player.log, as the player writes it.
        static StreamWriter s_PlayerLog;
        static readonly object s_LogLock = new object();
        static Debug() { Engine.OnReset(() => { lock (s_LogLock) { s_PlayerLog?.Dispose(); s_PlayerLog = null; } }); }
        static void WritePlayerLog(string line)
        {
            lock (s_LogLock)
            {
                try
                {
                    if (s_PlayerLog == null)
                        s_PlayerLog = new StreamWriter(new FileStream(Path.Combine(Application.persistentDataPath, "Player.log"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
                    s_PlayerLog.WriteLine(line);
                }
                catch (IOException) { }
            }
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, context, exception.StackTrace ?? "");
        }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here, unlike Unity, where the first two draw in
        /// the Scene view and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return new System.Diagnostics.StackTrace(2, true).ToString(); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        [ThreadStatic] static bool t_InLog;
        static Application() { Engine.OnReset(() => { logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; wantsToQuit = null; s_Data = null; }); }

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            if (t_InLog) return;
            t_InLog = true;
            try
            {
                logMessageReceivedThreaded?.Invoke(condition, stack, type);
                if (Environment.CurrentManagedThreadId == Engine.s_MainThreadId) logMessageReceived?.Invoke(condition, stack, type);
            }
            catch (Exception) { }
            finally { t_InLog = false; }
        }
        internal static void RaiseQuitting() { quitting?.Invoke(); }

        static string s_Data;
        // The stand-in's data folder: PIPLAYER_DATA, or PiPlayerData beside the program.
        public static string dataPath
        {
            get
            {
                if (s_Data == null)
                {
                    string env = Environment.GetEnvironmentVariable("PIPLAYER_DATA");
                    s_Data = string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "PiPlayerData") : env;
                    Directory.CreateDirectory(s_Data);
                }
                return s_Data;
            }
        }
        public static string persistentDataPath { get { string p = Path.Combine(dataPath, "persistent"); Directory.CreateDirectory(p); return p.Replace('\\', '/'); } }
        public static string streamingAssetsPath { get { string p = Path.Combine(dataPath, "StreamingAssets"); Directory.CreateDirectory(p); return p.Replace('\\', '/'); } }
        public static string temporaryCachePath { get { string p = Path.Combine(dataPath, "cache"); Directory.CreateDirectory(p); return p.Replace('\\', '/'); } }
        public static string version { get; set; } = "1.0.0";
        public static string productName { get { return "PiPlayer"; } }
        public static string companyName { get { return "Pi"; } }
        public static string identifier { get { return "com.pi.piplayer"; } }
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static RuntimePlatform platform { get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always true here, whereas Unity reports whether the player window actually has focus.
        /// </summary>
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only ChineseSimplified, ChineseTraditional or English come out here, read from
                // LANG or the UI culture, while Unity can report many more languages.
                string lang = Environment.GetEnvironmentVariable("LANG") ?? CultureInfo.CurrentUICulture.Name;
                if (lang.StartsWith("zh", StringComparison.OrdinalIgnoreCase)) return lang.Contains("TW") || lang.Contains("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                return SystemLanguage.English;
            }
        }
        /// <summary>
        /// Fixed to the local-network value here, whereas Unity reports the device's real
        /// connection state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool isQuitting { get { return Engine.IsQuitting; } }
        internal static bool s_QuitRequested;
        /// <summary>
        /// Only sets a flag and ignores any exit code, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { s_QuitRequested = true; }
        public static void Quit(int exitCode) { s_QuitRequested = true; }
        // No browser here: the URL is printed where the host's output goes.
        public static void OpenURL(string url) { Debug.Out.WriteLine("OpenURL " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static readonly object s_Lock = new object();
        static PlayerPrefs() { Engine.OnReset(() => { lock (s_Lock) s_Values = null; }); }
        static string FilePath { get { return Path.Combine(Application.dataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) s_Values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                    }
                return s_Values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Rewrites the whole file on every change, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { lock (s_Lock) { Values[key] = value; Save(); } }
        static string Get(string key) { lock (s_Lock) return Values.TryGetValue(key, out string v) ? v : null; }

        public static void SetString(string key, string value) { Set(key, "s" + (value ?? "")); }
        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v = Get(key); return v != null && v[0] == 's' ? v.Substring(1) : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key); return v != null && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key); return v != null && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue; }
        public static bool HasKey(string key) { return Get(key) != null; }
        public static void DeleteKey(string key) { lock (s_Lock) { Values.Remove(key); Save(); } }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Save(); } }
        public static void Save()
        {
            lock (s_Lock)
                File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_Width = 1280, s_Height = 720;
        static Screen() { Engine.OnReset(() => { s_Width = 1280; s_Height = 720; fullScreen = false; orientation = ScreenOrientation.LandscapeLeft; }); }
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        /// <summary>
        /// Fixed at 96 here, whereas Unity reports the display's real DPI, or 0 when it is unknown.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get { return fullScreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; } set { fullScreen = value != FullScreenMode.Windowed; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        // The display the host reports; the window can't be larger.
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        /// <summary>
        /// Lists only the current resolution, while Unity lists every mode the display supports.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width; s_Height = height; fullScreen = fullscreen;
        }
        /// <summary>
        /// The preferred refresh rate is ignored here, unlike Unity.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// Does nothing here, unlike Unity, which changes the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                foreach (string p in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    if (File.Exists(p)) return File.ReadAllText(p).Trim();
                return Environment.MachineName;
            }
        }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static string graphicsDeviceName { get { return "Stand-in renderer"; } }
        public static int maxTextureSize { get { return 16384; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static bool supportsGyroscope { get { return false; } }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        public string text = "";
        public void OnFocus() { }
        public void SelectAll() { }
        public void Copy() { GUIUtility.systemCopyBuffer = text; }
        public void Paste() { text = GUIUtility.systemCopyBuffer; }
    }

    public static class Resources
    {
        // Resources/<path>.<ext> beside the program.
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            if (file == null) return null;
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                tex.LoadImage(File.ReadAllBytes(file));
                return type == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            // Any type other than the texture types gets a TextAsset here, so Load<T> for another
            // type gives null even when a file matches, whereas Unity loads the asset by its own
            // type.
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
        // Every loaded object of the type, inactive ones too.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Engine.AllGameObjects().Cast<T>().ToArray();
            return Engine.AllGameObjects().SelectMany(g => g.m_Components).OfType<T>().Where(c => !c.m_Destroyed).ToArray();
        }
        public static Object GetBuiltinResource(Type type, string path)
        {
            if (type == typeof(Font)) return new Font(Path.GetFileNameWithoutExtension(path));
            // Only Font is served here, and any other type gives null, unlike Unity's built-in
            // resources.
            return null;
        }
        public static void UnloadUnusedAssets() { }
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public static class LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        // Builtin layers first; a user layer gets the next free number when it is first named.
        public static int NameToLayer(string layerName)
        {
            lock (s_Names)
            {
                int i = s_Names.IndexOf(layerName);
                if (i >= 0) return i;
                if (string.IsNullOrEmpty(layerName) || s_Names.Count >= 32) return -1;
                s_Names.Add(layerName);
                return s_Names.Count - 1;
            }
        }
        public static string LayerToName(int layer) { lock (s_Names) return layer >= 0 && layer < s_Names.Count ? s_Names[layer] : ""; }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        public static float value { get { return (float)s_Rng.NextDouble(); } }
        public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get { return "AppMain_PiPlayer"; } }
        public bool isLoaded { get { return true; } }
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        // The scene is built in code by the program's start; loading a scene changes nothing here.
        public static void LoadScene(string sceneName) { Debug.Log("LoadScene " + sceneName); }
        public static void LoadScene(int sceneBuildIndex) { }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new DoneOperation(); }
        public static Scene GetActiveScene() { return new Scene(); }
        class DoneOperation : AsyncOperation { public DoneOperation() { m_IsDone = true; m_Progress = 1f; } }
    }
}

namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }
