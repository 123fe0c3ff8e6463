/*
 * One row in a character's quest list, showing an episode title, its unlock conditions and a start
 * button. Init stores the character and the episode, wires the button's release action and calls
 * Refresh. Refresh can run again later to rebuild the condition text from current story progress,
 * player rank and character level. The start button is enabled only when the episode is not done
 * and every listed condition is met.
 */
namespace Jalsato.Service.Noraneco
{
	using GameData;
	using Jalsato.Service.Common;
	using UnityEngine;
	using Master;
	using System;

	public class UICharaUpgradeQuestListItem : MonoBehaviour
	{
		public CommonButtonWidget questStart;
		public UIText stageName;
		public UIText conditionValue;

		private ICharacter character;
		private StoryEpisode.Element masterStoryEpisode;

		public int masterStoryEpisodeId { get; private set; }	// 外から参照する用

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="chara">Chara.</param>
		/// <param name="masterStoryEpisode">Master story episode.</param>
		public void Init(ICharacter chara, StoryEpisode.Element masterStoryEpisode, Action onUpAction)
		{
			this.masterStoryEpisode = masterStoryEpisode;

			character = chara;
			masterStoryEpisodeId = masterStoryEpisode.id;

			// クリックコールバック
			questStart.button.onUpAction = onUpAction;

			Refresh();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Refresh()
		{
			// 開始テキスト
			stageName.text = MasterText.Localize(masterStoryEpisode.episodeTitle);

			// Starts true and is cleared by any failed check; a done episode clears it too, so its
			// button is disabled.
			bool condition = true;

			// 受注済みか
			GameData.Player.Episode episodeData = StoryUtility.Instance.GetEpisodeDataById(masterStoryEpisode.id);
			// A missing episode record counts as not done.
			if (episodeData != null && episodeData.IsDone())
			{
				conditionValue.text = MasterText.Localize("ui_chara_quest_completed");
				condition = false;
			}
			else
			{
				//受注条件
				conditionValue.text = string.Empty;

				// 受注に必要なエピソード判定
				StoryEpisode.Element masterNeedStoryEpisode = StoryEpisode.Get(masterStoryEpisode.from);

				// When StoryEpisode.Get returns null for from, no prerequisite line is added.
				if (masterNeedStoryEpisode != null)
				{
					string needStoryText = string.Format(MasterText.Localize("ui_chara_quest_required_episode"), MasterText.Localize(masterNeedStoryEpisode.episodeTitle));

					// 必要になるエピソードが挟まっているか
					GameData.Player.Episode needData = StoryUtility.Instance.GetEpisodeDataById(masterNeedStoryEpisode.id);

					if (needData != null && needData.IsDone())
					{
						conditionValue.text += needStoryText;
					}
					else
					{
						// An unmet condition stays in the list but is wrapped in NegativeColor.
						conditionValue.text += UIUtility.AddColorTag(needStoryText, UIUtility.NegativeColor);
						condition = false;
					}
				}

				// 提督ランク
				if (masterStoryEpisode.requiredRank > 0)
				{
					// A newline goes in only when an earlier line exists, so the list has no
					// leading blank line. For example, a met prerequisite plus a required rank of
					// 30 against player rank 25 gives two lines, the second in NegativeColor, and
					// a disabled button. A requiredRank of 0 adds no rank line.
					if (!string.IsNullOrEmpty(conditionValue.text))
					{
						conditionValue.text += System.Environment.NewLine;
					}

					string rankText = string.Format(MasterText.Localize("ui_chara_quest_required_rank"), masterStoryEpisode.requiredRank);

					if (masterStoryEpisode.requiredRank <= GameDataManager.Instance.player.rank)
					{
						conditionValue.text += rankText;
					}
					else
					{
						conditionValue.text += UIUtility.AddColorTag(rankText, UIUtility.NegativeColor);
						condition = false;
					}
				}


				// A value of 0 or less means no level requirement; the check uses the character
				// passed to Init.
				if (masterStoryEpisode.requiredCharacterLevel > 0)
				{
					if (!string.IsNullOrEmpty(conditionValue.text))
					{
						conditionValue.text += System.Environment.NewLine;
					}

					string levelText = string.Format(MasterText.Localize("ui_chara_quest_required_level"), masterStoryEpisode.requiredCharacterLevel);

					// キャラレベル
					if (masterStoryEpisode.requiredCharacterLevel <= character.level)
					{
						conditionValue.text += levelText;
					}
					else
					{
						conditionValue.text += UIUtility.AddColorTag(levelText, UIUtility.NegativeColor);
						condition = false;
					}
				}
			}

			// ボタンの制御
			if (condition)
			{
				questStart.Enable();
			}
			else
			{
				questStart.Disable();
			}
		}
	}
}
