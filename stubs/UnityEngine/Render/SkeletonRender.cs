// TEMPORARY skeleton of the Render family: move each type to its own file and fill in its members.
using System;
namespace UnityEngine
{
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class Camera : Behaviour { }
    public class Animator : Behaviour { }
    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class MeshFilter : Component { }
    public class ParticleSystem : Component { public struct Particle { } }
    public class TextMesh : Component { }
    public class Material : Object { }
    public class Mesh : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
    public class Shader : Object { }
    public class Font : Object { }
    public class AnimationClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public struct Rect { }
    public struct Bounds { }
    public struct LayerMask { }
    public struct RaycastHit { }
    public struct Matrix4x4 { }
    public static class Physics { }
    public static class Graphics { }
    public static class GL { }
    public static class GUI { }
    public static class GUIUtility { }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, Repaint = 7, Layout = 8 }
    public class AnimationCurve { }
    public class AnimationEvent { }
    public class Event { }
    public class GUIStyle { }
    public class GUIStyleState { }
}
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 2 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}
