// Stand-in for the Unity engine (UnityEngine.EventSystems): plain, the host raises pointer and drag events itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>EventSystem.current is the last enabled one, created on demand when there is none.</summary>
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> live = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                live.RemoveAll(e => e == null);
                if (live.Count == 0) new GameObject("EventSystem").AddComponent<EventSystem>();
                return live[live.Count - 1];
            }
        }

        /// <summary>Host: what IsPointerOverGameObject() returns (the mouse over UI).</summary>
        public bool pointerOverGameObject;
        /// <summary>Host: the fingers (Touch.fingerId) over UI, for IsPointerOverGameObject(fingerId).</summary>
        public readonly List<int> fingersOverGameObject = new List<int>();

        void OnEnable() { live.Remove(this); live.Add(this); }
        void OnDisable() { live.Remove(this); }

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerId < 0 ? pointerOverGameObject : fingersOverGameObject.Contains(pointerId); }
        public void SetSelectedGameObject(GameObject selected) { }
    }

    public class PointerEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
