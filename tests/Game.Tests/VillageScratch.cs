using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class VillageScratch : EngineTest
    {
        [Fact]
        public void Explore()
        {
            var script = File.ReadAllLines("/tmp/vt/scratch.txt");
            Boot();
            var outp = new System.Text.StringBuilder();
            foreach (var line in script)
            {
                if (line.StartsWith("!"))
                {
                    var parts = line.Substring(1).Split(' ', 2);
                    switch (parts[0])
                    {
                        case "level": Game.Player.CurrentLevelNumber = int.Parse(parts[1]); break;
                        case "village": Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE); break;
                        case "res": var p = parts[1].Split(' '); Game.Player.Resources[(ResourceType)Enum.Parse(typeof(ResourceType), p[0])] = float.Parse(p[1]); break;
                        case "item": var q = parts[1].Split(' '); Game.Player.AddItem((GameData.ItemType)Enum.Parse(typeof(GameData.ItemType), q[0]), int.Parse(q[1])); break;
                        case "dialog": Game.Player.SetDialogShowed(parts[1]); break;
                        case "rune": for (int i = 0; i < int.Parse(parts[1]); i++) Game.Player.ChronicleRunes.Add(GameData.ItemType.CronicleRune1); break;
                        case "quest": Game.Player.CurrentQuests.Add(parts[1]); break;
                        case "achieved": Game.Player.TributeAchivedlevel = int.Parse(parts[1]); break;
                        case "upg": { var u = parts[1].Split(' '); Game.Settings.SetUpgradeProgress(u[0], int.Parse(u[1])); break; }
                        case "clickupg": { foreach (var it in UnityEngine.Object.FindObjectsOfType<UpgradeItemUIController>()) if (it.Type.ToString() == parts[1]) outp.AppendLine("clickupg " + UnityEngine.EventSystems.UIClick.Click(it.gameObject) + " " + it.gameObject.activeInHierarchy); EngineLoop.Frame(); break; }
                        case "tut": Game.Player.SetTutorialShowed(parts[1]); break;
                        case "dump": outp.AppendLine("DUMP " + parts[1] + " = " + Eval(parts[1])); break;
                        case "log": outp.Append(Log.ToString()); Log.GetStringBuilder().Clear(); break;
                    }
                    continue;
                }
                outp.AppendLine("> " + line);
                outp.Append(Run(line));
            }
            outp.Append(Log.ToString());
            File.WriteAllText("/tmp/vt/out.txt", outp.ToString());
        }

        [Fact]
        public void ExploreMap()
        {
            Boot();
            Run("type InputField Anna", "click NewUserButtonOkForce", "wait 20", "click ButtonClose", "wait 1");
            Game.Player.SetTutorialShowed("Tutorial_8");
            var outp = new System.Text.StringBuilder();
            foreach (var tag in new[] { "SuperMapCamera", "SuperMapCameraBig", "EyeBallCamera" }) { var c = new GameObject(tag, typeof(Camera)); c.tag = tag; UnityEngine.Object.DontDestroyOnLoad(c); }
            Run("click ButtonPlayNextLevel/ButtonPlayNextLevel", "wait 1", "click PlayWindowPlayButton", "wait 8");
            var creator = Game.GameFlow.GetUICreator();
            creator.GetOrCreateForm(UIConsts.FORM_ID.SUPER_MAP_WINDOW); creator.GetOrCreateForm(UIConsts.FORM_ID.EYEBALL_MAP_WINDOW);
            var sm = GameObject.Find("UICanvas/match_3_main_menu/Map/SuperMap");
            outp.AppendLine("supermap " + (sm != null));
            var comp = sm.AddComponent<SuperMap>();
            outp.Append(Run("wait 2", "scene"));
            foreach (var line in File.ReadAllLines("/tmp/vt/map.txt")) { if (line.StartsWith("!")) { var ps = line.Substring(1).Split(' ', 2); if (ps[0] == "sunburst") Game.Player.Sunburst = true; if (ps[0]=="finish") { var e = new EventData("OnOpenFormNeededEvent"); e.Data["form"] = UIConsts.FORM_ID.FINISHLEVEL_WINDOW; Game.EventManager.CallOnOpenFormNeededEvent(e); } if (ps[0]=="gems") Game.Player.Gem = int.Parse(ps[1]); if (ps[0]=="dump") outp.AppendLine("DUMP jump " + Game.Player.MatchBoardData.JumpUsed + " gems " + Game.Player.Gem + " eye " + Game.Player.EyeBallMapOpened + " free " + Game.Player.UnlockMapFreeButton + " cam " + Camera.main.transform.position + " timestop " + Game.Player.TimeStop); continue; } outp.AppendLine("> " + line); outp.Append(Run(line)); }
            outp.Append(Log.ToString());
            File.WriteAllText("/tmp/vt/out.txt", outp.ToString());
        }

        static string Eval(string what)
        {
            var p = Game.Player;
            switch (what)
            {
                case "upgrades": { var s = ""; foreach (var kv in p.UpgradesProgress) s += kv.Key + "=" + kv.Value + " "; return s; }
                case "res": return p.Resources[ResourceType.Gold] + "/" + p.Resources[ResourceType.Wood] + "/" + p.Resources[ResourceType.Stone] + " gems " + p.Gem + " lives " + p.Lives;
                case "quests": return string.Join(",", p.CurrentQuests) + " tributes " + p.TributesCount + " achieved " + p.TributeAchivedlevel + " level " + p.CurrentLevelNumber;
                case "dialogs": return string.Join(",", p.ShowedDialogs);
                case "tuts": return string.Join(",", p.TutorialsShowed);
            }
            return "?";
        }
    }
}
