// Stand-in for Unity's UnityEngine.EventSystems (Unity is not here): the base of UI components and the pointer
// handler interfaces the scripts implement; no events are raised.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of every UI component.</summary>
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
