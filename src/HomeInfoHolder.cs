/*
 * Holds a single public HomeInfo reference and has no behaviour of its own.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
/// <summary>
/// HomeInfoインスタンスを保持するコンポーネント。
/// シーンを跨いで、HomeInfoインスタンスを参照したい場合に利用する。
/// </summary>
public class HomeInfoHolder : MonoBehaviour
{
public HomeInfo homeInfo;
}
}
