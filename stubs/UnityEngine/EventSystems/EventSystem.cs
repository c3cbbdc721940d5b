// Stand-in for UnityEngine.EventSystems.EventSystem, the input modules and BaseRaycaster (plain
// headless engine replacement). An enabled EventSystem in the scene makes EventSystem.current and
// lets the pointer module (UIInput.cs) turn Input's mouse into UI events each frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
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

        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected ? m_CurrentSelected : null;
        public bool alreadySelecting => m_SelectionGuard;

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

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        /// <summary>
        /// Ignores pointerId and raycasts at the current mouse position, whereas Unity asks the
        /// current input module whether that pointer is over an object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => UIInput.Raycast(Input.mousePosition).Count > 0;

        public override string ToString() => "<b>Selected:</b>" + currentSelectedGameObject;
    }

    /// <summary>
    /// Empty here, unlike Unity's BaseInputModule, which declares an abstract Process and hooks
    /// such as ActivateModule and ShouldActivateModule, so subclasses cannot override those.
    /// </summary>
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
    }

    /// <summary>The mouse and keyboard module. Delivery itself is done by UIInput each frame while an EventSystem is enabled.</summary>
    public class StandaloneInputModule : PointerInputModule
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
