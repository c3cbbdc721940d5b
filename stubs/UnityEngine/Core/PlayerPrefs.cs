// Stand-in for UnityEngine.PlayerPrefs (plain headless engine replacement): one JSON file,
// playerprefs.json, in Application.persistentDataPath; every change is written at once.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null) Reload();
                return _values;
            }
        }

        internal static void Reload()
        {
            _values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
            if (raw != null) _values = raw;
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));

        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
