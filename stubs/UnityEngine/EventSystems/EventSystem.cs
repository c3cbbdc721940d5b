// Stand-in for UnityEngine.EventSystems.EventSystem, the input modules and BaseRaycaster (plain
// headless engine replacement). An enabled EventSystem in the scene makes EventSystem.current and
// lets the pointer module (UIInput.cs) turn Input's mouse into UI events each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        [SerializeField] int m_DragThreshold = 10;
        [System.NonSerialized] GameObject m_CurrentSelected;
        [System.NonSerialized] bool m_SelectionGuard;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => !s); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set
            {
                int i = s_Systems.IndexOf(value);
                if (i > 0) { s_Systems.RemoveAt(i); s_Systems.Insert(0, value); }
            }
        }
        internal static void ResetAll() => s_Systems.Clear();

        public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected ? m_CurrentSelected : null;
        [System.Obsolete] public GameObject lastSelectedGameObject => null;
        public bool alreadySelecting => m_SelectionGuard;
        public bool isFocused => true;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        protected override void OnEnable()
        {
            base.OnEnable();
            UIInput.Ensure();
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }
        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }
        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                if (m_CurrentSelected) ExecuteEvents.Execute(m_CurrentSelected, pointer ?? new BaseEventData(this), ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                if (selected) ExecuteEvents.Execute(selected, pointer ?? new BaseEventData(this), ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(UIInput.Raycast(eventData.position));
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId) => UIInput.Raycast(Input.mousePosition).Count > 0;

        public void UpdateModules() { }
        public override string ToString() => "<b>Selected:</b>" + currentSelectedGameObject;
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
        public virtual bool IsModuleSupported() => true;
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) => eventSystem != null && eventSystem.IsPointerOverGameObject(pointerId);
        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates) => candidates.FirstOrDefault(r => r.gameObject != null);
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1, kMouseRightId = -2, kMouseMiddleId = -3, kFakeTouchesId = -4;
    }

    /// <summary>The mouse and keyboard module. Delivery itself is done by UIInput each frame while an EventSystem is enabled.</summary>
    public class StandaloneInputModule : PointerInputModule
    {
        [SerializeField] string m_HorizontalAxis = "Horizontal", m_VerticalAxis = "Vertical", m_SubmitButton = "Submit", m_CancelButton = "Cancel";
        [SerializeField] float m_InputActionsPerSecond = 10, m_RepeatDelay = 0.5f;
        [SerializeField] bool m_ForceModuleActive;
        public string horizontalAxis { get => m_HorizontalAxis; set => m_HorizontalAxis = value; }
        public string verticalAxis { get => m_VerticalAxis; set => m_VerticalAxis = value; }
        public string submitButton { get => m_SubmitButton; set => m_SubmitButton = value; }
        public string cancelButton { get => m_CancelButton; set => m_CancelButton = value; }
        public float inputActionsPerSecond { get => m_InputActionsPerSecond; set => m_InputActionsPerSecond = value; }
        public float repeatDelay { get => m_RepeatDelay; set => m_RepeatDelay = value; }
        public bool forceModuleActive { get => m_ForceModuleActive; set => m_ForceModuleActive = value; }
        public override void Process() { }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
        public BaseRaycaster rootRaycaster => this;
    }
}
