/*
 * Fills one row of a character quest list from a story episode master entry. Init stores the
 * episode id, wires the button callback and shows the localized title. It builds a condition text
 * with one line for each nonzero rank or character-level requirement; an unmet requirement is
 * coloured with the negative colour and disables the button. The new and clear icons follow the
 * episode's saved state, and the complete icon is always hidden.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeCharaQuestListItemWidget : Widget
	{
		public UIButton button;
		public UIText stageName;
		public UIText conditionValue;
		public UIImage completeIcon;
		public UIImage newIcon;
		public UIImage clearIcon;

		/// <summary>
		/// Set only by Init, from the master episode's id.
		/// </summary>
		public int masterStoryEpisodeId { get; private set; }

		public void Init(ICharacter chara, Master.StoryEpisode.Element masterStoryEpisode, Action onUpAction)
		{
			masterStoryEpisodeId = masterStoryEpisode.id;

			button.onUpAction = onUpAction;
			stageName.text = Jalsato.Service.Noraneco.Master.MasterText.Localize(
				masterStoryEpisode.episodeTitle);

			// Starts empty and interactable; e.g. rank 5 required with player rank 3 appends a
			// negative-coloured rank line and turns the button off.
			conditionValue.text = string.Empty;
			button.interactable = true;
			if (masterStoryEpisode.requiredRank > 0)
			{
				string requiredRank = string.Format(
					"プレイヤーランク{0}以上",
					masterStoryEpisode.requiredRank);
				if (GameDataManager.Instance.player.rank < masterStoryEpisode.requiredRank)
				{
					conditionValue.text += UIUtility.AddColorTag(requiredRank, UIUtility.NegativeColor)
					                        + Environment.NewLine;
					button.interactable = false;
				}
				else
				{
					conditionValue.text += requiredRank + Environment.NewLine;
				}
			}
			if (masterStoryEpisode.requiredCharacterLevel > 0)
			{
				string requiredCharaLevel = string.Format(
					"傭兵レベル{0}以上",
					masterStoryEpisode.requiredCharacterLevel);
				if (chara.level < masterStoryEpisode.requiredCharacterLevel)
				{
					conditionValue.text += UIUtility.AddColorTag(requiredCharaLevel, UIUtility.NegativeColor)
						+ Environment.NewLine;
					button.interactable = false;
				}
				else
				{
					conditionValue.text += requiredCharaLevel + Environment.NewLine;
				}
			}

			completeIcon.enabled = false;

			var episodeData = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisode.id);
			// With no saved episode data both badges are hidden; saved data that is not Clear
			// shows the new badge.
			if (episodeData != null)
			{
				if(episodeData.currentState == StoryNodeState.Clear)
				{
					newIcon.enabled = false;
					clearIcon.enabled = true;
				}
				else
				{
					newIcon.enabled = true;
					clearIcon.enabled = false;
				}
			}
			else
			{
				newIcon.enabled = false;
				clearIcon.enabled = false;
			}
		}
	}
}
