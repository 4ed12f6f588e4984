// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, EventSystem (current, selection), pointer event data, EventTrigger.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();
        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                m_EventSystems.RemoveAll(e => e == null);  // Engine.Reset destroys without OnDisable
                return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        /// <summary>
        /// Only stores the object in this stub, unlike Unity, which also sends a deselect event to
        /// the old selection and a select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        // No graphic raycasters are modelled: nothing is hit.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }

        protected virtual void OnEnable() { m_EventSystems.Add(this); }
        protected virtual void OnDisable() { m_EventSystems.Remove(this); }
    }

    public class BaseEventData
    {
        protected EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
    }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// These handlers are empty here, unlike Unity's EventTrigger, which runs the callbacks
        /// listed for each event type.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
