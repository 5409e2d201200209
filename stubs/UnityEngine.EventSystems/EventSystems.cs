// Stand-in for UnityEngine.EventSystems (engine not available here): the pointer-click handler interface and
// its event data; the host calls OnPointerClick itself, as Unity's EventSystem would on a tap.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
