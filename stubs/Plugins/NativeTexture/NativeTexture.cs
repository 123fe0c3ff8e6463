// Stand-in for the native texture-decoder plug-in: there is no native decoder here, so every load fails (no texture), as a failed native load does.
using UnityEngine;

namespace NativeTexture
{
    public struct Container
    {
        public Texture2D texture2D;
    }

    public static class Loader
    {
        public static bool Load(byte[] data, bool linear, bool mipmap, out Container container)
        {
            container = default(Container);
            return false;
        }
    }
}
