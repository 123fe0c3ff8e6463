/*
 * Fills one stage row from the StoryEpisode master record and the player's episode data: title,
 * optional note, a status badge and three mission stars. Taps on the row and on its info button
 * call back with the episode id.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using static Jalsato.Service.Noraneco.GameData.Player;
    using Jalsato.Service.Noraneco.Master;
    using System;
    using UnityEngine;

    public class UIEventQuestStageItem : MonoBehaviour
    {
        private int masterStoryEpisodeId;
        public UIText stageTitle;
        public UIText description;
        public UIImage[] missionStars;
        public UIButton button;
        public CommonButtonWidget infoButton;
        public UIImage clearBadge;
        public UIImage newBadge;
        public UIImage completeBadge;

        public void Init(int masterStoryEpisodeId, Action<int> onTapAction, Action<int> onInfoButtonAction)
        {
            this.masterStoryEpisodeId = masterStoryEpisodeId;
            StoryEpisode.Element element = Jalsato.Service.Noraneco.Master.StoryEpisode.Get(masterStoryEpisodeId);
            this.stageTitle.text = MasterText.Localize(element.episodeTitle);
            if (!string.IsNullOrEmpty(element.note))
            {
                this.description.text = MasterText.Localize(element.note);
            }
            else
            {
                this.description.text = string.Empty;
            }
            Episode episodeDataById = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisodeId);
            // All badges are reset first so a reused row shows at most one: new wins, then
            // complete when the episode is done and IsMissionCompleted holds, else clear; an
            // episode neither new nor done shows none.
            this.newBadge.gameObject.SetActive(false);
            this.clearBadge.gameObject.SetActive(false);
            this.completeBadge.gameObject.SetActive(false);
            if (episodeDataById.IsNew())
            {
                this.newBadge.gameObject.SetActive(true);
            }
            else if (episodeDataById.IsDone())
            {
                if (episodeDataById.IsMissionCompleted())
                {
                    this.completeBadge.gameObject.SetActive(true);
                }
                else
                {
                    this.clearBadge.gameObject.SetActive(true);
                }
            }
            this.infoButton.button.onUpAction = () => onInfoButtonAction(this.masterStoryEpisodeId);
            this.button.onUpAction = () => onTapAction(this.masterStoryEpisodeId);
            // Missing mission states are replaced with three zeros stored on the episode data
            // object, so every star starts off.
            if (episodeDataById.missionStates == null)
            {
                episodeDataById.missionStates = new int[] { 0, 0, 0 };
            }
            // Exactly three stars are set, so missionStars and missionStates need at least three
            // entries; a state above 0 lights its star.
            for (int i = 0; i < 3; i++)
            {
                this.missionStars[i].enabled = episodeDataById.missionStates[i] > 0;
            }
        }
    }
}
