// Stand-in for the immediate-mode GUI (GUI, GUIUtility, GUIStyle, GUIStyleState, Event), GL and Graphics: settings kept, nothing drawn, no clicks.
namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, Repaint = 7, Layout = 8 }

    public class Event
    {
        public EventType type { get; set; }
        /// <summary>The event being handled; the host runs no GUI pass, so it stays a repaint.</summary>
        public static Event current { get; set; } = new Event { type = EventType.Repaint };
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static Color backgroundColor { get; set; } = Color.white;
        /// <summary>Nothing is shown, so nothing is ever clicked.</summary>
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard text (kept in memory).</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
    }
}
