/*
 * Runs a tornado power-up that spins the chips around a board cell and then matches them away.
 * Start picks cells through GetCells and sends glowing chips straight to matching. It locks the
 * other cells into _cells, which has the per-cell lists _aZ and _selectTiles beside it, and spawns
 * the ring and dust effects. Update drives a four-second swirl that turns chips inside a growing
 * radius and animates the rings. FinishTornado then matches _cells and fades the rings, Clean
 * destroys the effects a second later, and End strips chain, ice and blocker cover and requests a
 * board refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tornado : PowerUpsBase
{
    private const float RotatorRadius = 2.5f;
    /// <summary>
    /// Update calls SetComplete once _time exceeds this value.
    /// </summary>
    public static float Duration = 4f;

    List<Cell> _cells;
    List<GameObject> _aRings;
    List<float> _aZ;
    List<bool> _selectTiles;

    Vector3 _center;
    Cell _centerCell;
    float _radius;

    /// <summary>
    /// Start uses this for ring spacing, and Update uses it for each ring's scale factor.
    /// </summary>
    int _ringCount = 20;

    float _time = 0;
    float _tornadoTime = 0;
    /// <summary>
    /// Length of the swirl in seconds. Update divides _tornadoTime by it to get a progress factor,
    /// then sets _tornadoTime to -1 once the factor reaches 1, so the swirl runs only once.
    /// </summary>
    float _tornadoEndTime = 4;
    float _curRadius = 0;

    GameObject _tornadoDust;

    ZActionWorker _worker = new ZActionWorker();

    Dictionary<Cell, WindData> _windDatas = new Dictionary<Cell, WindData>();

    public Tornado()
    {
        _aZ = new List<float>();
        _selectTiles = new List<bool>();
        _cells = new List<Cell>();
        _aRings = new List<GameObject>();
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    public override void Start()
    {
        base.Start();

        // Glowing chips go to matching at once and are locked, so the loop further down skips
        // them; only cells still unlocked join _cells.
        List<Cell> cells = Tornado.GetCells(GameData.PowerUpType.Tornado, _board, _pos);

        List<Cell> cellsToGo = new List<Cell>();

        foreach (Cell cell in cells)
        {
            if (cell.IsGlowingChip())
            {
                cellsToGo.Add(cell);
            }
        }

        _board.MatchCore.CheckPowerUpChips(_board, cellsToGo);
        foreach (Cell cell in cellsToGo)
        {
            GetCellAction updateGlowing = new GetCellAction(_board, cell, true);
            updateGlowing.SetCouldRefresh(false);

            _board.AddParalelAction(updateGlowing);
            cell.Locked = true;
        }

        _centerCell = _board.GetCell(_pos);
        _radius = RotatorRadius * MatchConsts.CELL_SIZE.y;
        _center = _centerCell.gameObject.transform.position;
        // Each cell added here gets one entry in _aZ and one in _selectTiles, so all three lists
        // share an index in Update.
        foreach (Cell cell in cells)
        {
            if (cell.Locked == false)
            {
                _cells.Add(cell);
                cell.Locked = true;
                _aZ.Add(0);
                _selectTiles.Add(false);
            }
        }

        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cellsToGo);

        GameObject container = _board.EffectsContainer;

        // With 20 rings z is 0.2, so the rings stack from -1.2 up to 2.6 above the center. Their
        // scale grows from 2 at n = 0 to about 2.90 at n = 19, which is (19/20) squared plus 2.
        // Update overwrites these scales on its first call.
        float z = _ringCount / 100f;
        for (int n = 0; n < _ringCount; n++)
        {
            GameObject ring = MatchAnimFabrik.InstantiateObjectWithName("TornadoRing", container);
            ring.transform.position = _center + new Vector3(0, -1.2f + z * n);
            float scale = n / (float)_ringCount;
            scale = (scale * scale) + 2;

            ring.transform.localScale = new Vector3(scale, scale, 1);

            _aRings.Add(ring);
        }

        _tornadoDust = MatchAnimFabrik.InstantiateObjectWithName("TornadoDust", container);
        _tornadoDust.transform.position = _center;
        MusicManager.playSound("tornado");
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> cells = new List<Cell>();

        // Scans a 5 by 5 square around pos and keeps the usable cells whose positions lie within
        // radius / 100 of the center cell's position.
        int r = 2;

        float radius = RotatorRadius * MatchConsts.CELL_SIZE.y;
        Vector3 center = board.GetCell(pos).transform.position;

        for (int i = -r; i <= r; i++)
        {
            for (int j = -r; j <= r; j++)
            {
                Cell tc = board.GetCell(pos.x + i, pos.y + j);

                if (Tornado.CanUseTornadoOnCell(board, tc))
                {
                    if (Vector3.Distance(tc.transform.position, center) <= radius / 100f)
                    {
                        cells.Add(tc);
                    }
                }
            }
        }

        return cells;
    }

    public override void End()
    {
        _windDatas.Clear();

        foreach (Cell cell in _cells)
        {
            // Only one kind of cover is removed per cell, checked in the order chain, ice,
            // blocker. A covered cell gets a GetTileAction and a crate check but is not unlocked
            // here; a cell without cover is unlocked.
            bool needDestroyBlocker = false;
            if (cell.IsChain())
            {
                cell.Chain = 0;
                cell.UpdateChainObject(_board);
                needDestroyBlocker = true;
            }
            else if (cell.IsIce())
            {
                cell.Ice = 0;
                cell.UpdateIceObject(_board);
                needDestroyBlocker = true;
            }
            else if (cell.IsBlocker())
                needDestroyBlocker = true;

            if (needDestroyBlocker)
            {
                GameObject.Destroy(cell.BlockerGameObject);
                cell.BlockerGameObject = null;

                _board.AddParalelAction(new GetTileAction(_board, cell));
                _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
            }
            else cell.Locked = false;
        }

        // The refresh is requested 0.25 seconds later as a parallel action, and BVT_EndBonus is
        // then set to 3.
        _board.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(RefreshType.RT_Normal);

        }, 0.25f));
        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 3, 0, BoardPos.Zero);

        _cells.Clear();

        var eData = new EventData("OnPowerUpUsedEvent");
        eData.Data["type"] = (int)_type;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eData);

        base.End();
    }

    public override void Update(float dt)
    {
        // Completes the power-up after Duration seconds; until then, queued _worker actions run
        // each frame.
        _time += dt;

        if (_time > Duration)
        {
            SetComplete();
        }
        else
        {
            _worker.UpdateActions(dt);
        }

        // _tornadoTime is set to -1 when the swirl finishes, which stops this block. On that last
        // frame FinishTornado runs first, and the rest of the block still runs once with factor at
        // or above 1.
        if (_tornadoTime >= 0)
        {
            _tornadoTime += dt;
            float factor = _tornadoTime / _tornadoEndTime;
            if (factor >= 1)
            {
                FinishTornado();
                _tornadoTime = -1;
            }

            // Chips turn by a fixed 0.2 radians each frame, whatever dt is, so the spin speed
            // depends on the frame rate.
            float ccwPI = 0.2f;
            float sin = Mathf.Sin(ccwPI);
            float cos = Mathf.Cos(ccwPI);

            // The capture radius grows linearly from 0 to 2% of _radius as factor goes from 0 to
            // 1.
            _curRadius = factor * _radius * 0.02f;

            // n and s advance for every cell, including cells skipped because they hold no chip,
            // so both keep pointing at tc's entry in _aZ and _selectTiles.
            int n = 0;
            int s = 0;
            foreach (Cell tc in _cells)
            {
                if (tc && tc.IsChip())
                {
                    Vector3 p = tc.ChipGameObject.transform.position;

                    // dz is this chip's stored vertical offset; it is subtracted from y here and
                    // again after the rotation below.
                    float dz = _aZ[n];
                    p.y -= dz;

                    p -= _centerCell.transform.position;

                    float dist = p.magnitude;

                    if (dist <= _curRadius)
                    {
                        // The first frame a chip is inside the radius, a tile of a type above
                        // TT_Normal_2 gets a GetTileAction; _selectTiles keeps this from happening
                        // again.
                        if (_selectTiles[s] == false)
                        {
                            _selectTiles[s] = true;
                            if (tc.TileType > TileType.TT_Normal_2)
                            {
                                _board.AddParalelAction(new GetTileAction(_board, tc));
                            }
                        }

                        // a works out to 1.5 - 2 * dist / _curRadius, clamped to 0..1. A chip
                        // turns fully within a quarter of the radius and not at all beyond three
                        // quarters; for example, dist 0.5 with _curRadius 1 gives a = 0.5.
                        float a = 1 - (dist * 2 - _curRadius / 2) / _curRadius;
                        a = Mathf.Min(1, a);
                        a = Mathf.Max(0, a);

                        Vector3 v;

                        v = new Vector3();
                        // Rotates p by -0.2 radians about the center, then blends the rotated and
                        // unrotated positions by a.
                        v.x = p.x * cos + p.y * sin;
                        v.y = -p.x * sin + p.y * cos;

                        v = v * a + p * (1 - a);

                        v += _centerCell.transform.position;
                        // dz changes each frame by a cubed times 0.022 times factor, so chips near
                        // the center and late in the swirl shift most; the new value is stored for
                        // the next frame.
                        dz += -a * a * a * 0.022f * factor;
                        v.y -= dz;
                        _aZ[n] = dz;
                        // localPosition is relative to the cell, so the cell's world position is
                        // subtracted from the target.
                        tc.ChipGameObject.transform.localPosition = (v - tc.transform.position);

                        // The chip's z euler angle drops by 0.2 times a each frame.
                        float angle = tc.ChipGameObject.transform.rotation.eulerAngles.z;
                        angle += -ccwPI * a;

                        var tor = tc.ChipGameObject.transform.rotation.eulerAngles;
                        tor.z = angle;

                        tc.ChipGameObject.transform.eulerAngles = tor;
                    }
                }

                n++;
                s++;
            }

            int aN = 0;
            // Ring alpha is factor to the power 0.2, times 0.8, so it rises fast at first: factor
            // 0.5 gives about 0.70.
            float aY = Mathf.Pow(factor, 0.2f) * 0.8f;
            foreach (GameObject go in _aRings)
            {
                float angle = go.transform.eulerAngles.z * Mathf.PI / 180;

                var vector = go.transform.position;

                float scale = aN / (float)_ringCount;

                // Lower rings turn faster: ring 0 adds -0.3 radians per frame, while ring 19 adds
                // about -0.11.
                angle += -ccwPI * (0.5f + (1f - scale));

                // x sways around the center by up to scale times 0.4, with each ring's phase
                // offset by aN (aN / 1 equals aN); y keeps the value set in Start.
                vector.x = _center.x + Mathf.Sin(factor * 10 + aN / 1) * scale * 40 / 100f;

                // Ring scale is 0.05 while _curRadius is 0 and grows with _curRadius and the
                // ring's index.
                scale = (10 + scale * (_curRadius * 150) / 2) / 200f;
                go.transform.localScale = new Vector3(scale, scale, 1);

                go.transform.position = vector;

                SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
                Color col = renderer.color;
                col.a = aY;
                renderer.color = col;

                var or = go.transform.eulerAngles;
                or.z = angle * (180 / Mathf.PI);

                go.transform.eulerAngles = or;
                aN++;
            }
        }
    }

    /// <summary>
    /// A cell qualifies if it holds an enabled, unlocked chip without CA_DontMove, or if it is a
    /// crate whatever its other state. In both cases it must also lie inside board.ActiveRect; a
    /// null cell gives false.
    /// </summary>
    static bool CanUseTornadoOnCell(MatchBoard board, Cell tc)
    {
        if (tc)
        {
            if ((tc.Enabled && tc.IsChip() && tc.Locked == false &&
                tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) == false) ||
                tc.CellType == CellType.CT_Crate)
            {
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                {
                    return true;
                }
            }
        }

        return false;
    }

    void FinishTornado()
    {
        // Matches every cell in _cells and queues one GetCellAction for all of them. Each ring
        // then moves down one unit with a random x shift between -1 and 1, turns 12 degrees and
        // fades out over one second.
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);
        _board.AddParalelAction(new GetCellAction(_board, _cells, false));

        foreach (GameObject go in _aRings)
        {
            Vector3 to = go.transform.position + new Vector3(Random.Range(0f, 2f) - 1, -1);
            LeanTween.move(go, to, 1f);
            LeanTween.rotateZ(go, go.transform.eulerAngles.z - 12, 1);

            var rend = go.GetComponent<SpriteRenderer>();
            Color c = rend.color;
            LeanTween.value(go, rend.color.a, 0, 1).setOnUpdate((float a) =>
            {
                c.a = a;
                rend.color = c;
            });
        }

        // Clean is queued on the board to run once the one-second ring tweens are done.
        _board.AddAction(new ExecuteAction(() =>
        {
            Clean();
        }, 1f));
    }

    void Clean()
    {
        // Emptying _aRings leaves later Update calls with no rings to loop over.
        GameObject.Destroy(_tornadoDust);

        foreach (GameObject go in _aRings)
        {
            GameObject.Destroy(go);
        }

        _aRings.Clear();

        SetComplete();
    }
}

/// <summary>
/// Holds a timer that starts at zero and a CellTremble; Tornado keeps these per cell in _windDatas,
/// which End clears.
/// </summary>
public class WindData
{
    public float Timer;
    public CellTremble Tremble;

    public WindData()
    {
        Timer = 0;
    }
}
