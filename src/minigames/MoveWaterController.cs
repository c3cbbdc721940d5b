/*
 * The rules of the move water (watermill) minigame. The board is a set of hexes (Hex), each a
 * piece of the water channel or a blank; the player swaps them by dragging one onto another
 * (Hex does the dragging and the swap, then asks CheckAnswer). The water runs from the first hex
 * of the level's path along each hex that stands in its own slot, filling its "Water" image, and
 * stops at the first hex out of place; it reaching the end of the path wins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace minigames
{
    public class MoveWaterController : MinigameBase
    {
        /// <summary>
        /// Seconds a hex takes to fly to its slot after a drop.
        /// </summary>
        public static float flyTime = 0.2f;

        /// <summary>
        /// The hexes in the order of the solved picture: hex n belongs in slot n, where it stands
        /// in the view.
        /// </summary>
        public List<Hex> Hexes;
        public List<MoveWaterLevelData> Levels;
        public MoveWaterLevelData LevelData;

        [System.NonSerialized]
        public Hex selectedHex;
        [System.NonSerialized]
        public Hex overHex;
        [System.NonSerialized]
        public bool interactable = true;
        [System.NonSerialized]
        public MoveWaterLevel level;

        private Vector3[] _slotPositions;

        private void Awake()
        {
            _slotPositions = new Vector3[Hexes.Count];
            for (int i = 0; i < Hexes.Count; i++)
            {
                Hex hex = Hexes[i];
                hex.controller = this;
                _slotPositions[i] = hex.transform.localPosition;
                InitTriggers(hex);
            }
        }

        private void InitTriggers(Hex hex)
        {
            EventTrigger eventTrigger = hex.GetComponent<EventTrigger>();
            if (!eventTrigger)
            {
                eventTrigger = hex.gameObject.AddComponent<EventTrigger>();
            }
            AddEventTrigger(eventTrigger, hex.PointerEnter, EventTriggerType.PointerEnter);
            AddEventTrigger(eventTrigger, hex.PointerDown, EventTriggerType.PointerDown);
            AddEventTrigger(eventTrigger, hex.PointerUp, EventTriggerType.PointerUp);
            AddEventTrigger(eventTrigger, hex.PointerExit, EventTriggerType.PointerExit);
        }

        private void AddEventTrigger(EventTrigger eventTrigger, UnityAction action, EventTriggerType triggerType)
        {
            EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
            triggerEvent.AddListener((eventData) => action());
            EventTrigger.Entry entry = new EventTrigger.Entry { callback = triggerEvent, eventID = triggerType };
            eventTrigger.triggers.Add(entry);
        }

        public override void ReloadFromData(int lvl)
        {
            LevelData = Levels[lvl];
            if (LevelData == null)
            {
                LevelData = Levels[0];
            }
            ReloadFromData();
        }

        public void ReloadFromData()
        {
            _completed = false;
            interactable = true;
            selectedHex = null;
            overHex = null;

            level = new MoveWaterLevel(Hexes.Count);
            for (int slot = 0; slot < Hexes.Count; slot++)
            {
                PlaceHex(Hexes[LevelData.Layout[slot]], slot);
            }

            for (int i = 0; i < Hexes.Count; i++)
            {
                Hexes[i].locked = LevelData.Locked.Contains(i);
                Hexes[i].empty = !LevelData.Path.Contains(i);
                Hexes[i].connected = null;
            }
            for (int i = 0; i + 1 < LevelData.Path.Count; i++)
            {
                Hexes[LevelData.Path[i]].connected = Hexes[LevelData.Path[i + 1]];
            }

            CheckAnswer();
        }

        private void PlaceHex(Hex hex, int slot)
        {
            LeanTween.cancel(hex.gameObject);
            hex.attach = false;
            hex.transform.localPosition = _slotPositions[slot];
            hex.startPos = hex.transform.position;
            hex.index = slot;
            level.hexes[slot] = hex;
        }

        private bool IsInPlace(Hex hex)
        {
            return level.hexes[Hexes.IndexOf(hex)] == hex;
        }

        /// <summary>
        /// Runs the water from the source as far as the hexes stand in their slots; all the path
        /// in place wins.
        /// </summary>
        public void CheckAnswer()
        {
            for (int i = 0; i < Hexes.Count; i++)
            {
                Hexes[i].waterNode.enabled = false;
            }

            Hex hex = LevelData.Path.Count > 0 ? Hexes[LevelData.Path[0]] : null;
            while (hex != null && IsInPlace(hex))
            {
                hex.waterNode.enabled = true;
                hex = hex.connected;
            }

            if (hex == null && !_completed)
            {
                _completed = true;
                interactable = false;
                OnWinMinigame();
            }
        }

        public override void RestartMinigame()
        {
            ReloadFromData();
        }

        public override void SkipMinigame()
        {
            _skipped = true;
            for (int i = 0; i < Hexes.Count; i++)
            {
                PlaceHex(Hexes[i], i);
            }
            CheckAnswer();
        }

        private void Update()
        {
            // A drop's flight re-enables the hexes when it lands, which may be after the win.
            if (_completed)
            {
                interactable = false;
            }
        }
    }
}
