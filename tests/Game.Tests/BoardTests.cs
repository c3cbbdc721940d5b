using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class BoardTests : EngineTest
    {
        readonly ITestOutputHelper _out;
        public BoardTests(ITestOutputHelper o) { _out = o; }

        static MatchBoard Board => Object.FindObjectOfType<MatchManager>().GetGameBoard();
        static MatchBoardData Data => Game.Player.MatchBoardData;

        void Play(int level, UIConsts.SCENE_ID scene = UIConsts.SCENE_ID.MATCH3)
        {
            Boot("GameBoardScene");
            Game.Player.Tutorials = false;
            Run("wait 1");
            if (level != 1 || scene != UIConsts.SCENE_ID.MATCH3)
            {
                Game.Player.CurrentLevelNumber = level;
                Game.GameFlow.TransitToScene(scene);
            }
            Run("wait 5");
        }

        static Vector2 At(int x, int y) => Camera.main.WorldToScreenPoint(Board.GetCell(x, y).transform.position);

        string Drag(int x1, int y1, int x2, int y2)
        {
            Vector2 a = At(x1, y1), b = At(x2, y2);
            return Run($"drag {a.x:0} {a.y:0} {b.x:0} {b.y:0}");
        }

        static string Dump()
        {
            var b = Board; var sb = new System.Text.StringBuilder();
            for (int y = 0; y < b.BoardSize.y; y++)
            {
                for (int x = 0; x < b.BoardSize.x; x++)
                {
                    var c = b.GetCell(x, y);
                    char ch = c.ChipType > 0 ? (char)('0' + c.ChipType) : c.CellType == CellType.CT_Crate ? '#' : c.CellType == CellType.CT_Obstacle ? 'O'
                        : c.CellType == CellType.CT_ResourceVein ? 'V' : c.CellType == CellType.CT_TreasureChest ? 'T' : c.CellType == CellType.CT_Rune ? 'R' : c.Enabled ? '_' : '.';
                    sb.Append(ch);
                }
                sb.Append("   ");
                for (int x = 0; x < b.BoardSize.x; x++) { var c = b.GetCell(x, y); sb.Append(c.TileType == TileType.TT_None ? "." : ((int)c.TileType).ToString()); }
                sb.Append("   ");
                for (int x = 0; x < b.BoardSize.x; x++) { var c = b.GetCell(x, y); sb.Append(c.AreaIndex < 0 ? "-" : c.AreaIndex.ToString()); sb.Append(c.Locked ? "L" : c.Visible ? " " : "h"); }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        [Fact]
        public void Explore()
        {
            var path = "/tmp/bw/explore.txt";
            if (!System.IO.File.Exists(path)) return;
            var script = System.IO.File.ReadAllLines(path);
            var events = new List<string>();
            EventManager.OnOpenFormNeededEvent += e => events.Add("form " + e.Data["form"]);
            Play(int.Parse(script[0].Split(' ')[0]), script[0].EndsWith(" c") ? UIConsts.SCENE_ID.MATCH3_CHALLANGE : UIConsts.SCENE_ID.MATCH3);
            EventManager.OnOpenFormNeededEvent += e => events.Add("form " + e.Data["form"]);
            EventManager.OnShowObstaclePopupEvent += e => events.Add("obstaclepopup " + string.Join(",", e.Data.Select(p => p.Key + "=" + p.Value)));
            EventManager.OnObstacleItemCollectedEvent += e => events.Add("itemcollected " + e.Data["itemName"]);
            EventManager.OnBonusGoalAchieved += e => events.Add("bonusgoal " + string.Join(",", e.Data.Select(p => p.Key + "=" + p.Value)));
            EventManager.OnShowGoalAchievedPopup += e => events.Add("goalachieved");
            EventManager.OnCaveMarkerPositionChangedEvent += e => events.Add("cave " + string.Join(",", e.Data.Select(p => p.Key + "=" + p.Value)));
            foreach (var line in script.Skip(1))
            {
                var p = line.Split(' ');
                if (line == "dump") { _out.WriteLine(Dump()); continue; }
                if (line == "events") { _out.WriteLine(string.Join("\n", events)); events.Clear(); continue; }
                if (line == "state") { _out.WriteLine($"state {Board.BoardState} pause {Board.PauseType} moves {Data.MoveCount} score {Data.Scores.StarPoints} rect {Board.ActiveRect} area {Data.ActiveArea} res {string.Join(",", Game.Player.SavedActiveLevelData.BoardData.CollectedResources.Select(k => k.Key + ":" + k.Value))} items {string.Join(",", Game.Player.ObstacleItems)} fall {FallCellAction.FallCount} donotupdate {Board.DoNotUpdate}"); continue; }
                if (p[0] == "bdrag") { Drag(int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3]), int.Parse(p[4])); continue; }
                if (p[0] == "bclick") { var a = At(int.Parse(p[1]), int.Parse(p[2])); _out.WriteLine(Run($"press {a.x:0} {a.y:0}", $"release {a.x:0} {a.y:0}")); continue; }
                if (p[0] == "chips") { int x0 = int.Parse(p[1]), y0 = int.Parse(p[2]); for (int r = 3; r < p.Length; r++) for (int i = 0; i < p[r].Length; i++) { if (p[r][i] == '.') continue; var c = Board.GetCell(x0 + i, y0 + r - 3); c.ChipType = p[r][i] - '0'; c.UpdateChipObject(); } continue; }
                if (p[0] == "cheats") { MatchCheats.IsCheatEnabled = p[1] == "on"; continue; }
                if (p[0] == "unlock") { var e = new EventData("OnPlayObstacleUnlockAnimEvent"); e.Data["obstacleId"] = int.Parse(p[1]); Game.EventManager.CallOnPlayObstacleUnlockAnimEvent(e); continue; }
                if (p[0] == "ui") { var a = At(int.Parse(p[1]), int.Parse(p[2])); Run($"move {a.x:0} {a.y:0}"); _out.WriteLine($"somewindow {Game.GameFlow.IsSomeWindow()} timestop {Game.Player.TimeStop} over {UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()} mapinit {Object.FindObjectOfType<MatchManager>()._mapInitialized} pause {Board.PauseType} window {GameFlow.CurrentActiveWindowId}"); continue; }
                if (p[0] == "cm") { var c = Board.CellOnMouse; _out.WriteLine(c == null ? "cm null" : $"cm {c.BoardPos.x},{c.BoardPos.y} {c.CellType} ob {c.Obstacleid} chip {c.ChipType}"); continue; }
                if (p[0] == "at") { var a = At(int.Parse(p[1]), int.Parse(p[2])); var bp = Board.ScreenPosToBoardPos(a); _out.WriteLine($"at {a} -> {bp.x},{bp.y} cam {Camera.main.name} {Camera.main.transform.position} size {Camera.main.orthographicSize}"); continue; }
                if (p[0] == "autolow") { for (int k = 0; k < int.Parse(p[1]); k++) { var m = new List<Cell>(); Board.MatchCore.GetCanMatch(Board, m, Board.ActiveRect); if (m.Count < 2) { _out.WriteLine("no move"); break; } int best = 0; for (int j = 0; j < m.Count; j += 2) if (m[j].BoardPos.y > m[best].BoardPos.y) best = j; Drag(m[best].BoardPos.x, m[best].BoardPos.y, m[best + 1].BoardPos.x, m[best + 1].BoardPos.y); Run("wait 2.5"); _out.WriteLine($"moved {m[best].BoardPos.x},{m[best].BoardPos.y} rect {Board.ActiveRect} state {Board.BoardState}"); } continue; }
                if (p[0] == "moves") { Data.MoveCount = int.Parse(p[1]); continue; }
                if (p[0] == "data") { _out.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(p[1] == "veins" ? (object)Data.ResourceVeinsData.Select(v => new { v.Id, v.Type, v.Capacity, n = v.Cells.Count, v.AreaIndex }).ToList() : p[1] == "chests" ? Data.TreasureChestsData.Select(c => new { c.Id, c.Type, c.Pos.x, c.Pos.y, c.IsOpened, n = c.Cells.Count }).ToList() : p[1] == "obstacles" ? Data.ObstaclesData.Select(k => new { k.Key, k.Value.Type, k.Value.Required, k.Value.Item, k.Value.Unlocked, k.Value.ConnectedAreas, k.Value.UnlockedFromArea }).ToList() : (object)Data.BadgeStatistic, new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore, MaxDepth = 3 })); continue; }
                _out.WriteLine("> " + line);
                _out.WriteLine(Run(line));
            }
            _out.WriteLine(string.Join("\n", events));
            _out.WriteLine(Log.ToString());
            foreach (var e in EngineLoop.Exceptions.Distinct()) _out.WriteLine("EXC " + e.ToString().Split("\n").Take(4).Aggregate((a, b) => a + "\n" + b));
        }
    }
}
