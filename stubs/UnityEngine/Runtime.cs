// Stand-in for the engine's runtime services: time, input, application, screen, log and the
// saved preferences (kept in a text file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Input
    {
        internal static bool tapped;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 can report a press, and only through the tapped flag, in this stub, unlike
        /// Unity, which reports the left, right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, OSXPlayer }

    public static class Application
    {
        /// <summary>
        /// These are fixed values in this stub, unlike Unity, which reports the project's own
        /// version, identifier and the platform it really runs on.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.basketball"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size can be set freely in this stub, unlike Unity, where width and height are
        /// read-only and follow the real window.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Errors go to the console exactly like ordinary messages in this stub, unlike Unity,
        /// which tags them as errors in its log.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// Kept in the file that PLAYERPREFS_FILE names (else PlayerPrefs.txt in the working folder),
    /// one "key type value" line each, written on every change and read back at the first use.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                                continue;
                            if (parts[1] == "int")
                                values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                            else if (parts[1] == "float")
                                values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                            else
                                values[parts[0]] = Uri.UnescapeDataString(parts[2]);
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Stand-in call: forgets what is in memory, so the next read comes from the file, as at a
        /// relaunch.
        /// </summary>
        public static void Reload() { values = null; }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string text = pair.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(pair.Key + "\t" + type + "\t" + text);
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
