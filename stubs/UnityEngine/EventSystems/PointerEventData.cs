// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: a touch or click, as screen pixels.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }

        /// <summary>The camera of the pressed UI; null, as for a screen-space overlay canvas.</summary>
        public Camera pressEventCamera { get; set; }
    }
}
