// Stand-in for Unity's UI and event system: the components and pointer handlers this game's
// panels use. The host passes pointer events to the buttons; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color(1, 1, 1, 0.5f) };
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color disabledColor;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
