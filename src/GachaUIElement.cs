using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
/// <summary>
/// ガチャ演出時のレアUIマネージャー
/// </summary>
public class GachaUIElement : MonoBehaviour
{
/// <summary>
/// スキップボタン
/// </summary>
public UIButton skipButton;

/// <summary>
/// OKボタン
/// </summary>
public UIButton okButton;

/// <summary>
/// 現在出しているキャラの名前
/// </summary>
public UIText currentCharacterName;
}
}
