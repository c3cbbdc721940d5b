/*
 * Runs a pair-matching lockpicking minigame on a grid of colored pipes, 5 columns by 7 rows in
 * three colors, with a spring beside each row. CreateNewPossibleMatch picks two random pipes and
 * broadcasts their colors as the target pair. Each tap arrives through
 * OnMatchMinigameLockpickingEvent, and CheckMatch judges two orthogonally adjacent pipes against
 * AQueuePanel's colors. A correct pair is destroyed, then CorrectMatch trips springs beside
 * emptied rows, drops the rows above, refills the top row and picks a new target. The game is won
 * when every spring's sprite is cleared, and the board rebuilds itself when no adjacent target
 * pair remains.
 */
namespace minigames {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using System;

    public class LockpickingBoard : MinigameBase
    {

        /// <summary>
        /// Grid size in columns (x) and rows (y); row 0 is the top row, since CreateField places
        /// higher j lower on screen.
        /// </summary>
        int FIELD_SIZE_X = 5;
        int FIELD_SIZE_Y = 7;

        /// <summary>
        /// Spacing between slot positions, 82 units, used for both axes.
        /// </summary>
        const int SLOTS_DX_DY = 98 - 16;
        List<LockpickingSlot> _field_slots_pool = new List<LockpickingSlot>();

        public LockpickingLevelData LevelData;

        int CenterX = -188;
        int CenterY = 250;
        LockpickingSlot[,] _slots;

        /// <summary>
        /// Holds the last color drawn by GetRandomColor.
        /// </summary>
        [HideInInspector]
        public int ChipsTypes;
        public List<GameObject> ColoredPipesPrefabs;
        public GameObject FieldSlotPrefab;
        public LockpickingLevelData[] LockpiningLevels;
        /// <summary>
        /// Slots that held a pipe when the current target was chosen; index1 and index2 point into
        /// this list.
        /// </summary>
        public List<LockpickingSlot> possibleAims;
        /// <summary>
        /// matchedSlot is the first tapped pipe, shown with its selector; secondMatchedSlot is the
        /// second tap while CheckMatch runs.
        /// </summary>
        public LockpickingFieldSlot matchedSlot;
        public LockpickingFieldSlot secondMatchedSlot;
        GameObject matchedPipe;
        GameObject secondMatchedPipe;
        /// <summary>
        /// True while a first pipe is selected and the next tap will be judged as the second.
        /// </summary>
        bool selector = false;
        public LockpickingQueuePanel AQueuePanel;
        int index1;
        int index2;
        public Transform SlotContainer;

        void CreateField()
        {
            int startX = CenterX, startY = CenterY;
            _slots = new LockpickingSlot[FIELD_SIZE_X, FIELD_SIZE_Y];
            for (int i = 0; i < FIELD_SIZE_X; i++)
            {
                for (int j = 0; j < FIELD_SIZE_Y; j++)
                {
                    var slot = CreateFieldSlot();
                    slot.name = "Slot_" + i + "_" + j;
                    // Slot (i, j) goes to (CenterX + 82i, CenterY - 82j), so slot (2, 3) lands at
                    // (-24, 4).
                    Vector3 pos = new Vector3(startX + i * SLOTS_DX_DY, startY - j * SLOTS_DX_DY, 0);
                    slot.transform.localPosition = pos;
                    _slots[i, j] = slot;
                    int randomColor = GetRandomColor();
                    // AddPipe takes y before x, so j is passed as the row and i as the column.
                    _slots[i, j].AddPipe(ColoredPipesPrefabs[randomColor], randomColor, j, i);
                }
            }
        }
        /// <summary>
        /// The check ignores order: the pair matches when its two colors equal AQueuePanel's colorA
        /// and colorB either way round.
        /// </summary>
        bool IsCorrectMatch(int colorA, int colorB)
        {
            return (AQueuePanel.colorA == colorA && AQueuePanel.colorB == colorB)
            ||
           (AQueuePanel.colorA == colorB && AQueuePanel.colorB == colorA);
        }

        /// <summary>
        /// Returns 0 when the pipes are not adjacent, -1 for the wrong colors and 1 for a match. In
        /// both failure cases the selection moves to the second pipe so it becomes the new first
        /// tap, and only a match leaves both fields set.
        /// </summary>
        public int CheckMatch()
        {
            // Adjacency uses Manhattan distance: (1,2) and (2,2) give 1 and pass, (1,2) and (2,3)
            // give 2, and tapping the same pipe twice gives 0.
            if (Mathf.Abs(matchedSlot.pipexPos - secondMatchedSlot.pipexPos) + Mathf.Abs(matchedSlot.pipeyPos - secondMatchedSlot.pipeyPos) != 1)
            {
                matchedSlot.DisallowSelector();
                secondMatchedSlot.AddSelector();
                matchedSlot = secondMatchedSlot;
                secondMatchedSlot = null;
                return 0;
            }
            else if (!IsCorrectMatch(secondMatchedSlot.color, matchedSlot.color))
            {
                matchedSlot.DisallowSelector();
                secondMatchedSlot.AddSelector();
                matchedSlot = secondMatchedSlot;
                secondMatchedSlot = null;
                return -1;
            }
            return 1;
        }

        public LockpickingSlot CreateFieldSlot()
        {
            LockpickingSlot slot = null;
            // Reuses the most recently pooled slot if there is one; otherwise instantiates a new
            // one under SlotContainer without keeping its world position.
            if (_field_slots_pool.Count > 0)
            {
                int i = _field_slots_pool.Count - 1;
                slot = _field_slots_pool[i];
                _field_slots_pool.RemoveAt(i);
            }
            else
            {
                GameObject pref_slot = Instantiate(FieldSlotPrefab, Vector3.zero, Quaternion.identity);

                pref_slot.transform.SetParent(SlotContainer, false);
                slot = pref_slot.GetComponent<LockpickingSlot>();
            }
            slot.gameObject.SetActive(true);

            return slot;
        }

        public override void ReloadFromData(int level)
        {
            _completed = false;
            selector = false;
            LevelData = LockpiningLevels[level];
            // A null entry falls back to level 0; an index outside the array throws instead.
            if (LevelData == null)
            {
                LevelData = LockpiningLevels[0];
            }
            // Skipped on the first load, when no field exists yet.
            if (_slots != null) RemoveField();
            ReloadFromData();
            CreateNewPossibleMatch();

        }

        /// <summary>
        /// Trips the spring of every row that is now empty and has Springs[i] == 1.
        /// LevelData.Springs and _springs are indexed by row, so each needs an entry for every row
        /// in rowst.
        /// </summary>
        public void CheckMoveCondition(List<int> rowst)
        {
            _rowsStates = rowst;
            for (int i = 0; i < _rowsStates.Count; i++)
            {
                if (_rowsStates[i] == 0 && LevelData.Springs[i] == 1)
                {
                    MoveSpring(_springs[i]);
                }
            }

        }
        void MoveSpring(GameObject spring)
        {
            MusicManager.playSound("lockpicking_tumbler_tripped");
            RectTransform sprRect = spring.GetComponent<RectTransform>();
            float begX = sprRect.anchoredPosition.x;
            // Slides the spring 60 units right over 0.2 s, then clears its sprite;
            // CheckWinCondition runs after each spring finishes.
            float endX = begX + 60;
            LeanTween.value(spring,
                        begX,
                        endX, .2f)
            .setOnUpdate((float val) => {
                sprRect.anchoredPosition = new Vector2(val, sprRect.anchoredPosition.y);
            })
            .setOnComplete(
                () =>
                {
                    spring.GetComponent<Image>().sprite = null;
                    CheckWinCondition();

                }
                );

        }
        void CheckWinCondition()
        {
            // A spring counts as done once its sprite is null, which covers both tripped springs
            // and springs created without a sprite.
            bool win = true;
            for (int i = 0; i < _springs.Count; i++)
            {
                if (_springs[i].GetComponent<Image>().sprite != null)
                {
                    win = false;
                }
            }
            if (win)
            {
                _completed = true;
                OnWinMinigame();
            }
        }
        void RemoveField()
        {
            // The check is true for any positive grid size; every slot and spring object is
            // destroyed and the spring list is emptied.
            if (FIELD_SIZE_X > 0 || FIELD_SIZE_Y > 0) {
        
            for (int i = 0; i < FIELD_SIZE_X; i++) 
            {
                for (int j = 0; j < FIELD_SIZE_Y; j++)
                {
                    Destroy(_slots[i, j].gameObject);
                }
            }
            for (int i = 0; i < _springs.Count; i++)
            {
                Destroy(_springs[i].gameObject);
            }
                _springs.Clear();
            }
        }

        public int GetRandomColor()
        {
            // Random.Range with int bounds excludes the maximum, so this returns 0, 1 or 2, and
            // ColoredPipesPrefabs needs at least three entries.
            ChipsTypes = UnityEngine.Random.Range(0, 3);
            return ChipsTypes;
        }

        public void ReloadFromData()
        {
            CreateField();

            for (int i = 0; i < LevelData.Springs.Count; i++)
            {
                // One spring per Springs entry, placed at (225, 250 - 83i); the third (i = 2) goes
                // to (225, 84).
                GameObject sprt = Instantiate(AQueuePanel.spring, new Vector3(225,250-83*i,0)
                                                                , Quaternion.identity);
                sprt.transform.SetParent(SlotContainer, false);
                sprt.GetComponent<Image>().SetNativeSize();
                // A 0 entry makes the spring invisible and sprite-less, so it already counts as
                // done in CheckWinCondition.
                if (LevelData.Springs[i] == 0)
                {
                    Color newColor = sprt.GetComponent<Image>().color;
                    var c = sprt.GetComponent<Image>();
                    c.sprite = null;
                    newColor.a = 0;
                    c.color = newColor;
                }
                _springs.Add(sprt);
            }

        }

        public LockpickingSlot GetSlot(int x, int y)
        {
            return _slots[x, y];
        }

        /// <summary>
        /// Scans every vertically adjacent, then every horizontally adjacent, pair of filled slots
        /// for the target colors in either order. With target colors 0 and 2, a 2 above a 0 or a 0
        /// left of a 2 returns true. It reads the pipes picked by the last CreateNewPossibleMatch,
        /// so it must run after that call.
        /// </summary>
        public bool IsMovesExists()
        {
            int color0 = possibleAims[index1].pipeInSlot.color;
            int color1 = possibleAims[index2].pipeInSlot.color;
            int minX = 0;
            int maxX = FIELD_SIZE_X - 1;

            for (int prevY = 0; prevY < FIELD_SIZE_Y - 1; prevY++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    var prevPipe = GetSlot(x, prevY).pipeInSlot;
                    if (prevPipe != null)
                    {
                        var curPipe = GetSlot(x, prevY + 1).pipeInSlot;
                        if (curPipe == null)
                        {

                            continue;
                        }

                        int prevType = prevPipe.color;
                        int curType = curPipe.color;
                        if ((prevType == color0 && curType == color1)
                            || (prevType == color1 && curType == color0))
                        {

                            return true;
                        }
                    }
                }
            }
            for (int y = 0; y < FIELD_SIZE_Y; y++)
            {
                for (int prevX = minX; prevX < maxX; prevX++)
                {
                    if (GetSlot(prevX, y).pipeInSlot != null && GetSlot(prevX + 1, y).pipeInSlot != null)
                    {
                        int cur = GetSlot(prevX, y).pipeInSlot.color;
                        int next = GetSlot(prevX + 1, y).pipeInSlot.color;
                        if ((cur == color0 && next == color1)
                            || (cur == color1 && next == color0))
                        {
                            return true;
                        }

                    }
                }
            }
            return false;
        }
        public override void RestartMinigame()
        {
            selector = false;
            _completed = false;
            RemoveField();
            ReloadFromData();
            CreateNewPossibleMatch();
        }

        public override void SkipMinigame()
        {

            _skipped = true;
            _completed = true;
            OnWinMinigame();
        }

        /// <summary>
        /// Lists every slot holding a pipe, column by column.
        /// </summary>
        List<LockpickingSlot> GetPossibleAims()
        {
            List<LockpickingSlot> res = new List<LockpickingSlot>();
            for (int i = 0; i < FIELD_SIZE_X; i++)
            {
                for (int j = 0; j < FIELD_SIZE_Y; j++)
                {
                    if (_slots[i, j].pipeInSlot != null)
                    {
                        res.Add(_slots[i, j]);
                    }
                }
            }
            return res;
        }

        void CreateNewPossibleMatch()
        {
            possibleAims = GetPossibleAims();
            // index1 and index2 are drawn separately and can be equal, in which case the target is
            // one color twice, such as 1 and 1. An empty field leaves possibleAims empty and the
            // lookup below throws.
            index1 = UnityEngine.Random.Range(0, possibleAims.Count);
            index2 = UnityEngine.Random.Range(0, possibleAims.Count);
            int color0 = possibleAims[index1].pipeInSlot.color;
            int color1 = possibleAims[index2].pipeInSlot.color;
            // IsCorrectMatch compares taps against AQueuePanel.colorA and colorB, not against
            // these event values.
            EventData data = new EventData("OnRightMatchMinigameLockpickingEvent");
            data.Data["element1"] = color0;
            data.Data["element2"] = color1;
            GameManager.Instance.EventManager.CallOnRightMatchMinigameLockpickingEvent(data);
        }

        void OnMatchMinigameLockpickingEvent(EventData e)
        {
            // Second tap: a correct pair hides the first selector, shrinks and destroys both
            // pipes, and starts CorrectMatch; for a wrong pair, CheckMatch has already moved the
            // selection.
            if (selector)
            {
                secondMatchedPipe = (GameObject)e.Data["matchedSlot"];
                secondMatchedSlot = secondMatchedPipe.GetComponent<LockpickingFieldSlot>();

                if (CheckMatch() == 1)
                {
                    matchedSlot.DisallowSelector();
                    secondMatchedSlot.DestroySlot();
                    matchedSlot.DestroySlot();
                    selector = false;
                    StartCoroutine("CorrectMatch");

                }

            }
            else
            {

                // First tap: remember this pipe and show its selector.
                matchedPipe = (GameObject)e.Data["matchedSlot"];
                matchedSlot = matchedPipe.GetComponent<LockpickingFieldSlot>();
                matchedSlot.AddSelector();
                selector = true;
            }
        }

        IEnumerator CorrectMatch()
        {
            // Waits past the 0.1 s shrink in DestroySlot so both pipes are destroyed; Unity then
            // reports those pipeInSlot references as null, and GetRowsStates sees the holes.
            yield return new WaitForSeconds(.35f);
            _rowsStates = GetRowsStates();
            CheckMoveCondition(_rowsStates);
            MusicManager.playSound("lockpicking_match_made");
            // Each TryFallPipes pass moves everything above an empty row down one row; the second
            // pass, on fresh row states, handles a match that emptied two rows at once.
            yield return new WaitForSeconds(TryFallPipes(_rowsStates));
            _rowsStates = GetRowsStates();
            yield return new WaitForSeconds(TryFallPipes(_rowsStates));
            CreateNewPossibleMatch();
            // If the new target pair is adjacent nowhere, the parent gets OutOfMoves and the board
            // rebuilds 1.4 s later.
            if (!IsMovesExists())
            {
                transform.parent.SendMessage("OutOfMoves", this);
                Invoke("RestartMinigame", 1.4f);
            }
        }
        public static Vector3 PipePos(int x, int y)
        {
            return SlotPos(x, y);
        }

        /// <summary>
        /// Grid offset of cell (x, y) at 82 units per cell, with no centre offset and y growing
        /// upward: (2, 3) gives (164, 246, 0).
        /// </summary>
        public static Vector3 SlotPos(int x, int y)
        {
            return new Vector3(x * SLOTS_DX_DY, y * SLOTS_DX_DY, 0);
        }

        void Awake()
        {
            // The event is static, so OnDestroy unsubscribes to stop a destroyed board from
            // receiving taps.
            EventManager.OnMatchMinigameLockpickingEvent += OnMatchMinigameLockpickingEvent;
        }

        void OnDestroy()
        {
            EventManager.OnMatchMinigameLockpickingEvent -= OnMatchMinigameLockpickingEvent;
        }
        #region System

        /// <summary>
        /// Holds 1 for each row with at least one pipe and 0 for an empty row.
        /// </summary>
        List<int> _rowsStates = new List<int>();

        List<GameObject> _springs = new List<GameObject>();

        List<int> GetRowsStates()
        {
            List<int> res = new List<int>();
            for (int i = 0; i < FIELD_SIZE_Y; i++)
            {
                res.Add(0);
            }
            for (int j = 0; j < FIELD_SIZE_Y; j++)
            {
                for (int i = 0; i <= FIELD_SIZE_X - 1; i++)
                {
                    if (_slots[i, j].pipeInSlot != null)
                    {
                        res[j] = 1;
                    }
                }
            }

            return res;
        }

        float DropPipesToRow(int toRow, int fromRow)
        {
            for (int i = 0; i < FIELD_SIZE_X; i++)
            {
                // TakePipe clears the source slot; a column with no pipe in fromRow leaves toRow's
                // slot as it is.
                var pipe = GetSlot(i, fromRow).TakePipe();
                if (pipe != null)
                {
                    var slot = GetSlot(i, toRow);
                    pipe.FallPipe(slot);
                }
            }

            // Fixed wait matching the 0.2 s fall tween.
            return 0.2f;
        }

        float DropNewPipesToRow()
        {
            for (int i = 0; i < FIELD_SIZE_X; i++)
            {
                int randomColor = GetRandomColor();
                var slot = _slots[i, 0];
                slot.AddPipe(ColoredPipesPrefabs[randomColor], randomColor, 0, i);

                Vector3 pos = Vector3.zero;
                // Each new pipe starts one cell spacing (82) above its slot, so FallPipe animates
                // it down into row 0.
                pos.y = 82;
                slot.pipeInSlot.GetComponent<RectTransform>().localPosition = pos;

                if (slot.pipeInSlot != null)
                {
                    var _slot = GetSlot(i, 0);
                    slot.pipeInSlot.FallPipe(_slot);
                }
            }

            return 0.2f;
        }

        float TryFallPipes(List<int> rowsStates)
        {
            float resWaitTime = 0f;
            // Scans from the bottom row up. An empty row y pulls row y-1 down into it and marks
            // y-1 empty, so the gap climbs until row 0 is refilled. With only row 4 empty, rows 3,
            // 2, 1 and 0 each drop one row and row 0 gets new pipes. It reads the _rowsStates
            // field, which is the same list as the argument in both calls from CorrectMatch.
            for (int y = FIELD_SIZE_Y - 1; y >= 0; y--)
            {


                if (_rowsStates[y] == 0)
                {
                    int resY = y - 1;
                    if (resY == -1)
                    {
                        MusicManager.playSound("lockpicking_clear_row");
                        resWaitTime = Mathf.Max(resWaitTime, DropNewPipesToRow());
                        _rowsStates = GetRowsStates();

                    }
                    else
                    {
                        _rowsStates[resY] = 0;
                    resWaitTime = Mathf.Max(resWaitTime, DropPipesToRow(y, resY));
                    }

                }
            }

            return resWaitTime;
        }
        #endregion

    }

}
