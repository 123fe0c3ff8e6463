// Stand-in for Unity Standard Assets' Antialiasing image effect: keeps its shaders and mode; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour
    {
        // The AAMode enum lives in the game's own tree (src/UnityStandardAssets/ImageEffects), which this project cannot reference; the value is kept as given.
        public System.Enum mode;
        public Shader shaderFXAAPreset2;
        public Shader shaderFXAAPreset3;
        public Shader shaderFXAAII;
        public Shader shaderFXAAIII;
        public Shader nfaaShader;
        public Shader ssaaShader;
        public Shader dlaaShader;
    }
}
