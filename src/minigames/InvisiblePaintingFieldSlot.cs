/*
 * Handles one grid cell: pointer down toggles it and starts a drag, pointer enter during a drag
 * paints cells in the starting row or column, and pointer up ends the drag. The board is found
 * through the slot's grandparent transform. After each change the board re-checks the affected row
 * and column. _isCorrect tracks whether the fill matches the solution, and Hide reveals that
 * solution at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace minigames
{
    public class InvisiblePaintingFieldSlot : InvisiblePaintingSlot
    {
        /// <summary>
        /// Durations in seconds of the checkmark's scale-in and scale-out tweens.
        /// </summary>
        private const float CHECKMARK_APPEAR_TIME = 0.2f;
        private const float CHECKMARK_HIDE_TIME = 0.2f;
        
        public GameObject       Checkmark;

        public          int                         X;
        public          int                         Y;
        /// <summary>
        /// Cached result of CorrectChecked == Checked, updated on every change so the board's win
        /// check can read it per cell.
        /// </summary>
        private bool _isCorrect = true;
        
        private EventTrigger                        _eventTrigger;

        private void Start()
        {
            InitTriggers();
        }

        /// <summary>
        /// Adds an EventTrigger if the object has none and registers enter, down and up handlers;
        /// each call appends new entries.
        /// </summary>
        public void InitTriggers()
        {
            if (!_eventTrigger)
            {
                _eventTrigger = gameObject.AddComponent<EventTrigger>();
            }

            if (_eventTrigger.triggers == null)
            {
                _eventTrigger.triggers = new List<EventTrigger.Entry>();
            }

            AddEventTrigger(OnEnterSelector, EventTriggerType.PointerEnter);
            AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown);
            AddEventTrigger(OnUpSelector, EventTriggerType.PointerUp);
        }

        /// <summary>
        /// Wraps the handler in a TriggerEvent and adds it as an entry for the given pointer event
        /// type.
        /// </summary>
        private void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
        {
            EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
            trigger.AddListener((eventData) => { action(eventData); });

            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                callback = trigger,
                eventID = triggerType
            };
            _eventTrigger.triggers.Add(entry);
        }

        /// <summary>
        /// Ignored once the game is completed. The new state becomes the drag colour, so a drag
        /// started on an empty cell only fills and one started on a filled cell only clears.
        /// </summary>
        private void OnDownSelector(BaseEventData beventData)
        {
            if (MinigameBase._completed) return;
            
            MusicManager.playSingleSound("glyphs_fill_in_cell");
            
            SetChecked(!Checked);
            InvisiblePaintingBoard.DRAG_X = X;
            InvisiblePaintingBoard.DRAG_Y = Y;
            InvisiblePaintingBoard.DRAG_COLOR = Checked;
            InvisiblePaintingBoard.IS_DRAG = true;
            
            // Relies on the slot being a child of GameFolder, whose parent carries the board.
            transform.parent.parent.GetComponent<InvisiblePaintingBoard>().UpdateDigits(X, Y);
        }
        
        private void OnUpSelector(BaseEventData beventData)
        {
            if (MinigameBase._completed) return;
            transform.parent.parent.GetComponent<InvisiblePaintingBoard>().EndDrag();
        }

        /// <summary>
        /// Example: pressing empty cell (3,5) fills it; entering empty (3,7) fills it, entering
        /// (4,6) is ignored because neither coordinate matches, and entering filled (3,8) stays as
        /// it is.
        /// </summary>
        private void OnEnterSelector(BaseEventData beventData)
        {
            if (!InvisiblePaintingBoard.IS_DRAG) return;
            if (Checked == InvisiblePaintingBoard.DRAG_COLOR) return;
            if (X != InvisiblePaintingBoard.DRAG_X 
                && Y != InvisiblePaintingBoard.DRAG_Y) return;

            SetChecked(!Checked);
            transform.parent.parent.GetComponent<InvisiblePaintingBoard>().UpdateDigits(X, Y);
        }

        /// <summary>
        /// Sets the solution and clears the fill. It restores the checkmark scale and the opaque
        /// white background, undoing any earlier Hide on a reused slot.
        /// </summary>
        public override void InitSlot(bool isChecked, int xx, int yy)
        {
            CorrectChecked = isChecked;
            Checked = false;
            
            Checkmark.SetActive(Checked);
            Checkmark.transform.localScale = Vector3.one;
            Back.color = Color.white;

            X = xx;
            Y = yy;
            _isCorrect = CorrectChecked == Checked;
        }
        
        /// <summary>
        /// Shows a checkmark by scaling it up from zero; hides it by scaling down, then deactivates
        /// it once the tween completes.
        /// </summary>
        private void SetChecked(bool isChecked)
        {
            Checked = isChecked;
            // Stops any tween still running on the checkmark so a fast re-toggle does not leave
            // two scale tweens fighting.
            LeanTween.cancel(Checkmark);
            if (isChecked)
            {
                Checkmark.transform.localScale = new Vector3(0, 0f, 0);
                Checkmark.SetActive(true);
                LeanTween.scale(Checkmark, new Vector3(1, 1, 1),
                    CHECKMARK_APPEAR_TIME);
            }
            else
            {
                Checkmark.transform.localScale = Vector3.one;
                LeanTween.scale(Checkmark, new Vector3(0, 0, 1),
                        CHECKMARK_HIDE_TIME)
                    .setOnComplete(() => { Checkmark.SetActive(false); });
            }
            _isCorrect = CorrectChecked == Checked;
        }

        public override bool IsCorrect()
        {
            return _isCorrect;
        }

        /// <summary>
        /// Reveal step: solution cells end up filled, and the other cells are cleared while their
        /// background alpha fades from 1 to 0 over 0.3 seconds.
        /// </summary>
        public override void Hide()
        {
            if (CorrectChecked)
            {
                if (!Checked)
                {
                    SetChecked(true);
                }
            }
            else
            {
                if (Checked)
                {
                    SetChecked(false);
                }


                LeanTween.value(gameObject, 1, 0, 0.3f)
                    .setOnUpdate((float val) =>
                    {
                        Back.color = new Color(1f, 1f, 1f, val);
                    });
            }
        }
    }
}
