using UnityEngine;


/// <summary>
/// メモリプロファイラ
/// </summary>
public class MemoryProfiler : MonoBehaviour
{
}
