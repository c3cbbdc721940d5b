using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class MinigameTests : EngineTest
    {
        readonly ITestOutputHelper _out;
        public MinigameTests(ITestOutputHelper o) { _out = o; }

        // Starts level n from the start: the level list of the board's debug overlay, then past the
        // level's opening offers.
        void PlayLevel(int n)
        {
            Boot("GameBoardScene");
            Run("wait 2", "click LevelsListButton", "wait 2", "click LevelBtn_" + n, "wait 6");
            if (Run("show NoThanks").Contains("[button]")) Run("click NoThanks", "wait 1");
        }

        void Open(string type, int id = 1)
        {
            var e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.MINIGAME;
            e.Data["type"] = type;
            if (type == "treasure_chest") e.Data["chestId"] = id; else e.Data["obstacleId"] = id;
            Game.EventManager.CallOnOpenFormNeededEvent(e);
        }

        [Fact]
        public void Explore()
        {
            var script = System.IO.File.ReadAllLines("/tmp/mg/explore.txt");
            PlayLevel(int.Parse(script[0]));
            int unlocks = 0, chests = 0;
            EventManager.OnPlayObstacleUnlockAnimEvent += e => unlocks++;
            EventManager.OnChestKeyUsedEvent += e => chests++;
            foreach (var line in script.Skip(1))
            {
                if (line.StartsWith("open ")) { var p = line.Split(' '); Open(p[1], p.Length > 2 ? int.Parse(p[2]) : 1); continue; }
                if (line.StartsWith("progress ")) { var p = line.Split(' '); Game.Player.MinigamesProgress[(EMinigameType)Enum.Parse(typeof(EMinigameType), p[1])] = int.Parse(p[2]); continue; }
                if (line == "state") { _out.WriteLine("unlocks " + unlocks + " chests " + chests + " completed " + minigames.MinigameBase._completed + " gems " + Game.Settings.User.GetGemsCount() + " progress " + string.Join(",", Game.Player.InGameMinigamesProgress.Select(p => p.Key + ":" + p.Value))); continue; }
                if (line.StartsWith("img ")) { var go = Host.Commands.FindActive(line.Substring(4)); _out.WriteLine("img " + line.Substring(4) + " enabled=" + go.GetComponent<UnityEngine.UI.Image>().enabled); continue; }
                if (line == "mw") { var mw = UnityEngine.Object.FindObjectOfType<minigames.MoveWaterController>(); _out.WriteLine("mw sel=" + mw.selectedHex + " over=" + mw.overHex + " inter=" + mw.interactable + " slots=" + string.Join(",", mw.level.hexes.Select(h => h.name))); continue; }
                if (line.StartsWith("ray ")) { var p = line.Split(' '); var ped = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(float.Parse(p[1]), float.Parse(p[2])) }; var res = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>(); UnityEngine.EventSystems.EventSystem.current.RaycastAll(ped, res); _out.WriteLine("ray " + string.Join(" | ", res.Select(r => r.gameObject.name))); continue; }
                _out.WriteLine("> " + line);
                _out.WriteLine(Run(line));
            }
            _out.WriteLine(Log.ToString());
        }
    }
}
