// TEMPORARY skeleton of the UI family: move each type to its own file and fill in its members.
using System;
namespace UnityEngine
{
    public class RectTransform : Transform { }
    public class Canvas : Behaviour { }
    public class CanvasGroup : Behaviour { }
    public class CanvasRenderer : Component { }
    public struct UIVertex { }
    public class RectOffset { }
    public static class RectTransformUtility { }
    public interface ICanvasRaycastFilter { }
}
namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    public abstract class Graphic : UIBehaviour { }
    public abstract class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic { public enum Type { Simple, Sliced, Tiled, Filled } }
    public class RawImage : MaskableGraphic { }
    public class Text : MaskableGraphic { }
    public class Selectable : UIBehaviour { }
    public class Button : Selectable { }
    public class Toggle : Selectable { }
    public class Slider : Selectable { }
    public class Scrollbar : Selectable { }
    public class Dropdown : Selectable { public class OptionData { } }
    public class InputField : Selectable { }
    public class ScrollRect : UIBehaviour { }
    public abstract class LayoutGroup : UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { public enum Constraint { Flexible, FixedColumnCount, FixedRowCount } }
    public class LayoutElement : UIBehaviour { }
    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
    public abstract class BaseMeshEffect : UIBehaviour { }
    public class VertexHelper { }
    public struct ColorBlock { }
}
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }
    public class EventSystem : UIBehaviour { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { }
    public interface IPointerUpHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public static class ExecuteEvents { }
}
namespace UnityEngine.Events { }
