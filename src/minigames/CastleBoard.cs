/*
 * Runs a 3-by-5 placement puzzle and also serves as an in-editor level authoring tool. Items sit
 * in grid slots, and the player swaps pairs of items until every clue rule on the level is
 * satisfied. Loading a level clears the pooled items and rule objects, places items from the
 * level's slot list, creates one rule object per rule entry, and then evaluates the rules. Each
 * evaluation finds the rule's two or three items on the grid, tests relations between consecutive
 * items, and on any change of result flips the rule's checked state with a sound. The win is
 * declared once no rule is left unsolved outside editor mode. The grid, the selected slot, the
 * rule list and the static editor flag are shared by the play path and the editing path.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace minigames
{
    public class CastleBoard : MinigameBase
    {
        /// <summary>
        /// Grid size in columns (x) and rows (y); level slot lists use the flat index row * WIDTH +
        /// column, so a full board has 3 * 5 = 15 entries.
        /// </summary>
        public const int WIDTH = 3;
        public const int HEIGHT = 5;

        /// <summary>
        /// Static, so every board instance shares it. While set, it disables winning and routes
        /// clicks to editing actions.
        /// </summary>
        public static bool IS_EDITOR_MODE = false;
        
        /// <summary>
        /// Scene slots gathered here; Awake places each one into _slots at its own X, Y.
        /// </summary>
        public List<CastleSlot> SlotsTemp;
        /// <summary>
        /// Pooled item objects, indexed by item id in CreateItems, ChangeItemInSlot and the editor
        /// reload. Lookups elsewhere compare Item.Id, so pool position and Id must agree.
        /// </summary>
        public List<CastleItem> ItemsPool;
        public List<Sprite> ItemsSprites;
        public List<Sprite> SymbolsSprites;
        /// <summary>
        /// Indexed by (int)ERuleShape in CreateRuleByShape, so the prefab order must follow the
        /// enum order.
        /// </summary>
        public List<GameObject> RulesPrefabs;
        public List<CastleLevelData> Levels;
        
        public CastleLevelData LevelData;
        public RectTransform RulesContainer;

        private Camera _uiCamera;
        private RectTransform _canvasRect;
        private float _canvasScale;
        private CastleSlot _selectedSlot;
        private CastleRule _highlightedRule;
        private List<CastleRule> _rules = new List<CastleRule>();
        /// <summary>
        /// Indexed [x][y], column first. Entries stay null for any position that no SlotsTemp slot
        /// claims.
        /// </summary>
        private List<List<CastleSlot>> _slots = new List<List<CastleSlot>>();
        public TextMeshProUGUI RuleText;

        /// <summary>
        /// Detaches and hides every pooled item, then empties each slot reference. The null check
        /// skips grid positions with no slot.
        /// </summary>
        private void ClearSlots()
        {
            for (int i = 0; i < ItemsPool.Count; i++)
            {
                ItemsPool[i].ATransform.SetParent(null, false);
                ItemsPool[i].AGameObject.SetActive(false);
            }
            
            for (int i = 0; i < WIDTH; i++)
            {
                for (int j = 0; j < HEIGHT; j++)
                {
                    if (_slots[i][j])
                    {
                        _slots[i][j].Item = null;
                    }
                }
            }
        }

        private void ClearRules()
        {
            for (int i = 0; i < _rules.Count; i++)
            {
                // Immediate destruction removes the rule objects before new ones are created in
                // the same frame during a reload.
                DestroyImmediate(_rules[i].AGameObject);
            }
            _rules.Clear();
        }

        /// <summary>
        /// Resets selection and highlight as well, so no reference survives into the next level.
        /// </summary>
        private void ClearBoardForce()
        {
            _selectedSlot = null;
            _highlightedRule = null;
            ClearSlots();
            ClearRules();
        }

        /// <summary>
        /// level must be a valid index into Levels. Only a null entry falls back to the first
        /// level.
        /// </summary>
        public override void ReloadFromData(int level)
        {
            LevelData = Levels[level];
            
            if (LevelData == null)
            {
                LevelData = Levels[0];
            }
            ReloadFromData();
        }
        
        /// <summary>
        /// Items are placed before rules because CreateRules ends with a win check that reads item
        /// positions. _completed is reset so that Update resumes input.
        /// </summary>
        public void ReloadFromData()
        {
            ClearBoardForce();
            _completed = false;
            CreateItems();
            CreateRules();
        }

        /// <summary>
        /// Each entry's x field holds the item id for that cell, and a negative id leaves the cell
        /// empty. Index i maps to column i % 3 and row i / 3: for example, i = 7 goes to
        /// _slots[1][2], which is column 1, row 2.
        /// </summary>
        private void CreateItems()
        {
            for (int i = 0; i < LevelData.Slots.Count; i++)
            {
                var boardPos = LevelData.Slots[i];
                
                int id = boardPos.x;

                if (id < 0)
                {
                    continue;
                }
            
                int x = i / WIDTH;
                int y = i % WIDTH;
                
                var item = ItemsPool[id];
                
                _slots[y][x].SetItem(item, true);
            }
        }

        private CastleRule CreateRuleByShape(ERuleShape ruleShape)
        {
            // The shape's integer value selects the prefab. The rule is then parented without
            // keeping world position and tracked in _rules for clearing and checking.
            var ruleGo = Instantiate(RulesPrefabs[(int)ruleShape], Vector3.zero, Quaternion.identity);
            var rule = ruleGo.GetComponent<CastleRule>();
            rule.ATransform.SetParent(RulesContainer, false);
            _rules.Add(rule);
            return rule;
        }

        private void CreateRules()
        {
            for (int i = 0; i < LevelData.Rules.Count; i++)
            {
                var data = LevelData.Rules[i];
                var ruleShape = data.RuleShape;
                var rule = CreateRuleByShape(ruleShape);
                // The full data entry and both sprite lists are handed over, so the rule can set
                // up its own display from them.
                rule.InitRule(data, ItemsSprites, SymbolsSprites);
            }
            
            CheckWinCondition();
        }

        private void UpdateRules()
        {
            for (var i = 0; i < _rules.Count; i++)
            {
                CheckRule(_rules[i]);
            }
        }

        /// <summary>
        /// Refreshes every rule's solved state first, even in editor mode, so the check marks and
        /// sounds follow edits. It then wins only when no rule is unsolved; a level with zero rules
        /// wins immediately.
        /// </summary>
        public void CheckWinCondition()
        {
            UpdateRules();

            if (IS_EDITOR_MODE)
            {
                return;
            }

            if (LevelData == null)
            {
                return;
            }
            
            for (int i = 0; i < _rules.Count; i++)
            {
                if (!_rules[i].IsSolved)
                {
                    return;
                }
            }
            
            _completed = true;
            PlayFinalAnimation();
            OnWinMinigame();
        }

        public override void RestartMinigame()
        {
            ReloadFromData();
            CheckWinCondition();
        }
        
        /// <summary>
        /// Marks the game as skipped and goes through the same completion calls as a real win,
        /// without checking rules.
        /// </summary>
        public override void SkipMinigame()
        {
            _skipped = true;
            _completed = true;
            PlayFinalAnimation();
            OnWinMinigame();
        }

        private void PlayFinalAnimation()
        {

        }
        
        /// <summary>
        /// Once completed, no further input is handled, which freezes both play and editing.
        /// </summary>
        void Update()
        {
            if (_completed)
            {
                return;
            }
            
            UpdateInput();
        }
        
        /// <summary>
        /// Editor-only controls. E toggles editing when running inside the Unity editor. While
        /// editing, a left click with a held modifier acts on rules: A adds a rule, Q changes a
        /// rule item, W changes a relation type and D deletes a rule.
        /// </summary>
        protected void UpdateInput()
        {
            if (Application.isEditor && Input.GetKeyDown(KeyCode.E))
            {
                IS_EDITOR_MODE = !IS_EDITOR_MODE;
                Debug.Log("IS_EDITOR_MODE = " + IS_EDITOR_MODE);
                return;
            }

            if (!IS_EDITOR_MODE)
            {
                return;
            }
            
            Vector2 downScreenPos = Input.mousePosition;
            Vector2 downGamePos = ScreenToUIPos(downScreenPos);

            // The pointer is converted every frame, because EditorWork also receives it even when
            // no button is pressed.
            if (Input.GetMouseButtonDown(0))
            {
                if (Input.GetKey(KeyCode.A))
                {
                    // A digit from 1 to 7 chooses the shape to add. Holding A with no digit
                    // returns early, which also skips EditorWork for that frame.
                    var ruleShape = ERuleShape.CRSH_Horizontal_2;

                    if (Input.GetKey(KeyCode.Alpha1))
                    {
                        ruleShape = ERuleShape.CRSH_Horizontal_2;
                    }
                    else if (Input.GetKey(KeyCode.Alpha2))
                    {
                        ruleShape = ERuleShape.CRSH_Vertical_2;
                    }
                    else if (Input.GetKey(KeyCode.Alpha3))
                    {
                        ruleShape = ERuleShape.CRSH_Diagonal_2;
                    }
                    else if (Input.GetKey(KeyCode.Alpha4))
                    {
                        ruleShape = ERuleShape.CRSH_Horizontal_3;
                    }
                    else if (Input.GetKey(KeyCode.Alpha5))
                    {
                        ruleShape = ERuleShape.CRSH_Vertical_3;
                    }
                    else if (Input.GetKey(KeyCode.Alpha6))
                    {
                        ruleShape = ERuleShape.CRSH_Hor_Vert;
                    }
                    else if (Input.GetKey(KeyCode.Alpha7))
                    {
                        ruleShape = ERuleShape.CRSH_Vert_Hor;
                    }
                    else
                    {
                        return;
                    }
                    
                    TryAddRule(ruleShape, downGamePos);
                }
                else if (Input.GetKey(KeyCode.Q))
                {
                    if (Input.GetKey(KeyCode.Alpha1))
                    {
                        TryChangeRuleItem(0, downGamePos);
                    }
                    else if (Input.GetKey(KeyCode.Alpha2))
                    {
                        TryChangeRuleItem(1, downGamePos);
                    }
                    else if (Input.GetKey(KeyCode.Alpha3))
                    {
                        TryChangeRuleItem(2, downGamePos);
                    }
                }
                else if (Input.GetKey(KeyCode.W))
                {
                    TryChangeRuleType(downGamePos);
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    TryDeleteRule(downGamePos);
                }
            }

            if (IS_EDITOR_MODE)
            {
                EditorWork(downGamePos);
            }
        }

        /// <summary>
        /// Maps a screen point into canvas units centred on the canvas middle, so it can be
        /// compared with rules' anchoredPosition. For example, with a 1920 x 1080 canvas and scale
        /// 1, viewport (0.75, 0.5) gives (1440 - 960, 540 - 540) = (480, 0).
        /// </summary>
        private Vector2 ScreenToUIPos(Vector2 downScreenPos)
        {
            var vp = _uiCamera.ScreenToViewportPoint(downScreenPos);
            vp = new Vector2((vp.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x * 0.5f) / _canvasScale,
                (vp.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f) / _canvasScale);
            return vp;
        }

        /// <summary>
        /// Returns the nearest rule whose anchor lies strictly closer than 50 canvas units, or null
        /// if none does. On equal distances the earlier rule in _rules is kept.
        /// </summary>
        private CastleRule GetRuleByPos(Vector2 pos)
        {
            CastleRule target = null;
            float dist = 50;
            
            for (int i = 0; i < _rules.Count; i++)
            {
                var d = Vector2.Distance(pos, _rules[i].ATransform.anchoredPosition);
                if (d < dist)
                {
                    dist = d;
                    target = _rules[i];
                }
            }

            return target;
        }
        
        private void EditorWork(Vector2 pos)
        {
             // L rebuilds the board from the current LevelData, discarding unsaved edits on
             // screen.
             if (Input.GetKeyDown(KeyCode.L))
             {
                 if (LevelData == null)
                 {
                     Debug.LogError("Select level!");
                     return;
                 }
                 ReloadFromData();
                 return;
             }
             
             if (LevelData == null)
             {
                 return;
             }
             
             // F11 resets the slot list to 15 entries, then writes each cell's current item id, or
             // -1 if the cell is empty, into both fields of that cell's entry.
             if (Input.GetKeyDown(KeyCode.F11))
             {
                 LevelData.Slots.Clear();
                                 
                 for (int i = 0; i < 15; i++)
                 {
                     LevelData.Slots.Add(new BoardPos(-1, -1));
                 }
                                 
                 for (int i = 0; i < WIDTH; i++)
                 {
                     for (int j = 0; j < HEIGHT; j++)
                     {
                         // Same flat layout that CreateItems reads: column i, row j gives index j
                         // * 3 + i.
                         var index = j * WIDTH + i;
                         var id = -1;
                                     
                         if (_slots[i][j] != null && _slots[i][j].Item != null)
                         {
                             id = _slots[i][j].Item.Id;
                         }
                                     
                         LevelData.Slots[index] = new BoardPos(id, id);
                     }
                 }
             }
             else if (Input.GetKeyDown(KeyCode.F12))
             {
                 for (int i = 0; i < WIDTH; i++)
                 {
                     for (int j = 0; j < HEIGHT; j++)
                     {
                         var index = j * WIDTH + i;
                         var id = -1;
                         var targetPos = LevelData.Slots[index].x;
                                     
                         if (_slots[i][j] != null && _slots[i][j].Item != null)
                         {
                             id = _slots[i][j].Item.Id;
                         }
                                     
                         LevelData.Slots[index] = new BoardPos(targetPos, id);
                     }
                 }

                 LevelData.Rules.Clear();
                
                 for (var i = 0; i < _rules.Count; i++)
                 {
                     var rule = _rules[i];
                     // Declared without new and filled field by field, so every field must be
                     // assigned before the Add. A field added to CastleRuleData must also be set
                     // here or the code will not compile.
                     CastleRuleData data;
                     data.RuleShape = rule.RuleShape;
                     // The rule's current anchored position is saved, so rules can be dragged or
                     // placed by click and kept.
                     data.X = rule.ATransform.anchoredPosition.x;
                     data.Y = rule.ATransform.anchoredPosition.y;
                    
                     data.Item_A = rule.Item_A;
                     data.Item_B = rule.Item_B;
                     data.Item_C = rule.Item_C;

                     data.RuleType_A = rule.RuleType_A;
                     data.RuleType_B = rule.RuleType_B;

                     LevelData.Rules.Add(data);
                 }
                
                 Debug.Log("SAVED");
             }
             else if (Input.GetKeyDown(KeyCode.R))
             {
                 ClearSlots();
                            for (int i = 0; i < LevelData.Slots.Count; i++)
                {
                    var boardPos = LevelData.Slots[i].y;
                
                    if (boardPos < 0)
                    {
                        continue;
                    }
            
                    int x = i / WIDTH;
                    int y = i % WIDTH;
                
                    var item = ItemsPool[boardPos];
                
                    _slots[y][x].SetItem(item, true);
                }
                
                UpdateRules();
             }
        }
        
        /// <summary>
        /// Builds a 3 x 5 grid of nulls first, so slots can be assigned by coordinate in any order.
        /// Each slot's X must be in 0..2 and its Y in 0..4.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < WIDTH; i++)
            {
                var checkList = new List<CastleSlot>();
                for (int j = 0; j < HEIGHT; j++)
                {
                    checkList.Add(null);
                }
                _slots.Add(checkList);
            }
            
            for (int i = 0; i < SlotsTemp.Count; i++)
            {
                var x = SlotsTemp[i].X;
                var y = SlotsTemp[i].Y;
                _slots[x][y] = SlotsTemp[i];
            }

            // When the game flow supplies a UI camera, that camera is used. Otherwise the board is
            // running on its own: the music manager and localisation are initialised here and the
            // main camera is used.
            if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameFlow != null && Singleton<GameManager>.Instance.GameFlow.GetUICamera() !=null)

            { 
                _uiCamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
                // Both branches need a scene object named Canvas with a Canvas component; its
                // scale and rect feed ScreenToUIPos.
                var canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                _canvasScale = canvas.scaleFactor;
                _canvasRect = canvas.gameObject.GetComponent<RectTransform>();
            }
            else
            {
                MusicManager.InitMusicManager();
                Localer.Init();
                _uiCamera = Camera.main;
                var canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                _canvasScale = canvas.scaleFactor;
                _canvasRect = canvas.gameObject.GetComponent<RectTransform>();
            }
        }
        
        /// <summary>
        /// Keeps each item id on the board at most once. The item is first removed from whichever
        /// slot currently holds it, and then whatever the target slot holds is hidden, before the
        /// pooled item is placed there.
        /// </summary>
        private void ChangeItemInSlot(int itemId, CastleSlot slot)
        {
            for (var x = 0; x < WIDTH; x++)
            {
                for (var y = 0; y < HEIGHT; y++)
                {
                    var s = _slots[x][y];

                    if (s && s.Item != null && s.Item.Id == itemId)
                    {
                        s.Item.ATransform.SetParent(null, false);
                        s.Item.AGameObject.SetActive(false);
                        s.Item = null;
                        break;
                    }
                }
            }
            
            if (slot.Item != null)
            {
                slot.Item.ATransform.SetParent(null, false);
                slot.Item.AGameObject.SetActive(false);
                slot.Item = null;
            }

            var item = ItemsPool[itemId];
            slot.SetItem(item, true);
        }

        /// <summary>
        /// Removes the nearest rule under the pointer. No win check follows, so other rules keep
        /// their state until the next check.
        /// </summary>
        private void TryDeleteRule(Vector2 downGamePos)
        {
            var rule = GetRuleByPos(downGamePos);
            if (rule != null)
            {
                for (int i = _rules.Count - 1; i >= 0; i--)
                {
                    if (_rules[i] == rule)
                    {
                        Destroy(rule.AGameObject);
                        _rules.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// New rules start on items 0 and 1, plus item 2 for shapes at or after CRSH_Horizontal_3
        /// in the enum; -1 marks "no third item". The click position is stored as the rule's X and
        /// Y.
        /// </summary>
        private void TryAddRule(ERuleShape ruleShape, Vector2 downGamePos)
        {
            var rule = CreateRuleByShape(ruleShape);
            
            CastleRuleData data;
            data.RuleShape = ruleShape;
            data.X = downGamePos.x;
            data.Y = downGamePos.y;
            data.Item_A = 0;
            data.Item_B = 1;

            if (ruleShape >= ERuleShape.CRSH_Horizontal_3)
            {
                data.Item_C = 2;
            }
            else
            {
                data.Item_C = -1;
            }
            
            // The first link's default relation follows the shape's first direction: horizontal
            // starts use Left1, vertical starts use Above1, and the diagonal shape uses Adjacent.
            switch (ruleShape)
            {
                case ERuleShape.CRSH_Horizontal_2:
                case ERuleShape.CRSH_Horizontal_3:
                case ERuleShape.CRSH_Hor_Vert:
                    data.RuleType_A = ERuleType.CR_Left1;
                    break;

                case ERuleShape.CRSH_Vertical_2:
                case ERuleShape.CRSH_Vertical_3:
                case ERuleShape.CRSH_Vert_Hor:
                    data.RuleType_A = ERuleType.CR_Above1;
                    break;
                default:
                    data.RuleType_A = ERuleType.CR_Adjacent;
                    break;
            }
            
            // B
            if (ruleShape == ERuleShape.CRSH_Horizontal_3 || ruleShape == ERuleShape.CRSH_Vert_Hor)
            {
                data.RuleType_B = ERuleType.CR_Left1;
            }
            else if (ruleShape == ERuleShape.CRSH_Vertical_3 || ruleShape == ERuleShape.CRSH_Hor_Vert)
            {
                data.RuleType_B = ERuleType.CR_Above1;
            }
            else
            {
                data.RuleType_B = ERuleType.CR_None;
            }
            
            rule.InitRule(data, ItemsSprites, SymbolsSprites);
            
            CheckWinCondition();
        }

        private void TryChangeRuleType(Vector2 downGamePos)
        {
            CastleRule rule = GetRuleByPos(downGamePos);
            
             // Diagonal rules have no editable relation here. For shapes up to CRSH_Vertical_2
             // only relation A exists; for the others, a click to the right of the rule's centre
             // edits B and any other click edits A.
             if (rule != null && rule.RuleShape != ERuleShape.CRSH_Diagonal_2)
             {
                 int ruleSymbolIndex = 0;
                
                 if (rule.RuleShape <= ERuleShape.CRSH_Vertical_2)
                 {
                     ruleSymbolIndex = 0;
                 }
                 else
                 {
                     if (rule.ATransform.anchoredPosition.x < downGamePos.x)
                     {
                         ruleSymbolIndex = 1;
                     }
                     else
                     {
                         ruleSymbolIndex = 0;
                     }
                 }

                 if (ruleSymbolIndex == 0)
                 {
                     rule.ChangeRuleTypeA(SymbolsSprites);
                 }
                 else
                 {
                     rule.ChangeRuleTypeB(SymbolsSprites);
                 }
                
                 CheckWinCondition();
             }
        }
        
        private void TryChangeRuleItem(int itemPlace, Vector2 downGamePos)
        {
            CastleRule rule = GetRuleByPos(downGamePos);

            // Slot 2 is refused for shapes up to CRSH_Diagonal_2, because those rules have no
            // third item.
            if (rule == null || itemPlace == 2 && rule.RuleShape <= ERuleShape.CRSH_Diagonal_2)
            {
                return;
            }

            if (itemPlace == 0)
            {
                rule.ChangeItemTypeA(ItemsSprites);
            }
            else if (itemPlace == 1)
            {
                rule.ChangeItemTypeB(ItemsSprites);
            }
            else
            {
                rule.ChangeItemTypeC(ItemsSprites);
            }
            
            CheckWinCondition();
        }
        
        /// <summary>
        /// Receives the clicked slot as a UnityEngine.Object; the cast fails for any other type.
        /// </summary>
        public void OnSlotClicked(Object slotObject)
        {
            var slot = (CastleSlot)slotObject;

            var x = slot.X;
            var y = slot.Y;
            
            // In editor mode, a held key puts an item id into the slot: digits give 0 to 9, Escape
            // gives 10, and F1 to F3 give 11 to 13. With none of these keys held, the click falls
            // through to normal play.
            if (IS_EDITOR_MODE) // work with items
            {
                bool wasWork = true;
                
                if (Input.GetKey(KeyCode.Alpha0))
                {
                    ChangeItemInSlot(0, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha1))
                {
                    ChangeItemInSlot(1, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha2))
                {
                    ChangeItemInSlot(2, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha3))
                {
                    ChangeItemInSlot(3, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha4))
                {
                    ChangeItemInSlot(4, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha5))
                {
                    ChangeItemInSlot(5, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha6))
                {
                    ChangeItemInSlot(6, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha7))
                {
                    ChangeItemInSlot(7, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha8))
                {
                    ChangeItemInSlot(8, slot);
                }
                else if (Input.GetKey(KeyCode.Alpha9))
                {
                    ChangeItemInSlot(9, slot);
                }
                else if (Input.GetKey(KeyCode.Escape))
                {
                    ChangeItemInSlot(10, slot);
                }
                else if (Input.GetKey(KeyCode.F1))
                {
                    ChangeItemInSlot(11, slot);
                }
                else if (Input.GetKey(KeyCode.F2))
                {
                    ChangeItemInSlot(12, slot);
                }
                else if (Input.GetKey(KeyCode.F3))
                {
                    ChangeItemInSlot(13, slot);
                }
                else
                {
                    wasWork = false;
                }

                if (wasWork)
                {
                    return;
                }
            }
            
            // Empty slots can be neither picked up nor targeted, so swaps only ever exchange two
            // items.
            if (slot.Item == null)
            {
                return;
            }
            
            // Clicking the selected slot again puts the item back down. Clicking a second filled
            // slot swaps the two items and clears the selection.
            if (_selectedSlot == slot)
            {
                MusicManager.playSound("move_water_putdown");
                _selectedSlot.Item.Unselect();
                _selectedSlot = null;
            }
            else if (_selectedSlot == null)
            {
                MusicManager.playSound("move_water_pickup");
                _selectedSlot = slot;
                _selectedSlot.Item.Select();
            }
            else
            {
                MusicManager.playSound("CP_correct");
                var item1 = _selectedSlot.Item;
                var item2 = slot.Item;
                
                // Moving both slots to the end of their parent's child list draws them above their
                // siblings while the items change places.
                _selectedSlot.ATransform.SetAsLastSibling();
                slot.ATransform.SetAsLastSibling();
                
                _selectedSlot.SetItem(item2, false);
                slot.SetItem(item1, false);
                
                _selectedSlot = null;
                CheckWinCondition();
            }
        }

        /// <summary>
        /// Scans column by column and returns the grid coordinates of the first slot holding the
        /// item with this id, or (-1, -1) if the item is not on the board.
        /// </summary>
        private BoardPos GetItemPos(int number)
        {
            for (int x = 0; x < WIDTH; x++)
            {
                for (int y = 0; y < HEIGHT; y++)
                {
                    var s = _slots[x][y];

                    if (s && s.Item && s.Item.Id == number)
                    {
                        return new BoardPos(x, y);
                    }
                }
            }
            
            return new BoardPos(-1, -1);
        }
        
        /// <summary>
        /// Checks the link from item A to item B with RuleType_A, and if a third item exists and
        /// the first link holds, the link from B to C with RuleType_B. A type with no case here
        /// leaves solved unchanged, so it stays false for the first link and keeps the first link's
        /// result for the second.
        /// </summary>
        private void CheckRule(CastleRule rule)
        {
            var t1 = rule.RuleType_A;
            var t2 = rule.RuleType_B;
            var i1 = rule.Item_A;
            var i2 = rule.Item_B;
            var i3 = rule.Item_C;
            
            
            BoardPos A1 = GetItemPos(i1);
            BoardPos A2 = GetItemPos(i2);

            // If either of the first two items is off the board, the rule keeps its previous state
            // and plays no sound.
            if (A1.x < 0 || A2.x < 0)
            {
                return;
            }

            BoardPos A3;
            bool solved = false;

            switch (t1)
            {
                case ERuleType.CR_Left1:
                    solved = IsLeft1(A1, A2);
                    break;
                case ERuleType.CR_Left2:
                    solved = IsLeft2(A1, A2);
                    break;
                case ERuleType.CR_LeftHZ:
                    solved = IsLeftHZ(A1, A2);
                    break;
                case ERuleType.CR_Above1:
                    solved = IsAbove1(A1, A2);
                    break;
                case ERuleType.CR_Above2:
                    solved = IsAbove2(A1, A2);
                    break;
                case ERuleType.CR_AboveHZ:
                    solved = IsAboveHZ(A1, A2);
                    break;
                case ERuleType.CR_Adjacent:
                    solved = IsAdjacent(A1, A2);
                    break;
                case ERuleType.CR_NotSameRow:
                    solved = IsNotSameRow(A1, A2);
                    break;
                case ERuleType.CR_NotSameColumn:
                    solved = IsNotSameColumn(A1, A2);
                    break;
            }
            
            if (i3 >= 0 && solved)
            {
                A3 = GetItemPos(i3);
                switch (t2)
                {
                    case ERuleType.CR_Left1:
                        solved = IsLeft1(A2, A3);
                        break;
                    case ERuleType.CR_Left2:
                        solved = IsLeft2(A2, A3);
                        break;
                    case ERuleType.CR_LeftHZ:
                        solved = IsLeftHZ(A2, A3);
                        break;
                    case ERuleType.CR_Above1:
                        solved = IsAbove1(A2, A3);
                        break;
                    case ERuleType.CR_Above2:
                        solved = IsAbove2(A2, A3);
                        break;
                    case ERuleType.CR_AboveHZ:
                        solved = IsAboveHZ(A2, A3);
                        break;
                    case ERuleType.CR_Adjacent:
                        solved = IsAdjacent(A2, A3);
                        break;
                    case ERuleType.CR_NotSameRow:
                        solved = IsNotSameRow(A2, A3);
                        break;
                    case ERuleType.CR_NotSameColumn:
                        solved = IsNotSameColumn(A2, A3);
                        break;
                }
            }
            
            // Check marks and sounds change only when the result differs from the rule's previous
            // state, so rechecking an unchanged board stays silent.
            var wasSolved = rule.IsSolved;
            
            if (wasSolved && !solved)
            {
                rule.Uncheck();
                MusicManager.playSound("castle_uncomplete_clue");
            }
            else if (!wasSolved && solved)
            {
                rule.Check();
                MusicManager.playSound("castle_complete_clue");
            }
        }

        /// <summary>
        /// Positions are (column, row). For example, A(0,2) and B(1,2) pass, while A(0,2) and
        /// B(2,2) only pass IsLeft2.
        /// </summary>
        private bool IsLeft1(BoardPos A, BoardPos B)
        {
            return A.y == B.y && A.x == B.x - 1;
        }

        private bool IsLeft2(BoardPos A, BoardPos B)
        {
            return A.y == B.y && A.x == B.x - 2;
        }
        
        /// <summary>
        /// Any distance to the left on the same row counts; an equal x fails.
        /// </summary>
        private bool IsLeftHZ(BoardPos A, BoardPos B)
        {
            return A.y == B.y && A.x < B.x;
        }

        /// <summary>
        /// Here "above" means A's y is larger: A(1,3) is above B(1,2). IsAbove2 and IsAboveHZ use
        /// the same direction.
        /// </summary>
        private bool IsAbove1(BoardPos A, BoardPos B)
        {
            return A.x == B.x && B.y == A.y - 1;
        }

        private bool IsAbove2(BoardPos A, BoardPos B)
        {
            return A.x == B.x && B.y == A.y - 2;
        }

        private bool IsAboveHZ(BoardPos A, BoardPos B)
        {
            return A.x == B.x && B.y < A.y;
        }

        /// <summary>
        /// Orthogonal neighbours only, by Manhattan distance: (0,0) and (1,1) give 2, so diagonal
        /// neighbours do not count.
        /// </summary>
        private bool IsAdjacent(BoardPos A, BoardPos B)
        {
            return (Mathf.Abs(A.x - B.x) +  Mathf.Abs(A.y - B.y)) == 1;
        }

        private bool IsNotSameRow(BoardPos A, BoardPos B)
        {
            return A.y != B.y;
        }

        private bool IsNotSameColumn(BoardPos A, BoardPos B)
        {
            return A.x != B.x;
        }

        /// <summary>
        /// Shows the hovered rule's text and highlights its items. Every other visible item is
        /// dimmed, while inactive pool items are left alone.
        /// </summary>
        public void OnRuleEnter(Object ruleObject)
        {
            var rule = (CastleRule)ruleObject;

            _highlightedRule = rule;

            RuleText.text = FormRuleDescription(rule);
            
            for (var i = 0; i < ItemsPool.Count; i++)
            {
                var item = ItemsPool[i];
                if (item.AGameObject.activeSelf)
                {
                    if (item.Id == rule.Item_A || item.Id == rule.Item_B || item.Id == rule.Item_C)
                    {
                        item.Highlight();
                    }
                    else
                    {
                        item.Unhighlight();
                    }
                }
            }
        }

        public void OnRuleExit(Object ruleObject)
        {
            var rule = (CastleRule)ruleObject;

            // An exit from a rule other than the current one is ignored, for example when the
            // pointer has already entered another rule, so that rule's highlight survives.
            if (_highlightedRule != rule)
            {
                return;
            }

            _highlightedRule = null;

            RuleText.text = "";
            
            for (var i = 0; i < ItemsPool.Count; i++)
            {
                var item = ItemsPool[i];
                if (item.AGameObject.activeSelf)
                {
                    item.ToNormal();
                }
            }
        }
        
        /// <summary>
        /// Builds localised keys from item ids and relation enum names; for example, Item_A 2 with
        /// CR_Left1 reads "CP_item_2" and "CP_rule_CR_Left1". Each rule template is formatted with
        /// the two item names as {0} and {1}. The second clause is added only when both a relation
        /// B and a third item exist, and a one-link rule ends with a trailing space.
        /// </summary>
        private string FormRuleDescription(CastleRule rule)
        {
            string str = "";
            string item1 = "";
            string item2 = "";
            
            item1 = Localer.GetText("CP_item_" + rule.Item_A);
            item2 = Localer.GetText("CP_item_" + rule.Item_B);

            var t1 = string.Format(Localer.GetText("CP_rule_" + rule.RuleType_A.ToString()), item1, item2);

            if (rule.RuleType_B != ERuleType.CR_None && rule.Item_C >= 0)
            {
                var item3 = Localer.GetText("CP_item_" + rule.Item_C);
                str = Localer.GetText("CP_rule_" + rule.RuleType_B.ToString());
                str = string.Format(str, item2, item3);
            }

            var result = t1 + " " + str;
            return result;
        }
    }

    /// <summary>
    /// Serializable so it can be stored in level data lists. On the grid it holds (column, row),
    /// but in LevelData.Slots both fields hold item ids.
    /// </summary>
    [System.Serializable]
    public struct BoardPos
    {
        public int x;
        public int y;
        
        public BoardPos(int xx, int yy)
        {
            x = xx;
            y = yy;
        }
    }
}
