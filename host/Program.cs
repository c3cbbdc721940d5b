// The start: it does the Unity player's part and no more. It registers the build's scene list (in
// UIConsts.SCENE_NAMES order, with what each scene holds at load), loads scene 0 (or the scene named
// on the command line, as the editor plays the open scene), and runs frames while it reads typed
// commands, one a line, from standard input. It exits on `quit` or at the end of the input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : null);
            var commands = new Commands(Console.Out);
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
                if (!commands.Run(line)) break;
            return 0;
        }

        /// <summary>Registers the scenes and loads the first one (scene 0 unless named).</summary>
        public static void Start(string firstScene)
        {
            SceneManager.ClearBuild();
            Scenes.Register();
            if (firstScene == null) SceneManager.LoadScene(0);
            else SceneManager.LoadScene(firstScene);
            EngineLoop.Frame();
        }
    }
}
