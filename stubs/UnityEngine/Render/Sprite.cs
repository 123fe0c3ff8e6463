// Stand-in for UnityEngine.Sprite: an area of a texture.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        /// <summary>Left, bottom, right, top border sizes in pixels (none for a sprite made by Create).</summary>
        public Vector4 border { get { return Vector4.zero; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) return null;
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }
}
