// Shared test setup: a fresh engine, fresh game state and an empty save folder per test, and the
// start's typed commands to drive the game as the host does. The game's state is global, so tests
// run one at a time.
using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataDir;
        protected readonly StringWriter Log = new StringWriter();
        readonly Commands _commands;
        readonly StringWriter _printed = new StringWriter();

        protected EngineTest()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            ResetAll();
            UnityEngine.Debug.Sink = (type, text) => Log.WriteLine(type == LogType.Log ? text : type + ": " + text);
            _commands = new Commands(_printed);
        }

        public virtual void Dispose()
        {
            ResetAll();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        protected static GameManager Game => Singleton<GameManager>.Instance;

        /// <summary>Runs typed commands as the host does and returns what they printed.</summary>
        protected string Run(params string[] lines)
        {
            var start = _printed.GetStringBuilder().Length;
            foreach (var line in lines) _commands.Run(line);
            return _printed.ToString().Substring(start);
        }

        /// <summary>Starts the program as `dotnet run --project host` does, answers the consent window and waits for the menu.</summary>
        protected void Boot(string firstScene = null)
        {
            Program.Start(firstScene);
            if (firstScene != null) return;
            Run("wait 0.2");
            if (Run("show Accept").Contains("Accept")) Run("click Accept");
            Run("wait 6");
        }

        /// <summary>A new player named in the new-user window; setup changes the profile before the village wakes.</summary>
        protected void NewPlayerInVillage(Action<UserData> setup = null, float wait = 12)
        {
            Boot();
            Run("type InputField Anna", "click NewUserButtonOkForce");
            setup?.Invoke(Game.Player);
            Run("wait " + wait);
        }

        /// <summary>The component of that type on the first active object of that name.</summary>
        protected static T Find<T>(string name) where T : Component => Commands.FindActive(name).GetComponent<T>();

        /// <summary>Reads the save file again, as a new process would.</summary>
        protected static void PlayerPrefsReload() => typeof(PlayerPrefs).GetMethod("Reload", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

        /// <summary>The program as a second run finds it: same save folder, fresh process state.</summary>
        protected void Restart()
        {
            ResetAll();
            Boot();
        }

        /// <summary>A new player: the engine and every piece of the game's global state as at process start.</summary>
        static void ResetAll()
        {
            EngineLoop.Reset();
            foreach (var t in new[] { typeof(Singleton<GameManager>), typeof(Singleton<MelvedexAdsManager>), typeof(Singleton<MelvedexIAPManager>),
                                      typeof(Singleton<MelvedexPushNotificationsManager>), typeof(Singleton<BundlesManager>) })
                SetStatic(t, "_instance", null);
            SetStatic(typeof(Tutorials), "_instance", null);
            SetStatic(typeof(GameFlow), "_subscribed", false);
            GameFlow.SceneToTransit = UIConsts.SCENE_ID.NONE;
            GameFlow.CurrentActiveWindowId = UIConsts.FORM_ID.NONE;
            foreach (var f in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        }

        static void SetStatic(Type t, string name, object value) =>
            t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
