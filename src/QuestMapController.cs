/*
 * Drives a quest map screen that switches between a title-and-serif view with arrows and a stage
 * list, and shows a stage detail panel, a difficulty selector and a part-clear effect. The stage
 * list reports a chosen episode through ShowStageDetail, which stores its id in storyEpisodeId.
 * The detail panel's battle button, wired in ShowStageList, later reads that id. The
 * showStageDetail flag keeps the back-button callback that ShowStageDetail pushes matched by a
 * single pop in HideStageDetail. Init creates the render texture that the effect camera draws
 * into, so it should run before ShowMapClear.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using static Jalsato.Service.Noraneco.GameData.Player;
    using Jalsato.Service.Noraneco.Master;
    using static Jalsato.Service.Noraneco.Master.StoryPart;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;

    public class QuestMapController : NoranecoViewController
    {
        public StagePlateItem plateItem;
        public Transform stagePlates;
        public UIImage black;
        public SingleStageListWidget singleStageList;
        public SingleStageDetailWidget singleStageDetail;
        public SingleArrowWidget singleArrowWidget;
        public SingleDifficultySelectWidget singleDifficultySelect;
        public SingleTitleAndSerifWidget singleTitleAndSerif;
        public FullScreenSingleMapClearWidget singleMapClear;
        public UISwipe swipe;
        public UIButton tapArea;
        public UIImage maskImage;
        public RawImage particleImage;
        public RenderTexture renderTexture;
        public Camera effectCamera;
        /// <summary>
        /// Last episode opened in the detail panel; the battle button handler reads this field when
        /// pressed, so it launches whichever episode was shown most recently.
        /// </summary>
        private int storyEpisodeId;

        public void ChangeDifficulty(QuestModeDifficulty difficulty)
        {
            this.singleDifficultySelect.ChangeDifficulty(difficulty);
        }

        /// <summary>
        /// Turning raycastTarget on lets the mask image catch pointer events, so widgets behind it
        /// receive no taps until EnableTap turns it off again.
        /// </summary>
        public void DisableTap()
        {
            this.maskImage.raycastTarget = true;
        }

        public void EnableTap()
        {
            this.maskImage.raycastTarget = false;
        }

        /// <summary>
        /// The flag guard means the back-button callback is popped only once; a second call, or a
        /// call after the back-button callback already cleared the flag, does nothing.
        /// </summary>
        public void HideStageDetail()
        {
            if (this.showStageDetail)
            {
                this.singleStageDetail.OnHideAnimation();
                this.showStageDetail = false;
                UIUtility.PopBackButtonCallback();
            }
        }

        /// <summary>
        /// Reverses ShowStageList: hides the tap area and the list and brings the title, serif and
        /// arrows back in.
        /// </summary>
        public void HideStageList()
        {
            this.tapArea.gameObject.SetActive(false);
            this.singleStageList.OnHideAnimation();
            this.singleTitleAndSerif.OnEntryAnimation();
            this.singleArrowWidget.OnEntryAnimation();
        }

        /// <summary>
        /// Hides the clear overlay, tap area and difficulty selector so the screen starts in its
        /// plain map state.
        /// </summary>
        public void Init(Part partData, Episode currentEpisode)
        {
            this.singleTitleAndSerif.Initialize(partData, currentEpisode);
            this.singleMapClear.gameObject.SetActive(false);
            this.tapArea.gameObject.SetActive(false);
            this.singleDifficultySelect.gameObject.SetActive(false);
            // Created only once and kept across later Init calls: 512 by 512 ARGB32 with a 24-bit
            // depth buffer, shared as the camera target and the RawImage texture so the camera's
            // output appears in the UI.
            if (this.renderTexture == null)
            {
                this.renderTexture = new RenderTexture(0x200, 0x200, 0x18, RenderTextureFormat.ARGB32);
                this.renderTexture.name = "effect";
                this.effectCamera.targetTexture = this.renderTexture;
                this.particleImage.texture = this.renderTexture;
            }
            // The camera stays off until ShowMapClear needs it, and that method turns it off again
            // when its animation ends.
            this.effectCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Frees the render texture held here and cancels any LeanTween tweens on the black image
        /// so none keep running against a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (this.renderTexture != null)
            {
                Object.Destroy(this.renderTexture);
                this.renderTexture = null;
            }
            if (this.black != null)
            {
                LeanTween.cancel(this.black.gameObject);
            }
        }

        public void OnEntryAnimation()
        {
            this.singleTitleAndSerif.OnEntryAnimation();
        }

        /// <summary>
        /// The difficulty is set before the widget is shown so its first frame displays the right
        /// value. Each call replaces the button handler, so only the latest callback fires, and it
        /// receives no difficulty value.
        /// </summary>
        public void ShowDefficultySelecter(QuestModeDifficulty initDifficulty, Action onDifficultyChange)
        {
            this.singleDifficultySelect.ChangeDifficulty(initDifficulty);
            this.singleDifficultySelect.gameObject.SetActive(true);
            this.singleDifficultySelect.OnEntryAnimation();
            this.singleDifficultySelect.button.onUpAction = delegate {
                onDifficultyChange();
            };
        }

        /// <summary>
        /// Passed to the stage list as its selection callback in ShowStageList.
        /// </summary>
        private void ShowStageDetail(int storyEpisodeId)
        {
            this.storyEpisodeId = storyEpisodeId;
            this.showStageDetail = true;
            this.singleStageDetail.gameObject.SetActive(true);
            Episode episodeDataById = StoryUtility.Instance.GetEpisodeDataById(storyEpisodeId);
            // The detail widget is given the id of the master episode record looked up from the
            // story episode id, not the story episode id itself.
            this.singleStageDetail.Initialize(episodeDataById.masterStoryEpisode.id);
            this.singleStageDetail.OnShowAnimation();
            // The back button hides the panel and clears the flag, which keeps HideStageDetail
            // from hiding it again.
            UIUtility.PushBackButtonCallback(() => {
                this.showStageDetail = false;
                this.singleStageDetail.OnHideAnimation();
            });
        }

        /// <summary>
        /// Shows the part-clear image with an animation, then calls onFinish. The camera is
        /// switched on first so the effect is rendering by the time the image appears.
        /// </summary>
        public void ShowMapClear(int masterStoryPartId, Action onFinish)
        {
            this.effectCamera.gameObject.SetActive(true);
            // With id 3 the image name is "story_part_clear_3" and the bundle key is
            // "story_part_3"; the D format with no precision writes the plain integer digits.
            string str = string.Format("story_part_clear_{0:D}", masterStoryPartId);
            string storyPartClearAssetBundlePath = UIUtility.GetStoryPartClearAssetBundlePath(string.Format("story_part_{0:D}", masterStoryPartId));
            this.singleMapClear.partImage.imageName = str;
            this.singleMapClear.partImage.imagePath = "UIImage/questMap";
            // The image loads asynchronously. The callback first checks this against null, using
            // Unity's object comparison, so nothing runs if the controller was destroyed while
            // loading.
            this.singleMapClear.partImage.LoadAssetBundleImage(str, storyPartClearAssetBundlePath, delegate {
                if (this != null)
                {
                    NoranecoSoundEngine.GetInstance().Play("se_common_mode_clear", false, 0.5f);
                    // When a sprite loaded, the image rect is resized to the texture's pixel size,
                    // so the art is shown at 1:1 rather than at the layout's size.
                    if (this.singleMapClear.partImage.sprite != null)
                    {
                        Vector2 sizeDelta = this.singleMapClear.partImage.rectTransform.sizeDelta;
                        sizeDelta = new Vector2((float) this.singleMapClear.partImage.sprite.texture.width, (float) this.singleMapClear.partImage.sprite.texture.height);
                        this.singleMapClear.partImage.rectTransform.sizeDelta = sizeDelta;
                    }
                    this.singleMapClear.gameObject.SetActive(true);
                    // onFinish runs before the overlay and camera are hidden, so the caller's code
                    // runs while the clear image is still active.
                    this.singleMapClear.StartAnimation(delegate {
                        onFinish();
                        this.singleMapClear.gameObject.SetActive(false);
                        this.effectCamera.gameObject.SetActive(false);
                    });
                }
            });
        }

        /// <summary>
        /// Shows the tap area, which HideStageList hides again, and swaps the title, serif and
        /// arrows out for the episode list.
        /// </summary>
        public void ShowStageList(Chapter chapter, Action<int> goBattle, bool isHardMode)
        {
            NoranecoSoundEngine.GetInstance().Play("se_common_ui_general2", false, 0.5f);
            this.tapArea.gameObject.SetActive(true);
            this.singleStageList.LoadEpisodes(chapter, goBattle, new Action<int>(this.ShowStageDetail), isHardMode);
            this.singleStageList.OnShowAnimation();
            this.singleTitleAndSerif.OnExitAnimation();
            this.singleArrowWidget.OnExitAnimation();
            // The lambda reads storyEpisodeId when the button is pressed, not when it is wired, so
            // it follows whichever episode ShowStageDetail stored last.
            this.singleStageDetail.goBattle.button.onUpAction = delegate {
                goBattle(this.storyEpisodeId);
            };
        }

        /// <summary>
        /// Readable from outside, set only inside this class by the detail show and hide paths.
        /// </summary>
        public bool showStageDetail { get; private set; }
    }
}
