// Stand-in for the Unity engine's UnityEngine.UI and UnityEngine.EventSystems: the state that the
// game's scripts read and write on UI parts, with no layout or drawing. Not Unity itself.
namespace UnityEngine {
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI {

    public class Graphic : Behaviour {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }
    public class Image : Graphic {
        public Sprite sprite;
    }
    public class Text : Graphic {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
    }
    public class Selectable : Behaviour {
        public bool interactable = true;
    }
    public class Button : Selectable { }
    public class Slider : Selectable {
        public float minValue, maxValue = 1;
        float v;
        /// <summary>
        /// Clamping happens only when the value is set here; unlike Unity, changing minValue or
        /// maxValue afterwards leaves the stored value unclamped.
        /// </summary>
        public float value { get { return v; } set { v = Mathf.Clamp(value, minValue, maxValue); } }
    }
    public class ScrollRect : Behaviour {
        public float verticalNormalizedPosition = 1;
    }
    public class Shadow : Behaviour {
        public Color effectColor = Color.black;
    }
    public class Outline : Shadow { }
    public static class LayoutRebuilder {
        public static void ForceRebuildLayoutImmediate(RectTransform rect) { }
    }
}

namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public class PointerEventData {
        public Vector2 position;
    }
}

// Imported by the scripts, with nothing of them used.
namespace UnityEngine.Events { internal class Unused { } }
namespace UnityEngine.Networking { internal class Unused { } }
