// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: the base of the event data.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
}
