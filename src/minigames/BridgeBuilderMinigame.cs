/*
 * Runs a grid-matching board. A level marks which columns start with their board panel hidden,
 * then a 5 by 17 grid of slots is built and each slot gets a random chip. The player drags a
 * selection net from one slot to another. On release the slots inside the net are collected: if
 * the selection spans at least two rows and two columns and its four corner chips share a type,
 * every selected slot swaps its chip and shows its board panel, otherwise every selected slot
 * shakes. The game is won once every slot's board panel is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace minigames
{
    public class BridgeBuilderMinigame:MinigameBase
    {
        /// <summary>
        /// Backboard sprites are handed out one per slot in row-major order, so this array needs at
        /// least 85 entries (5 rows times 17 columns).
        /// </summary>
        public Sprite[] backBoards;
        public GameObject slot_board;
        private GameObject tiles_back;
        private GameObject tiles_chips;

        /// <summary>
        /// Slot grid indexed [row, column]. CreateBoardBack rebuilds it, and CreateTiles, GetSlot,
        /// CheckSequence, CornerStatus and Destroyslots all read it.
        /// </summary>
        private BridgeBuilderSlot[,] backSlots;
        /// <summary>
        /// Set on mouse down to the pressed slot, then moved to each new slot the pointer enters
        /// while the button is held.
        /// </summary>
        private BridgeBuilderSlot startSlot;

        public Sprite[] items;
        public Sprite[] highlitedItems;
        public GameObject chipPrefab;
        public GameObject net;



        BridgeBuilderSelector selector;


        /// <summary>
        /// Grid size in columns (x) and rows (y); every grid loop and the slot array use these,
        /// giving 85 slots.
        /// </summary>
        private int field_size_x = 17;
        private int field_size_y = 5;
        /// <summary>
        /// Local position of slot [0,0] and the spacing between slots: slot [i,j] sits at (dx +
        /// j*slotdx, dy + i*slotdy), so slot [2,3] lands at (-635 + 237.6, -105 + 151.2) = (-397.4,
        /// 46.2).
        /// </summary>
        private int dx = -635;
        private int dy = -105;
        private float slotdx = 79.2f;
        private float slotdy = 75.6f;
        private Camera _uiCamera;
        private RectTransform _canvasRect;
        private Canvas _canvas;
        private List<BridgeBuilderSlot> selectedSlots;

        private BridgeBuilderLevelData levelData;

        public BridgeBuilderLevelData[] levels;

        /// <summary>
        /// Caches the net's selector, the UI camera and the canvas found by the name "Canvas". It
        /// also gives the selector an empty rectangle that Update later fills.
        /// </summary>
        void Start()
        {
            selector = net.GetComponent<BridgeBuilderSelector>();
            _uiCamera = Singleton<GameManager>.Instance.GameFlow.GetUICamera();
            _canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            _canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
            selector.netRect = new Rect();
        }


        private void CreateBoardBack()
        {
            // A new array is allocated on each build, so the previous slot objects must already
            // have been destroyed by Destroyslots.
            backSlots = new BridgeBuilderSlot[field_size_y, field_size_x];
            tiles_back = transform.Find("tiles_back").gameObject;
            int num = 0;
            for (int i = 0; i < field_size_y; i++)
            {

                for (int j = 0; j < field_size_x; j++)
                {

                    GameObject tile = Instantiate(
                    slot_board,
                    tiles_back.transform.localPosition,
                                     Quaternion.identity
                    );

                      
                    tile.transform.SetParent(tiles_back.transform);
                    tile.name = "slot_" + i + "_" + j;
                    tile.transform.localPosition = new Vector3(dx + j * slotdx, dy + i * slotdy, 0);
                    tile.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    tile.GetComponent<Image>().sprite = backBoards[num];
                    num++;
                    backSlots[i, j] = tile.GetComponent<BridgeBuilderSlot>();
                    // boardPanels is indexed by column only, so a true entry hides the board in
                    // all five rows of that column; these hidden boards are what the player must
                    // reveal.
                    backSlots[i, j].boardImage.enabled = levelData.boardPanels[j] ? false : true;

                }

            }

        }

        /// <summary>
        /// The game is won only when every slot's board image is enabled; ChangeSprite enables them
        /// as matches are made.
        /// </summary>
        public void CheckWinCondition()
        {
            bool isWon = true;
            for (int i = 0; i < field_size_y; i++)
            {
                for (int j = 0; j < field_size_x; j++)
                {
                    if (backSlots[i,j].boardImage.enabled == false)
                    {
                        isWon = false;
                        // The break leaves only the inner loop; later rows are still scanned, but
                        // isWon cannot become true again.
                        break;
                    }
                }
            }
            if (isWon == true)
            {
                _completed = true;
                OnWinMinigame();
            }
        }

        /// <summary>
        /// Chooses the level, falling back to the first level when the chosen entry is null. It
        /// then tears down any existing grid and builds a fresh board and chips. An index outside
        /// levels throws before the fallback is reached.
        /// </summary>
        public override void ReloadFromData(int lvl)
        {
            _completed = false;
            levelData = levels[lvl];
            if (levelData == null)
            {
                levelData = levels[0];
            }
            if (backSlots != null) Destroyslots();
            CreateBoardBack();
            CreateTiles();
        }

        /// <summary>
        /// Converts a screen point to coordinates centred on the canvas: the viewport fraction is
        /// scaled to the canvas size, shifted by half that size, then divided by
        /// UIConsts.CANVAS_SCALE. On a canvas 1920 wide, viewport x 0.75 gives (1440 - 960) /
        /// CANVAS_SCALE = 480 / CANVAS_SCALE, and the screen centre maps to 0.
        /// </summary>
        private Vector2 ToGamePos(Vector2 downScreenPos)
        {
            Vector2 pos = _uiCamera.ScreenToViewportPoint(downScreenPos);
            pos = new Vector2((pos.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x*0.5f) / UIConsts.CANVAS_SCALE, (pos.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f) / UIConsts.CANVAS_SCALE);
            return pos;
        }

        /// <summary>
        /// Scans in row-major order and returns the first slot whose rectangle contains the screen
        /// point, or null when the point is over no slot.
        /// </summary>
        private BridgeBuilderSlot GetSlot(Vector2 downScreenPos)
        {
            for (int i = 0; i < field_size_y; i++)
            {
                for (int j = 0; j < field_size_x; j++)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(backSlots[i,j].rectTransform, downScreenPos, _uiCamera))
                    {
                        return backSlots[i, j];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a uniform chip type in [0, items.Length); the int overload excludes the upper
        /// bound, so the result always indexes items. Slots also call this when they reroll their
        /// chip.
        /// </summary>
        public int RandomChip()
        {
            return Random.Range(0, items.Length);
        }

        void Update()
        {
            // Press: if the pointer is over a slot, shows the net one slot in size, centred on
            // that slot, and records the slot's anchored position as the fixed anchor for the
            // whole drag.
            if (Input.GetMouseButtonDown(0))
            {
                startSlot = GetSlot(Input.mousePosition);
                if (startSlot != null)
                {
                    net.SetActive(true);
                    selector.startPosition = startSlot.rectTransform.anchoredPosition;
                    selector.net.sizeDelta = new Vector2(slotdx, slotdy);
                    selector.netRect.min = startSlot.rectTransform.offsetMin;
                    selector.netRect.max = startSlot.rectTransform.offsetMin;

                    selector.netRect.position = selector.startPosition;
                    selector.net.anchoredPosition = selector.startPosition;
                }
            }
            else if (Input.GetMouseButton(0))
            {
                // Hold: nothing changes until the pointer enters a slot other than the last one
                // visited.
                BridgeBuilderSlot buildSlot = GetSlot(Input.mousePosition);
                if (buildSlot == null)
                    return;
                if (buildSlot != startSlot)
                {
                    // Compares the pointer with the original anchor, not with the last visited
                    // slot. Dragging left stretches the net from the current slot's left edge to
                    // half a slot past the anchor's centre; dragging right stretches it from half
                    // a slot before the anchor to the current slot's right edge. The y test below
                    // does the same vertically.
                    if (ToGamePos(Input.mousePosition).x < selector.startPosition.x)
                    {
                        selector.netRect.xMin = buildSlot.rectTransform.offsetMin.x;
                        selector.netRect.xMax = selector.startPosition.x + slotdx / 2;
                    }
                    else
                    {
                        selector.netRect.xMin = selector.startPosition.x - slotdx / 2;
                        selector.netRect.xMax = buildSlot.rectTransform.offsetMax.x;
                    }
                    if (ToGamePos(Input.mousePosition).y < selector.startPosition.y)
                    {
                        selector.netRect.yMin = buildSlot.rectTransform.offsetMin.y;
                        selector.netRect.yMax = selector.startPosition.y + slotdy / 2;
                    }
                    else
                    {
                        selector.netRect.yMin = selector.startPosition.y - slotdy / 2;
                        selector.netRect.yMax = buildSlot.rectTransform.offsetMax.y;

                    }
                    
                    // Applies the computed rectangle to the net's RectTransform, so the drawn net
                    // matches netRect.
                    selector.net.offsetMin = selector.netRect.min;
                    selector.net.offsetMax = selector.netRect.max;
                    // Only the last visited slot moves here; selector.startPosition stays at the
                    // pressed slot.
                    startSlot = buildSlot;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Release: a selection is judged only if the press started on a slot and so
                // activated the net.
                if (net.activeSelf)
                    CheckSequence();
                net.SetActive(false);
            }
        }

        /// <summary>
        /// Collects every slot whose anchored position lies inside the selector's _netRect and
        /// records the row and column bounds of the selection. minY and minX come from the first
        /// slot found in row-major order, while maxY and maxX grow with each later hit. For a net
        /// covering rows 1 to 2 and columns 3 to 5, the first hit is [1,3], and the bounds end as
        /// minY 1, minX 3, maxY 2, maxX 5.
        /// </summary>
        private void CheckSequence()
        {
            int? minX = null;
            int? minY = null;
            int? maxY = null;
            int? maxX = null;
            selectedSlots = new List<BridgeBuilderSlot>();
            for (int i = 0; i < field_size_y; i++)
            {
                for (int j = 0; j < field_size_x; j++)
                {
                    if (selector._netRect.Contains(backSlots[i, j].rectTransform.anchoredPosition))
                    {
                        if (minY == null)
                        {
                            minY = i;
                        }
                        if(minX == null)
                        {
                            minX = j;
                        }
                        if(maxX == null)
                        {
                            maxX = j;
                        }
                        if(maxY == null)
                        {
                            maxY = i;
                        }
                        if (maxY < i)
                        {
                            maxY = i;
                        }
                        if (maxX < j)
                        {
                            maxX = j;
                        }
                        selectedSlots.Add(backSlots[i, j]);
                    }  
                }
            }
            // The bounds are null only when no slot was inside the net, and then nothing is
            // judged.
            if(minY != null && minX != null && maxX != null && maxY != null)
            {
                CornerStatus(selectedSlots, minY, minX, maxY, maxX);
            }
        }

        /// <summary>
        /// Judges the selection by its four corner slots. The first test passes only when the
        /// selection spans more than one row, and the second only when it spans more than one
        /// column, so a single slot, row or column changes nothing. When all four corner chip types
        /// match, every selected slot gets a new chip and shows its board; otherwise every selected
        /// slot shakes. Each branch plays its sound once per selected slot.
        /// </summary>
        private void CornerStatus(List<BridgeBuilderSlot> slots, int? minY, int? minX, int? maxY, int? maxX)
        {
            for(int i = 0; i < slots.Count; i++)
            {
                BridgeBuilderSlot minXminYPos = backSlots[(int)minY, (int)minX];
                BridgeBuilderSlot maxXminYPos = backSlots[(int)minY, (int)maxX];
                BridgeBuilderSlot minXmaxYPos = backSlots[(int)maxY, (int)minX];
                BridgeBuilderSlot maxXmaxYPos = backSlots[(int)maxY, (int)maxX];
                if (minXminYPos != minXmaxYPos || maxXminYPos != maxXmaxYPos)
                {
                    if (minXminYPos != maxXminYPos || minXmaxYPos != maxXmaxYPos)
                    {
                        if (minXminYPos.chiptype == maxXminYPos.chiptype &&
                            minXminYPos.chiptype == minXmaxYPos.chiptype &&
                            minXminYPos.chiptype == maxXmaxYPos.chiptype)
                        {
                            slots[i].ChangeSprite();
                            MusicManager.playSingleSound("bridge_builder_match_made");
                        }
                        else
                        {
                            slots[i].NotCorrect();
                            MusicManager.playSingleSound("CP_wrong");
                        }

                    }
                }
            }
            // Runs after every judgement, including one where the selection was a single line and
            // nothing changed.
            CheckWinCondition();
        }

     

        /// <summary>
        /// Places one chip per slot at the same grid positions as the backboards, with the same
        /// spacing written as literals. It records the chip object and its random type on the
        /// matching slot, and that type is what CornerStatus compares. CreateBoardBack must have
        /// filled backSlots first.
        /// </summary>
        private void CreateTiles()
        {
            tiles_chips = transform.Find("tiles_chips").gameObject;
            for (int i = 0; i < field_size_y; i++)
            {
                for (int j = 0; j < field_size_x; j++)
                {

                    GameObject tile = Instantiate(
                    chipPrefab,
                    tiles_chips.transform.localPosition,
                                     Quaternion.identity
                    );

                    tile.transform.SetParent(tiles_chips.transform);
                    tile.name = "tile_" + i + "_" + j;
                    tile.transform.localPosition = new Vector3(dx + j * 79.2f, dy + i * 75.6f, 0);
                    tile.transform.localScale = Vector3.one;
                    int randomNum = RandomChip();
                    Image img = tile.GetComponent<Image>();
                    img.sprite = items[randomNum];
                    img.SetNativeSize();
                    BridgeBuilderSlot slot = backSlots[i,j];
                    slot.chip = tile;
                    slot.chiptype = randomNum;

                }

            }

        }

        /// <summary>
        /// Rebuilds the board for the current levelData, so the level's hidden columns reset and
        /// every chip is rerolled; backSlots must already exist from an earlier ReloadFromData.
        /// </summary>
        public override void RestartMinigame()
        {
            _completed = false;
            Destroyslots();
            CreateBoardBack();
            CreateTiles();
        }

        /// <summary>
        /// Destroys each slot's chip and the slot itself; backSlots keeps pointing at the destroyed
        /// objects until CreateBoardBack replaces the array.
        /// </summary>
        private void Destroyslots()
        {
            for (int i = 0; i < field_size_y; i++)
            {
                for (int j = 0; j < field_size_x; j++)
                {
                    Destroy(backSlots[i,j].chip);
                    Destroy(backSlots[i, j].gameObject);
                }
            }
        }



        /// <summary>
        /// Counts as a win without checking the board, with _skipped recording that it was skipped.
        /// </summary>
        public override void SkipMinigame()
        {
            _skipped = true;
            _completed = true;
            OnWinMinigame();
        }
    }
}
