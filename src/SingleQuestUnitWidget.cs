/*
 * Fills one quest row either for a story episode or for an expedition part. For an episode,
 * Initialize builds the title with an optional red [HARD] prefix and sets the localized note. It
 * shows at most one of the new, clear or complete badges and lights a star for each captured
 * mission. The tap reports the episode id unless the episode's state is Unknown.
 * InitializeExpedition hides the three stars and the new and clear badges, titles the row with the
 * part title and id, and wires the tap to report the part id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

using Jalsato.Service.Noraneco.GameData;


namespace Jalsato.Service.Noraneco
{
	public class SingleQuestUnitWidget : Jalsato.Service.Common.Widget
	{
        public UIImage frame;
        public UIText questTitle;
        public UIImage star3;
        public UIImage star2;
        public UIImage star1;
        public RectTransform achievement;
        public UIImage arrow;
        public CommonButtonWidget questInfo;
        public UIImage stageNewBadge;
        public UIImage stageClearBadge;
        public UIImage stageCompeteBadge;
        public RectTransform statusBadge;
        public UIText description;
        /// <summary>
        /// Indexed by mission position in Initialize, so it needs at least as many entries as an
        /// episode has mission states.
        /// </summary>
        public List<UIImage> stars;
        public UIButton button;


        // Episode の状態に応じて表示を切り替える
        public void Initialize(Action<int> onTapAction, Jalsato.Service.Noraneco.GameData.Player.Episode episode, bool isHardMode)
        {
            // Cleared first because the HARD prefix and the localized title are both appended to
            // it.
            questTitle.text = string.Empty;

            if (isHardMode)
            {
                questTitle.text += UIUtility.AddColorTag("[HARD] ", UIUtility.UIColor_LightRed);
            }

            questTitle.text += MasterText.Localize(episode.masterStoryEpisode.episodeTitle);
            if (!string.IsNullOrEmpty(episode.masterStoryEpisode.note))
            {
                description.text = MasterText.Localize(episode.masterStoryEpisode.note);
            }
            else
            {
                description.text = string.Empty;
            }

            // All badges are cleared before one is chosen, so a reused row keeps none from an
            // earlier episode.
            stageNewBadge.gameObject.SetActive(false);
            stageClearBadge.gameObject.SetActive(false);
            stageCompeteBadge.gameObject.SetActive(false);

            // New takes priority; a done episode shows complete or clear, and any other state
            // shows no badge.
            if (episode.currentState == StoryNodeState.New)
            {
                stageNewBadge.gameObject.SetActive(true);
            }
            else if (episode.IsDone())
            {
                // パートは全て達成しているかどうか
                if (episode.IsMissionCompleted())
                {
                    stageCompeteBadge.gameObject.SetActive(true);
                }
                else
                {
                    stageClearBadge.gameObject.SetActive(true);
                }
            }

            // With a null missionStates the stars are left as they were.
            if (episode.missionStates != null)
            {
                for (int missionIndex = 0; missionIndex < episode.missionStates.Length; missionIndex++)
                {
                    // A mission counts as captured when its state is above 0; stars past
                    // missionStates.Length keep their earlier enabled flag.
                    bool isCaptured = episode.missionStates[missionIndex] > 0;
                    stars[missionIndex].enabled = isCaptured;
                }
            }

            // Unknown episodes get no handler assigned, so the button keeps whatever onUpAction it
            // already had.
            if (episode.currentState != StoryNodeState.Unknown)
            {
                button.onUpAction = () =>
                {
                    onTapAction(episode.id);
                };
            }

          }

        /// <summary>
        /// The title is the localized part title followed by the id, so a part with id 12 ends in
        /// :[12].
        /// </summary>
        public void InitializeExpedition(Jalsato.Service.Noraneco.GameData.Player.Part expeditionInfo, Action<int> onTap)
        {

            // Stars are hidden by deactivating their objects, whereas Initialize toggles the
            // images' enabled flags.
            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);

            //ストーリー名を返す
            questTitle.text = MasterText.Localize(expeditionInfo.masterStoryPart.partTitle)
                +":["+ expeditionInfo.id+"]";

            // Only the new and clear badges are hidden; the complete badge and the description
            // keep their current state.
            stageNewBadge.gameObject.SetActive(false);
            stageClearBadge.gameObject.SetActive(false);

            // Assigned whatever the part's state.
            button.onUpAction = () =>
            {
                onTap(expeditionInfo.id);
            };
        }

	}
}
