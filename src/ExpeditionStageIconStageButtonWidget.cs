/*
 * Shows a stage button's treasure chest, normal or rare and closed or open, according to
 * currentChestState. Awake and SetChestState both go through setChest, which resets the balloon
 * tween and position before switching chest objects. Closed chests get a looping bobbing animation
 * on the balloon.
 */
namespace Jalsato.Service.Noraneco
{

using Jalsato.Service.Common;
using UnityEngine;

public class ExpeditionStageIconStageButtonWidget : SingleStageButtonWidget
{
    public RectTransform stageButtonStill;
    public RectTransform stageButtonCleared;
    public RectTransform stageButtonCurrent;
    public RectTransform chestBalloon;
    public UIImage effStageBase;
    /// <summary>
    /// Serialized starting state, applied once in Awake; later changes should go through
    /// SetChestState so the visuals follow.
    /// </summary>
    public ChestState currentChestState = ChestState.None;

    public GameObject normalChest;
    public GameObject rareChest;

    public GameObject normalChestClose;
    public GameObject normalChestOpen;

    public GameObject rareChestClose;
    public GameObject rareChestOpen;

    public GameObject stageBaseChestStill;
    public GameObject stageBaseChestCleared;
    public GameObject stageBaseChestCurrent;


    /// <summary>
    /// Each value names a chest kind and lid state; None means no chest is shown.
    /// </summary>
    public enum ChestState
    {
        None,               // 無
        NormalClose,        // チェスト上蓋閉じ
        NormalOpen,         // チェスト上蓋開く
        RareClose,          // 中_チェスト閉
        RareOpen,           // 中_チェスト開

    }


    /// <summary>
    /// Caches the Animator and applies the inspector-set chest state before the button is first
    /// shown.
    /// </summary>
    public void Awake()
    {
        animator = GetComponent<Animator>();
        setChest();
    }

    /// <summary>
    /// Turns the balloon and all three stage-base chest markers on together for any chest state, or
    /// off for None, then selects the chest model.
    /// </summary>
    private void setChest()
    {
        // Stopping any running tween first keeps repeated calls from stacking ping-pong loops on
        // the same balloon.
        LeanTween.cancel(chestBalloon.gameObject);
        // Resets to the tween's start height so a bob always runs between -75 and -65.
        chestBalloon.localPosition = new Vector3(0, -75, 0);
        // ChestState に応じて、宝箱要素のアクティブ状態を更新
        if (currentChestState == ChestState.None)
        {
            chestBalloon.gameObject.SetActive(false);
            stageBaseChestStill.SetActive(false);
            stageBaseChestCleared.SetActive(false);
            stageBaseChestCurrent.SetActive(false);
        }
        else
        {
            chestBalloon.gameObject.SetActive(true);
            stageBaseChestStill.SetActive(true);
            stageBaseChestCleared.SetActive(true);
            stageBaseChestCurrent.SetActive(true);
        }
        // None has no case here, so the chest models keep their last active states; only their
        // balloon parent is hidden.
        switch (currentChestState)
        {
            case ChestState.NormalClose:
                normalChest.SetActive(true);
                normalChestClose.SetActive(true);
                normalChestOpen.SetActive(false);
                rareChest.SetActive(false);
                setChestBalloonAnimation();
                break;
            case ChestState.NormalOpen:
                normalChest.SetActive(true);
                normalChestClose.SetActive(false);
                normalChestOpen.SetActive(true);
                rareChest.SetActive(false);
                break;
            case ChestState.RareClose:
                normalChest.SetActive(false);
                rareChest.SetActive(true);
                rareChestClose.SetActive(true);
                rareChestOpen.SetActive(false);
                setChestBalloonAnimation();
                break;
            case ChestState.RareOpen:
                normalChest.SetActive(false);
                rareChest.SetActive(true);
                rareChestClose.SetActive(false);
                rareChestOpen.SetActive(true);
                break;
        }
    }

    private void setChestBalloonAnimation()
    {
        // Moves the balloon up 10 units over 1.5 seconds and back; -1 makes the ping-pong loop
        // repeat until cancelled in setChest.
        LeanTween.move(chestBalloon, new Vector3(0, -65, 0), 1.5f).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong(-1);
    }

    /// <summary>
    /// Public way to change the chest; stores the state and rebuilds the visuals at once.
    /// </summary>
    public void SetChestState(ChestState state)
    {
        currentChestState = state;
        setChest();
    }

}

}
