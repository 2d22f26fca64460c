// Stand-in for Unity's BaseEventData / PointerEventData (UnityEngine.EventSystems): the data a pointer event carries (the game reads none of it).
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }
}
