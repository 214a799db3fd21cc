// Stand-in for the engine's UI event system types: the event data and the handler interfaces that Engine.ClickUI calls.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}
