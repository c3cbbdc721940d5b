// Stand-in for UnityEngine.RemoteSettings (plain headless engine replacement): no server is asked.
// Every getter answers "no value" (the caller's default) unless values were loaded from a JSON file:
// the shipped Resources/RemoteSettings.json, or one given to RemoteSettings.LoadFrom. No event is raised.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static readonly Dictionary<string, JToken> _values = new Dictionary<string, JToken>();

        public static event UpdatedEventHandler Updated;
        public static event Action BeforeFetchFromServer;
        public static event Action<bool, bool, int> Completed;

        // The game's handlers belong to objects that Reset destroys; the loaded values stay (they are
        // host configuration, like a file on disk).
        // The last settings the game fetched ship with it as Resources/RemoteSettings.json; they are
        // read when the class is first used.
        static RemoteSettings()
        {
            EngineLoop.AddResetter(() => { Updated = null; BeforeFetchFromServer = null; Completed = null; });
            var shipped = Path.Combine(Resources.Root, "RemoteSettings.json");
            if (File.Exists(shipped)) LoadFrom(shipped);
        }

        /// <summary>Host-facing: reads a JSON object of key → value (numbers, booleans, strings; an object
        /// or array value is kept as its JSON text) and adds them to the values the getters answer.
        /// It raises nothing; call ForceUpdate to tell the listeners.</summary>
        public static void LoadFrom(string jsonFilePath)
        {
            var obj = JObject.Parse(File.ReadAllText(jsonFilePath));
            foreach (var p in obj.Properties()) _values[p.Name] = p.Value;
        }

        public static bool HasKey(string key) => key != null && _values.ContainsKey(key);

        public static string GetString(string key, string defaultValue)
        {
            if (!HasKey(key)) return defaultValue;
            var v = _values[key];
            return v.Type == JTokenType.String ? (string)v : v.Type == JTokenType.Null ? defaultValue : v.ToString(Newtonsoft.Json.Formatting.None);
        }
        public static int GetInt(string key, int defaultValue) => TryNumber(key, out var d) ? (int)d : defaultValue;

        static bool TryNumber(string key, out double d)
        {
            d = 0;
            if (!HasKey(key)) return false;
            var v = _values[key];
            switch (v.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float: d = (double)v; return true;
                case JTokenType.Boolean: d = (bool)v ? 1 : 0; return true;
                case JTokenType.String: return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
                default: return false;
            }
        }
    }
}
