// Stand-in for Unity's PointerEventData: the pointer event handed to the handlers below.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
