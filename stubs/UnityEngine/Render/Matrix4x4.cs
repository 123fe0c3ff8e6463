// Stand-in for UnityEngine.Matrix4x4 (src names the type only).
namespace UnityEngine
{
    public struct Matrix4x4 { }
}
