/*
 * Makes one colored pipe tappable and animates it. A pointer-down, ignored once the minigame is
 * completed, raises OnMatchMinigameLockpickingEvent with this GameObject, and LockpickingBoard
 * uses it to pick the first and second pipe of a pair. The board then calls AddSelector or
 * DisallowSelector to show the selection, DestroySlot on a match and FallPipe when rows drop.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace minigames {
    public class LockpickingFieldSlot : MonoBehaviour {
        EventTrigger _eventTrigger;
        Transform selector;

        /// <summary>
        /// Grid column, row and color index of this pipe; LockpickingSlot writes them when the pipe
        /// is created or moved.
        /// </summary>
        public int pipexPos, pipeyPos, color;


        void Start()
        {
            InitTriggers();
        }
        public void InitTriggers()
        {
            // Each call appends another PointerDown entry, so calling it again makes one press
            // raise the event more than once.
            if (!_eventTrigger)
            {
                _eventTrigger = gameObject.AddComponent<EventTrigger>();
            }
            AddEventTrigger(OnDownSelector, EventTriggerType.PointerDown);
        }
        void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
        {
            EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
            triggerEvent.AddListener((eventData) => action(eventData));
            EventTrigger.Entry entry = new EventTrigger.Entry { callback = triggerEvent, eventID = triggerType };
            _eventTrigger.triggers.Add(entry);
        }


        void OnDownSelector(BaseEventData beventData)
        {
            if (!MinigameBase._completed)
            {
                EventData data = new EventData("OnMatchMinigameLockpickingEvent");
                data.Data["matchedSlot"] = gameObject;
                GameManager.Instance.EventManager.CallOnMatchMinigameLockpickingEvent(data);
            }
        }

        public void AddSelector()
        {
            string castlePieceSelectorPath = "Selector";
            // Expects a child named Selector; without one, Find returns null and the next line
            // throws.
            selector = transform.Find(castlePieceSelectorPath);
            selector.gameObject.SetActive(true);
        }
        public void DisallowSelector()
        {
            string castlePieceSelectorPath = "Selector";
            selector = transform.Find(castlePieceSelectorPath);
            selector.gameObject.SetActive(false);
        }



        public void DestroySlot()
        {
            var sprRect = gameObject.GetComponent<RectTransform>();
            var oldScale = sprRect.localScale;
            Vector3 smallScale = new Vector3(.3f, .3f, .3f);
            // Shrinks the pipe to 0.3 scale over 0.1 s, then destroys it.
            LeanTween.value(gameObject,
                    oldScale,
                        smallScale, .1f)
            .setOnUpdate((Vector3 v) => {
                sprRect.localScale = v;
            }, null)
            .setOnComplete(
                () =>
                {
                    Destroy(gameObject);
                }
                );
        }


        void SetChecked(bool isChecked)
        {
        }

        public void FallPipe(LockpickingSlot slotTo)
        {

            // SetPipe reparents with the world position kept, so the pipe stays where it was and
            // then slides to (0, 0) relative to its new slot over 0.2 s.
            slotTo.SetPipe(this, setPositionToo: false);
            var sprRect = gameObject.GetComponent<RectTransform>();
            Vector2 pos = new Vector2(0f, 0f);
            LeanTween.move(sprRect, pos, 0.2f);
        }
    }
}
