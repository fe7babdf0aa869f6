// Stand-in for part of Unity's UnityEngine (not the engine): Random, Mathf, Debug, PlayerPrefs and Application,
// only the members the game's scripts call. PlayerPrefs are kept in a file under
// Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rnd = new System.Random();

        /// <summary>
        /// Unity's value can be 1.0, but NextDouble stays below 1, so this value never reaches 1
        /// and the float Range below never returns max.
        /// </summary>
        public static float value { get { lock (rnd) return (float)rnd.NextDouble(); } }

        /// <summary>An int in [min, max), as Unity's int overload.</summary>
        public static int Range(int min, int max) { lock (rnd) return max <= min ? min : rnd.Next(min, max); }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }

    public static class Mathf
    {
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Abs(float v) { return Math.Abs(v); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; null drops it. Set UNITY_LOG=1 to print to standard error.</summary>
        public static TextWriter Out = Environment.GetEnvironmentVariable("UNITY_LOG") == "1" ? Console.Error : null;

        /// <summary>
        /// This is fixed at true here, while Unity gives true only in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(string kind, object message) { if (Out != null) lock (Out) Out.WriteLine(kind + message); }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        /// <summary>Loads the file of the current data folder (again, when the folder changed).</summary>
        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int i = line.IndexOf('\t');
                            if (i > 0) values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                        }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v; int r;
            // A string stored with SetString is parsed here when it reads as an int, and GetString
            // returns an int's text. Unity keeps the two kinds apart and answers with the default
            // instead.
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { lock (typeof(PlayerPrefs)) Values[key] = value.ToString(); }
        public static void SetString(string key, string value) { lock (typeof(PlayerPrefs)) Values[key] = value ?? ""; }
        public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) Values.Remove(key); }
        public static void DeleteAll() { lock (typeof(PlayerPrefs)) Values.Clear(); }

        /// <summary>
        /// Drops what is held in memory, as a restart of the program does: the file is read again.
        /// </summary>
        internal static void Forget() { lock (typeof(PlayerPrefs)) values = null; }

        /// <summary>
        /// Nothing reaches the file without this call, while Unity also writes PlayerPrefs to disk
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
            }
        }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>The data folder: UNITY_DATA_PATH, or a folder under the system's temp folder.</summary>
        public static string persistentDataPath
        {
            get { return dataPath ?? (dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "nardi-data")); }
            set { dataPath = value; }
        }

        /// <summary>
        /// This is fixed at English, where Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>There are no other scenes here: logs and stays.</summary>
        public static void LoadLevel(string name) { Debug.LogWarning("Application.LoadLevel(" + name + "): no such scene here"); }

        /// <summary>Sets Engine.QuitRequested, which the host reads.</summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }
}
