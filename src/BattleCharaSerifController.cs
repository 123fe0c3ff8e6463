using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
/// <summary>
/// 戦闘中キャラの台詞ウィジェットを挿げるコントローラ
/// </summary>
public class BattleCharaSerifController : NoranecoViewController
{
    /// <summary>
    /// キャラの台詞ウィジェット（上）
    /// </summary>
    public BattleCharaSerifWidget charaSerifTop;

    /// <summary>
    /// スキップボタン
    /// </summary>
    public UIButton skipButton;

    /// <summary>
    /// スキップ時の処理インスタンス
    /// </summary>
    private SkipPerformerController skip;

    /// <summary>
    /// Hidden as soon as it loads, without calling base, so it stays off until something activates
    /// it.
    /// </summary>
    protected override void Awake()
    {
        // 演出中なのでまだ起動させない
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Init()
    {
    }

    /// <summary>
    /// スキップインスタンスを登録
    /// </summary>
    public void SetSkip(SkipPerformerController skip)
    {
    }

    /// <summary>
    /// プレイ演出に台詞を表示する
    /// </summary>
    public void ShowMessageInPlay(int characterId, string serifText)
    {
    }

    public bool IsShowInPlay()
    {
        // Always false.
        return false;
    }

    public void Cancel()
    {
    }

    public void ShowSkip()
    {
    }

    public void HideSkip()
    {
    }
}
}
