// Stand-in for the LWF Flash-animation player's LWFObject component: loads the movie's data through the given loader; nothing is drawn.
using System;
using UnityEngine;

public class LWFObject : MonoBehaviour
{
    public LWF.LWF lwf;

    public void UseUIVertexRenderer() { }

    /// <summary>Reads the movie data through lwfDataLoader; false when there is none. The textures are named inside the data, which no decoder reads here.</summary>
    public bool Load(string path, string texturePrefix = "", string fontPrefix = "",
        float zOffset = 0f, float zRate = 1f, int renderQueueOffset = 0,
        Camera camera = null, object option = null, bool autoUpdate = true, bool useAdditionalColor = false,
        Action<LWF.LWF> lwfDataCallback = null, Action<LWFObject> lwfLoadCallback = null, Action<LWFObject> lwfDestroyCallback = null,
        Func<string, byte[]> lwfDataLoader = null, Func<string, Texture2D> textureLoader = null, Action<Texture2D> textureUnloader = null,
        string shaderName = "LWF")
    {
        var data = lwfDataLoader != null ? lwfDataLoader(path) : null;
        if (data == null) return false;
        lwf = new LWF.LWF();
        if (lwfDataCallback != null) lwfDataCallback(lwf);
        if (lwfLoadCallback != null) lwfLoadCallback(this);
        return true;
    }

    public void FitForWidth(float stageWidth) { }
}
