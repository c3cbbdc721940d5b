/*
 * Runs a nonogram-style puzzle: a square grid of cells whose hidden solution comes from level
 * data, with number clues to the left of each row and above each column. ReloadFromData builds or
 * reuses the cell and clue objects, takes them from two pools, and sets each cell's solution.
 * Recalculate then writes the clue numbers from that solution. As the player toggles cells,
 * UpdateDigits re-checks the touched row and column against their clues and recolours them.
 * CheckWinCondition runs on pointer release, reload or restart. Drag state lives in static fields
 * that field slots write and read directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace minigames
{
    public class InvisiblePaintingBoard : MinigameBase
    {
        /// <summary>
        /// Distance in local units between the centres of neighbouring slots on both axes; the 22
        /// offsets in RecreateField are half of it, so positions land on slot centres.
        /// </summary>
        private const int SLOTS_DX_DY = 44;
        
        /// <summary>
        /// Three sprite sets handed to every clue slot of a line in UpdateNumber: one for a line
        /// whose clues are met, one for a line with more filled cells than the solution has, and
        /// one for any other unmatched line.
        /// </summary>
        public  List<Sprite>                NotEnoughDigits;
        public  List<Sprite>                ToManyDigits;
        public  List<Sprite>                CorrectDigits;
    
        /// <summary>
        /// Anchor in GameFolder's local space around which the whole grid, clues included, is
        /// centred.
        /// </summary>
        public int                              CenterX;
        public int                              CenterY;
        /// <summary>
        /// Size the current objects were built with; it stays 0 until the first build, so
        /// RemoveField skips the arrays while they are still null.
        /// </summary>
        private int                             FIELD_SIZE;
        private int                             DIGITS_SIZE;
        
        public Transform            GameFolder;
        public InvisiblePaintingLevelData       LevelData;
        /// <summary>
        /// Grid cells indexed [column, row]; column i grows rightward and row j grows downward from
        /// the top-left cell.
        /// </summary>
        private InvisiblePaintingSlot[,]        _slots;
        /// <summary>
        /// Row clues indexed [clue position, row], left of the grid; position 0 is the leftmost and
        /// gets the leading zero padding.
        /// </summary>
        private InvisiblePaintingSlot[,]        _hd_slots;
        /// <summary>
        /// Column clues indexed [column, clue position], above the grid; position 0 is the topmost.
        /// </summary>
        private InvisiblePaintingSlot[,]        _vd_slots;

        public GameObject           FieldSlotPrefab;
        public GameObject           DigitSlotPrefab;

        /// <summary>
        /// Deactivated slots kept for reuse when the grid size changes; field and clue slots use
        /// separate pools because they come from different prefabs.
        /// </summary>
        private List<InvisiblePaintingSlot>     _field_slots_pool = new List<InvisiblePaintingSlot>();
        private List<InvisiblePaintingSlot>     _digit_slots_pool = new List<InvisiblePaintingSlot>();
        
        /// <summary>
        /// Static drag state shared with every field slot: the cell where the press started, the
        /// filled state it was set to, and whether a drag is under way.
        /// </summary>
        public static int           DRAG_X;
        public static int           DRAG_Y;
        public static bool          DRAG_COLOR;
        public static bool          IS_DRAG = false;

        public InvisiblePaintingLevelData[] InvisiblePaintingLevels;

        /// <summary>
        /// Deactivates every cell and clue slot and puts each back into its pool so RecreateField
        /// can reuse them; the loop bounds must still be the old sizes, so ReloadFromData calls
        /// this before overwriting FIELD_SIZE and DIGITS_SIZE.
        /// </summary>
        private void RemoveField()
        {
            if (FIELD_SIZE > 0)
            {
                for (var i = 0; i < FIELD_SIZE; i++)
                {
                    for (var j = 0; j < FIELD_SIZE; j++)
                    {
                        _slots[i,j].gameObject.SetActive(false);
                        _field_slots_pool.Add(_slots[i,j]);
                    }
                }
                for (var i = 0; i < DIGITS_SIZE; i++)
                {
                    for (var j = 0; j < FIELD_SIZE; j++)
                    {
                        _hd_slots[i,j].gameObject.SetActive(false);
                        _digit_slots_pool.Add(_hd_slots[i,j]);
                    }
                }
                for (var i = 0; i < FIELD_SIZE; i++)
                {
                    for (var j = 0; j < DIGITS_SIZE; j++)
                    {
                        _vd_slots[i,j].gameObject.SetActive(false);
                        _digit_slots_pool.Add(_vd_slots[i,j]);
                    }
                }
            }
        }

        private void RecreateField()
        {
            // The grid plus clue band is FIELD_SIZE + DIGITS_SIZE slots wide; shifting by half of
            // (FIELD_SIZE - DIGITS_SIZE) centres that total. Example: FIELD_SIZE 10, DIGITS_SIZE 3
            // gives (7*44)/2 = 154, so start_x = CenterX - 154 + 22 + Dx = CenterX - 132 + Dx. The
            // y offset mirrors this because y grows upward.
            var start_x = CenterX - ((FIELD_SIZE - DIGITS_SIZE)*SLOTS_DX_DY)/2 + 22 + LevelData.Dx;
            var start_y = CenterY + ((FIELD_SIZE - DIGITS_SIZE)*SLOTS_DX_DY)/2 - 22 - LevelData.Dy;
            
            _slots = new InvisiblePaintingSlot[FIELD_SIZE, FIELD_SIZE];
            for (var i = 0; i < FIELD_SIZE; i++)
            {
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    var slot = CreateFieldSlot();
                    var pos = new Vector3(
                        start_x + (i*SLOTS_DX_DY),
                        start_y - (j*SLOTS_DX_DY),
                        0);
                    slot.transform.localPosition = pos;
                    _slots[i,j] = slot;
                }
            }

            // Row clues sit directly left of column 0, DIGITS_SIZE slot widths before it, and
            // share each row's y.
            var hd_start_x = start_x - DIGITS_SIZE*SLOTS_DX_DY;
            _hd_slots = new InvisiblePaintingSlot[DIGITS_SIZE, FIELD_SIZE]; 
            for (var i = 0; i < DIGITS_SIZE; i++)
            {
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    var slot = CreateDigitSlot();
                    var pos = new Vector3(
                        hd_start_x + (i*SLOTS_DX_DY),
                        start_y - (j*SLOTS_DX_DY),
                        0);
                    slot.transform.localPosition = pos;
                    _hd_slots[i,j] = slot;
                }
            }
            
            // Column clues sit directly above row 0, DIGITS_SIZE slot heights higher, and share
            // each column's x.
            var vd_start_y = start_y + DIGITS_SIZE*SLOTS_DX_DY;
            _vd_slots = new InvisiblePaintingSlot[FIELD_SIZE, DIGITS_SIZE]; 
            for (var i = 0; i < FIELD_SIZE; i++)
            {
                for (var j = 0; j < DIGITS_SIZE; j++)
                {
                    var slot = CreateDigitSlot();
                    var pos = new Vector3(
                        start_x + (i*SLOTS_DX_DY),
                        vd_start_y - (j*SLOTS_DX_DY),
                        0);
                    slot.transform.localPosition = pos;
                    _vd_slots[i,j] = slot;
                }
            }
        }

        /// <summary>
        /// Takes the last pooled field slot or, if the pool is empty, instantiates one under
        /// GameFolder keeping local coordinates. In both cases it is activated before being
        /// returned, because pooled slots were deactivated by RemoveField.
        /// </summary>
        public InvisiblePaintingSlot CreateFieldSlot()
        {
            InvisiblePaintingSlot invisiblePaintingSlot = null;
            if (_field_slots_pool.Count > 0)
            {
                var index = _field_slots_pool.Count - 1;
                invisiblePaintingSlot = _field_slots_pool[index];
                _field_slots_pool.RemoveAt(index);
            }
            else
            {
                var item = Instantiate(FieldSlotPrefab, Vector3.zero, Quaternion.identity);
                item.transform.SetParent(GameFolder, false);
                item.name = "slot";

                invisiblePaintingSlot = item.GetComponent<InvisiblePaintingSlot>();
            }
            
            invisiblePaintingSlot.gameObject.SetActive(true);
            
            return invisiblePaintingSlot;
        }
        
        /// <summary>
        /// Same pooling as CreateFieldSlot, but for clue slots and their own pool and prefab.
        /// </summary>
        public InvisiblePaintingSlot CreateDigitSlot()
        {
            InvisiblePaintingSlot invisiblePaintingSlot = null;
            if (_digit_slots_pool.Count > 0)
            {
                var index = _digit_slots_pool.Count - 1;
                invisiblePaintingSlot = _digit_slots_pool[index];
                _digit_slots_pool.RemoveAt(index);
            }
            else
            {
                var item = Instantiate(DigitSlotPrefab, Vector3.zero, Quaternion.identity);
                item.transform.SetParent(GameFolder, false);
                item.name = "digit";

                invisiblePaintingSlot = item.GetComponent<InvisiblePaintingSlot>();
            }
            
            invisiblePaintingSlot.gameObject.SetActive(true);
            
            return invisiblePaintingSlot;
        }

        /// <summary>
        /// Loads a level by index and brings the board to its starting state. Clues are refreshed
        /// and the win check runs at once, so a level with no solution cells counts as won straight
        /// away.
        /// </summary>
        public override void ReloadFromData(int level)
        {
            _completed = false;

            LevelData = InvisiblePaintingLevels[level];
            // A null entry falls back to the first level; an index outside the array throws before
            // this check is reached.
            if (LevelData == null)
            {
                LevelData = InvisiblePaintingLevels[0];
            }
            
            ReloadFromData();
            UpdateAllDigits();
            CheckWinCondition();
        }

        /// <summary>
        /// Rebuilds the objects only when the size changes; otherwise the existing slots are reused
        /// and only re-initialised.
        /// </summary>
        public void ReloadFromData()
        {
            var fs = LevelData.FieldSize;
            var ds = LevelData.DigitsSize;

            if (fs != FIELD_SIZE
                || ds != DIGITS_SIZE)
            {
                RemoveField();

                FIELD_SIZE = fs;
                DIGITS_SIZE = ds;

                RecreateField();
            }
            
            // Only cells listed in LevelData.Slots are reset; any cell left out keeps the solution
            // and filled state it had before.
            for (var i = 0; i < LevelData.Slots.Count; i++)
            {
                var x = LevelData.Slots[i].X;
                var y = LevelData.Slots[i].Y;
                _slots[x, y].InitSlot(LevelData.Slots[i].Checked, x, y);
            }

            // Clue numbers depend on the solution just set, so they must be written after the
            // cells are initialised.
            Recalculate();
        }

        /// <summary>
        /// Writes each line's clues as the lengths of its runs of solution cells, padded with
        /// leading zeros to DIGITS_SIZE. Example: a column with solution 1,1,0,1,0 and DIGITS_SIZE
        /// 3 gives runs [2,1], stored as [0,2,1]. A line with more runs than DIGITS_SIZE does not
        /// fit the clue array.
        /// </summary>
        private void Recalculate()
        {
            var digits = new List<int>();
            int current_digit = 0;

            for (var i = 0; i < FIELD_SIZE; i++)
            {
                digits.Clear();
                current_digit = 0;
                var is_digit_block = false; // блок (ячейки с цифрами)
                
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    if (GetCorrectChecked(i, j))
                    {
                        current_digit++;
                        is_digit_block = true;
                    }
                    else if (is_digit_block)
                    {
                        digits.Add(current_digit);
                        is_digit_block = false;
                        current_digit = 0;
                    }
                }

                // A run that reaches the last cell has no empty cell after it, so it is closed
                // here.
                if (is_digit_block)
                {
                    digits.Add(current_digit);
                }
                
                var empty_digits = DIGITS_SIZE - digits.Count;
                for (var e = 0; e < empty_digits; e++)
                {
                    digits.Insert(0, 0);
                }

                for (var j = 0; j < digits.Count; j++)
                {
                    _vd_slots[i, j].SetNumber(digits[j]);
                }
            }
            
            // Same run counting along each row, moving across columns, into the row clues.
            for (var j = 0; j < FIELD_SIZE; j++)
            {
                digits.Clear();
                current_digit = 0;
                var is_digit_block = false; // блок (ячейки с цифрами)
                
                for (var i = 0; i < FIELD_SIZE; i++)
                {
                    if (GetCorrectChecked(i, j))
                    {
                        current_digit++;
                        is_digit_block = true;
                    }
                    else if (is_digit_block)
                    {
                        digits.Add(current_digit);
                        is_digit_block = false;
                        current_digit = 0;
                    }
                }
                
                if (is_digit_block)
                {
                    digits.Add(current_digit);
                }
                
                var empty_digits = DIGITS_SIZE - digits.Count;
                for (var e = 0; e < empty_digits; e++)
                {
                    digits.Insert(0, 0);
                }

                for (var i = 0; i < digits.Count; i++)
                {
                    _hd_slots[i, j].SetNumber(digits[i]);
                }
            }
        }
        
        private bool IsFilled(int i, int j)
        {
            return _slots[i, j].Checked;
        }

        private bool GetCorrectChecked(int i, int j)
        {
            return  _slots[i, j].CorrectChecked;
        }

        /// <summary>
        /// Wins only when every cell's filled state equals its solution; matching clue numbers
        /// alone is not enough. On a win, dragging stops, the completed flag that field slots read
        /// is set, the solution is revealed and the base class is notified.
        /// </summary>
        public void CheckWinCondition()
        {
            var win = true;
            for (var i = 0; i < FIELD_SIZE; i++)
            {
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    if (!_slots[i,j].IsCorrect())
                    {
                        win = false;
                        // Only leaves the inner loop; the outer loop keeps going, but win stays
                        // false.
                        break;
                    }
                }
            }

            if (win)
            {
                IS_DRAG = false;
                _completed = true;

                PlayFinalAnimation();
                OnWinMinigame();
            }
        }

        /// <summary>
        /// Recolours every row and column; used after a load, when any line may have changed.
        /// </summary>
        private void UpdateAllDigits()
        {
            for (var j = 0; j < FIELD_SIZE; j++)
            {
                UpdateHorizontalDigits(j);
            }
            for (var i = 0; i < FIELD_SIZE; i++)
            {
                UpdateVerticalDigits(i);
            }
        }

        /// <summary>
        /// A toggled cell belongs to one row and one column, so only those two lines are
        /// re-checked.
        /// </summary>
        public void UpdateDigits(int i, int j)
        {
            UpdateHorizontalDigits(j);
            UpdateVerticalDigits(i);
        }

        /// <summary>
        /// Compares the player's filled runs in row j with its clue numbers. Example: the clue is
        /// [0,2,1] and the player fills 1,1,0,0,1, giving runs [2,1], padded to [0,2,1]; the row
        /// shows as correct even if the runs sit elsewhere than in the solution. Each call plays
        /// the sound for its outcome.
        /// </summary>
        private void UpdateHorizontalDigits(int j)
        {
            var count_all = 0;
            var count_checked = 0;

            var is_correct = true;
            List<int> current_digits = new List<int>();
            
            int current_digit = 0;
            var is_digit_block = false; // блок (ячейки с цифрами)
            for (var i = 0; i < FIELD_SIZE; i++)
            {
                var slot = _slots[i, j];
                if (slot.Checked)
                {
                    count_checked++;
                }

                if (slot.CorrectChecked)
                {
                    count_all++;
                }
                    
                if (slot.Checked)
                {
                    current_digit++;
                    is_digit_block = true;
                }
                else if (is_digit_block)
                {
                    current_digits.Add(current_digit);
                    is_digit_block = false;
                    current_digit = 0;
                }
            }

            if (is_digit_block)
            {
                current_digits.Add(current_digit);
            }

            // Equals DIGITS_SIZE, the width the clue arrays were built with.
            var digits_size = _hd_slots.GetLength(0);
            var empty_digits = digits_size - current_digits.Count;
            for (var e = 0; e < empty_digits; e++)
            {
                current_digits.Insert(0, 0);
            }
            
            for (var i = 0; i < current_digits.Count; i++)
            {
                if (_hd_slots[i, j].Number != current_digits[i])
                {
                    is_correct = false;
                    break;
                }
            }
            
            // Choice order matters: a matched line wins over an overfilled one. Example: 3
            // solution cells with 4 filled gives the overfilled set; 3 with 3 filled in the wrong
            // pattern keeps NotEnoughDigits.
            var sprites = NotEnoughDigits;
            if (is_correct)
            {
                MusicManager.playSingleSound("glyphs_complete_row");
                sprites = CorrectDigits;
            }
            else if (count_all < count_checked)
            {
                MusicManager.playSingleSound("glyphs_mess_up");
                sprites = ToManyDigits;
            }

            for (var i = 0; i < digits_size; i++)
            {
                _hd_slots[i,j].UpdateNumber(sprites, is_correct);
            }
        }

        /// <summary>
        /// Mirror of UpdateHorizontalDigits for column i against the column clues.
        /// </summary>
        private void UpdateVerticalDigits(int i)
        {
            var count_all = 0;
            var count_checked = 0;
            
            var is_correct = true;
            List<int> current_digits = new List<int>();
            
            int current_digit = 0;
            var is_digit_block = false; // блок (ячейки с цифрами)
            for (var j = 0; j < FIELD_SIZE; j++)
            {
                var slot = _slots[i, j];
                if (slot.Checked)
                {
                    count_checked++;
                }

                if (slot.CorrectChecked)
                {
                    count_all++;
                }
                    
                if (slot.Checked)
                {
                    current_digit++;
                    is_digit_block = true;
                }
                else if (is_digit_block)
                {
                    current_digits.Add(current_digit);
                    is_digit_block = false;
                    current_digit = 0;
                }
            }

            if (is_digit_block)
            {
                current_digits.Add(current_digit);
            }

            // _hd_slots' first dimension is DIGITS_SIZE, the same as _vd_slots' second, so the
            // width fits the column clues too.
            var digits_size = _hd_slots.GetLength(0);
            var empty_digits = digits_size - current_digits.Count;
            for (var e = 0; e < empty_digits; e++)
            {
                current_digits.Insert(0, 0);
            }
            
            for (var j = 0; j < current_digits.Count; j++)
            {
                if (_vd_slots[i, j].Number != current_digits[j])
                {
                    is_correct = false;
                    break;
                }
            }            
            
            var sprites = NotEnoughDigits;
            if (is_correct)
            {
                MusicManager.playSingleSound("glyphs_complete_row");
                sprites = CorrectDigits;
            }
            else if (count_all < count_checked)
            {
                MusicManager.playSingleSound("glyphs_mess_up");
                sprites = ToManyDigits;
            }

            for (var j = 0; j < digits_size; j++)
            {
                _vd_slots[i,j].UpdateNumber(sprites, is_correct);
            }
        }

        /// <summary>
        /// Keeps the current level and size and re-initialises its cells, which clears every player
        /// fill.
        /// </summary>
        public override void RestartMinigame()
        {
            IS_DRAG = false;
            _completed = false;

            ReloadFromData();
            UpdateAllDigits();
            CheckWinCondition();
        }

        /// <summary>
        /// Marks the game as skipped and completed, then plays the same reveal and win notification
        /// as a real solve.
        /// </summary>
        public override void SkipMinigame() 
        {
            _skipped = true;
            _completed = true;
            IS_DRAG = false;

            PlayFinalAnimation();
            OnWinMinigame();
        }

        /// <summary>
        /// Calls Hide on every row clue, column clue and cell; field cells use it to show the
        /// solution.
        /// </summary>
        private void PlayFinalAnimation()
        {
            for (var i = 0; i < DIGITS_SIZE; i++)
            {
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    var slot = _hd_slots[i, j];
                    slot.Hide();
                }
            }
                
            for (var i = 0; i < DIGITS_SIZE; i++)
            {
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    var slot = _vd_slots[j, i];
                    slot.Hide();
                }
            }
            
            for (var i = 0; i < FIELD_SIZE; i++)
            {
                for (var j = 0; j < FIELD_SIZE; j++)
                {
                    var slot = _slots[i, j];
                    slot.Hide();
                }
            }
        }
        
        /// <summary>
        /// Called on pointer release; the win is checked here rather than on each cell toggled
        /// during a drag.
        /// </summary>
        public void EndDrag()
        {
            IS_DRAG = false;
            CheckWinCondition();
        }
        
        
    }
}
