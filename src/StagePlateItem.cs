/*
 * Shows one chapter as a stage plate: its localized name, a base plate colour, status icons and
 * labels, and a separate treasure chest balloon. Initialize turns the chapter's StoryNodeState,
 * together with whether its missions are completed, into a private display State. SetState then
 * switches every status image on or off for that state. SetChest is driven separately by the
 * caller and only touches the balloon and chest objects. Tweens on the plate, the effect label and
 * the new label are cancelled when the object is destroyed.
 */
using Jalsato.Service.Common;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class StagePlateItem : Widget
    {
        /// <summary>
        /// Combines the chest rank (normal or rare) with closed or opened. None hides the balloon
        /// through its group alpha.
        /// </summary>
        public enum ChestState
        {
            None = 0,
            NormalClose = 1,
            NormalOpen = 2,
            RareClose = 3,
            RareOpen = 4,
        }

        /// <summary>
        /// Display state of the plate, derived from the chapter's node state in Initialize; each
        /// value fixes the full set of visible status images.
        /// </summary>
        private enum State
        {
            None = 0,
            New = 1,
            Playable = 2,
            Cleared = 3,
            Complete = 4,
            Disable = 5,
        }

        public UIImage stageBase;

        public UIText stageName;

        public GameObject stageStatus;

        public UIImage stageStatusClear;

        public UIImage stageStatusNew;
        
        public UIImage stageStatusComplete;

        public CanvasGroup effectLabel;

        public UIImage newLabel;

        public UIImage clearLabel;

        public CanvasGroup chestBalloon;

        public GameObject rareChest;
        public UIImage rareChestOpen;
        public UIImage rareChestClose;

        public GameObject normalChest;
        public UIImage normalChestOpen;
        public UIImage normalChestClose;

        public UIImage balloon;
        
        public UIButton button;

        public void Initialize(Chapter chapter)
        {
            // The effect label starts fully transparent on every initialization, whatever state
            // the chapter is in.
            effectLabel.alpha = 0.0f;

            // A null chapter gives an empty plate: the name and every status image are hidden and
            // the base plate is deactivated.
            if (chapter == null)
            {
                stageName.enabled = false;
                SetState( State.None );
            }
            else
            {
                stageName.enabled = true;
                // The shown name is the localized text for the chapter's symbol label from the
                // master data.
                stageName.text = MasterText.Localize(chapter.masterStoryChapter.symbolLabel);
                switch (chapter.currentState)
                {
                    // Both the New and the Playable node states use the New look: pink plate,
                    // light red name, and the new icon and label.
                    case StoryNodeState.New:
                        SetState(State.New);
                        break;
                    case StoryNodeState.Playable:
                        SetState(State.New);
                        break;
                    // Clear and Complete node states are treated alike. The plate shows Complete
                    // only when the chapter reports its missions completed, otherwise Cleared; for
                    // example, a cleared chapter with missions left shows the clear icon, not the
                    // complete one.
                    case StoryNodeState.Clear:
                        if (chapter.IsMissionCompleted())
                        {
                            SetState(State.Complete);
                        }
                        else
                        {
                            SetState(State.Cleared);
                        }
                        break;
                    case StoryNodeState.Complete:
                        if (chapter.IsMissionCompleted())
                        {
                            SetState(State.Complete);
                        }
                        else
                        {
                            SetState(State.Cleared);
                        }
                        break;
                    case StoryNodeState.Disable:
                        SetState(State.Disable);
                        break;
                    // Any other node state leaves the plate as the previous call set it.
                    default:
                        break;
                }
            }
        }

        void OnDestroy()
        {
            // The LeanTween tweens are tied to these game objects, so cancelling them here stops
            // tween callbacks from running against destroyed UI.
            LeanTween.cancel(gameObject);
            LeanTween.cancel(effectLabel.gameObject);
            LeanTween.cancel(newLabel.gameObject);
        }

        void SetState(State state)
        {
            // Every case sets each status image explicitly, so the result does not depend on the
            // state shown before, and calling it twice with the same state is harmless.
            switch (state)
            {
                case State.None:
                    stageStatusClear.enabled = false;
                    stageStatusComplete.enabled = false;
                    clearLabel.enabled = false;
                    stageStatusNew.enabled = false;
                    newLabel.enabled = false;
                    // Only None hides the name here; the other states leave stageName.enabled as
                    // Initialize set it.
                    stageName.enabled = false;
                    stageBase.gameObject.SetActive(false);
                    break;
                case State.New:
                    stageStatusClear.enabled = false;
                    stageStatusComplete.enabled = false;
                    clearLabel.enabled = false;
                    stageStatusNew.enabled = true;
                    newLabel.enabled = true;
                    stageBase.gameObject.SetActive(true);
                    // The sprite name is assigned before Initialize so that the call picks up the
                    // new plate image.
                    stageBase.imageName = "stagePlatePink";
                    stageBase.Initialize();
                    stageName.color = UIUtility.UIColor_LightRed;
                    break;
                case State.Playable:
                    stageStatusClear.enabled = false;
                    stageStatusComplete.enabled = false;
                    clearLabel.enabled = false;
                    stageStatusNew.enabled = false;
                    newLabel.enabled = false;
                    stageBase.gameObject.SetActive(true);
                    stageBase.imageName = "stagePlateBlue";
                    stageBase.Initialize();
                    stageName.color = UIUtility.UIColor_PaleBlue;
                    break;
                // Cleared and Complete share the blue plate and the clear label. They differ only
                // in whether the clear or the complete status icon is shown.
                case State.Cleared:
                    stageStatusClear.enabled = true;
                    stageStatusComplete.enabled = false;
                    clearLabel.enabled = true;
                    stageStatusNew.enabled = false;
                    newLabel.enabled = false;
                    stageBase.gameObject.SetActive(true);
                    stageBase.imageName = "stagePlateBlue";
                    stageBase.Initialize();
                    stageName.color = UIUtility.UIColor_PaleBlue;
                    break;
                case State.Complete:
                    stageStatusClear.enabled = false;
                    stageStatusComplete.enabled = true;
                    clearLabel.enabled = true;
                    stageStatusNew.enabled = false;
                    newLabel.enabled = false;
                    stageBase.gameObject.SetActive(true);
                    stageBase.imageName = "stagePlateBlue";
                    stageBase.Initialize();
                    stageName.color = UIUtility.UIColor_PaleBlue;
                    break;
                // Disable hides the base plate and all status images but, unlike None, leaves the
                // name visible.
                case State.Disable:
                    stageStatusClear.enabled = false;
                    stageStatusComplete.enabled = false;
                    clearLabel.enabled = false;
                    stageStatusNew.enabled = false;
                    newLabel.enabled = false;
                    stageBase.gameObject.SetActive(false);
                    break;
                default:
                    // Values outside the enum are logged and change nothing.
                    Debug.LogError("invalid state:" + state);
                    break;
            }
        }

        public void SetChest(ChestState state)
        {
            // The balloon object is activated for every state, including None. None and unknown
            // values hide it only by setting its group alpha to zero.
            chestBalloon.gameObject.SetActive(true);
            switch (state)
            {
                case ChestState.NormalClose:
                    balloon.imageName = "balloon_normal";
                    balloon.Initialize();
                    // Closed chests tint the balloon Color.gray (0.5 per channel) and opened
                    // chests a darker 0.3 grey, so an opened chest appears dimmer than a closed
                    // one.
                    balloon.color = Color.gray;
                    chestBalloon.alpha = 1.0f;
                    normalChest.SetActive(true);
                    normalChestClose.transform.gameObject.SetActive(true);
                    normalChestOpen.transform.gameObject.SetActive(false);
                    // One chest group is active at a time: the normal group in the normal cases
                    // and the rare group in the rare cases, with its open and closed images
                    // toggled opposite each other.
                    rareChest.SetActive(false);
                    break;
                case ChestState.NormalOpen:
                    balloon.imageName = "balloon_normal";
                    balloon.Initialize();
                    balloon.color = new Color(0.3f, 0.3f, 0.3f);
                    chestBalloon.alpha = 1.0f;
                    normalChest.SetActive(true);
                    normalChestClose.transform.gameObject.SetActive(false);
                    normalChestOpen.transform.gameObject.SetActive(true);
                    rareChest.SetActive(false);
                    break;
                case ChestState.RareClose:
                    balloon.imageName = "balloon_rare"; 
                    balloon.Initialize();
                    balloon.color = Color.gray;
                    chestBalloon.alpha = 1.0f;
                    normalChest.SetActive(false);
                    rareChest.SetActive(true);
                    rareChestClose.transform.gameObject.SetActive(true);
                    rareChestOpen.transform.gameObject.SetActive(false);
                    break;
                case ChestState.RareOpen:
                    balloon.imageName = "balloon_rare";
                    balloon.Initialize();
                    balloon.color = new Color(0.3f, 0.3f, 0.3f);
                    chestBalloon.alpha = 1.0f;
                    normalChest.SetActive(false);
                    rareChest.SetActive(true);
                    rareChestClose.transform.gameObject.SetActive(false);
                    rareChestOpen.transform.gameObject.SetActive(true);
                    break;
                case ChestState.None:
                    chestBalloon.alpha = 0.0f;
                    break;
                default:
                    chestBalloon.alpha = 0.0f;
                    break;
            }
        }

        void setChestBalloonAnimation()
        {
            // Bobs the balloon to local Y -112 over 1.5 seconds with ease-in-out, and ping-pongs
            // without end because a loop count of -1 means infinite in LeanTween.
            LeanTween.moveLocalY(chestBalloon.gameObject, -112, 1.5f)
                .setEase(LeanTweenType.easeInOutQuad)
                .setLoopPingPong(-1);
        }
    }
}
