// Stand-in for UnityEngine.EventSystems.UIBehaviour (plain headless engine replacement): the base of
// the UI components, with Unity's protected virtual lifecycle methods (the engine calls them by name).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
