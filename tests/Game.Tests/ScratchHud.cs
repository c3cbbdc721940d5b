using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScratchHud : EngineTest
    {
        readonly ITestOutputHelper _out;
        public ScratchHud(ITestOutputHelper o) { _out = o; }

        void P(string s) { _out.WriteLine(s); File.AppendAllText("/tmp/scratch/out.txt", s + "\n"); }

        [Fact]
        public void Explore()
        {
            File.WriteAllText("/tmp/scratch/out.txt", "");
            var cmds = File.ReadAllLines("/tmp/scratch/cmds.txt");
            int level = int.Parse(cmds[0]);
            Boot();
            Game.Player.CurrentLevelNumber = level;
            foreach (var t in (GameData.PowerUpType[])Enum.GetValues(typeof(GameData.PowerUpType)))
                if (t != GameData.PowerUpType.None && cmds[1].Contains(t.ToString())) Game.Player.PowerUpsState[t] = 0;
            Game.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
            for (int i = 2; i < cmds.Length; i++)
            {
                var c = cmds[i];
                if (c.StartsWith("!")) { P("> " + c + " = " + Eval(c.Substring(1))); continue; }
                P("> " + c);
                P(Run(c));
            }
            P("LOG:\n" + Log.ToString());
        }

        string Eval(string what)
        {
            var p = Game.Player;
            switch (what)
            {
                case "gems": return p.Gem.ToString();
                case "counters": { var s = ""; foreach (var k in p.PowerUpCounter.Keys) s += k + "=" + p.PowerUpCounter[k] + "/" + p.PowerUpsState[k] + "/" + p.PowerUpMeter[k] + " "; return s; }
                case "timestop": return p.TimeStop.ToString();
                case "moves": return p.MatchBoardData.MoveCount.ToString();
                case "scene": return Game.GameFlow.GetCurrentScene().ToString();
            }
            var board = UnityEngine.Object.FindObjectOfType<MatchManager>()?.GetGameBoard();
            if (what.StartsWith("cell "))
            {
                var a = what.Split(' '); var c = board.GetCell(int.Parse(a[1]), int.Parse(a[2]));
                if (c == null) return "null";
                var sp = Camera.main.WorldToScreenPoint(c.transform.position);
                return "chip=" + c.ChipType + " tile=" + c.TileType + " cellType=" + c.CellType + " screen=" + (int)sp.x + "," + (int)sp.y;
            }
            if (what == "grid")
            {
                var sb = new System.Text.StringBuilder();
                var r = board.ActiveRect;
                sb.Append("active=" + r + "\n");
                for (int y = (int)r.y; y <= r.w; y++) { for (int x = (int)r.x; x <= r.z; x++) { var c = board.GetCell(x, y); sb.Append(c == null ? " ." : (" " + (c.IsChip() ? c.ChipType.ToString() : "#"))); } sb.Append("\n"); }
                for (int y = (int)r.y; y <= r.w; y++) for (int x = (int)r.x; x <= r.z; x++) { var c = board.GetCell(x, y); if (c != null && c.IsChip()) { var sp = Camera.main.WorldToScreenPoint(c.transform.position); sb.Append("cell " + x + "," + y + " at " + sp + "\n"); y = 9999; break; } }
                return sb.ToString();
            }
            if (what.StartsWith("trig "))
            {
                var et = Find<UnityEngine.EventSystems.EventTrigger>(what.Substring(5));
                var r = "triggers=" + et.triggers.Count;
                foreach (var e in et.triggers) r += " " + e.eventID + ":" + e.callback.GetPersistentEventCount() + ":" + e.callback.GetPersistentTarget(0) + "." + e.callback.GetPersistentMethodName(0);
                return r;
            }
            if (what.StartsWith("hit "))
            {
                var a = what.Split(' ');
                var ped = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = new Vector2(float.Parse(a[1]), float.Parse(a[2])) };
                var list = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
                UnityEngine.EventSystems.EventSystem.current.RaycastAll(ped, list);
                var r = ""; foreach (var h in list) r += h.gameObject.name + "<" + h.gameObject.transform.parent?.name + " ";
                return r + " timestop=" + p.TimeStop + " window=" + Game.GameFlow.IsSomeWindow();
            }
            if (what.StartsWith("bv "))
            {
                var a = what.Split(' ');
                board.SetBoardValue((BoardValueType)Enum.Parse(typeof(BoardValueType), a[1]), a.Length > 2 ? int.Parse(a[2]) : 0, a.Length > 3 ? float.Parse(a[3]) : 0, BoardPos.Zero);
                return "ok";
            }
            if (what == "stats") { var b = p.MatchBoardData.BadgeStatistic; return "levelTiles=" + b.ClearedLevelTiles + "/" + b.TotalLevelTiles + " chests=" + b.TrasureChestsOpened + "/" + b.TrasureChestsTotal + " res=" + string.Join(",", p.SavedActiveLevelData.BoardData.CollectedResources) + " levels=" + p.CurrentLevelNumber + " lvlcompleted=" + p.LevelsCompleted; }
            if (what == "domove")
            {
                var list = new System.Collections.Generic.List<Cell>();
                board.MatchCore.GetCanMatch(board, list, board.ActiveRect, false);
                for (int i = 0; i + 1 < list.Count; i += 2)
                {
                    var a = Camera.main.WorldToScreenPoint(list[i].transform.position);
                    var b = Camera.main.WorldToScreenPoint(list[i + 1].transform.position);
                    if (a.x < 450 || a.x > 1450 || b.x < 450 || b.x > 1450 || a.y > 950 || b.y > 950 || a.y < 150 || b.y < 150) continue;
                    var cmd = string.Format("drag {0} {1} {2} {3}", (int)a.x, (int)a.y, (int)b.x, (int)b.y);
                    return cmd + " -> " + Run(cmd, "wait 2");
                }
                return "no move";
            }
            if (what == "modeask") { p.AlwaysMode = false; return "ok"; }
            if (what.StartsWith("setgems ")) { p.Gem = int.Parse(what.Substring(8)); return "ok"; }
            if (what.StartsWith("setmoves ")) { p.MatchBoardData.MoveCount = int.Parse(what.Substring(9)); return "ok"; }
            return "?";
        }
    }
}
