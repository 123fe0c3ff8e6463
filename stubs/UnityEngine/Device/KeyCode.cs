// Stand-in for UnityEngine.KeyCode: the keys src names, with the engine's numeric values.
namespace UnityEngine
{
    /// <summary>
    /// Only a subset of Unity's key codes, at Unity's values.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, H = 104, I = 105, J = 106, K = 107,
        M = 109, N = 110, O = 111, P = 112, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, Y = 121,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304,
    }
}
