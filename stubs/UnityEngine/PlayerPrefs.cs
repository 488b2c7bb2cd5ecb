// Stand-in for the Unity engine (player preferences): written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is { Length: > 0 } p ? p
            : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spacewash-playerprefs");

        static Dictionary<string, string> Data
        {
            get
            {
                if (data != null) return data;
                data = new();
                if (File.Exists(Path))
                    foreach (var line in File.ReadAllLines(Path))
                        if (line.IndexOf('=') is var i and > 0) data[line[..i]] = line[(i + 1)..];
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() => File.WriteAllLines(Path, Data.Select(kv => kv.Key + "=" + kv.Value));
        /// <summary>
        /// Every set rewrites the file, while Unity waits for Save or quit.
        /// </summary>
        static void Set(string key, string value) { Data[key] = value; Save(); }
        internal static void Reset() => data = null;
    }
}
