/*
 * Builds a debug list of every playable main-story episode when it wakes, cloning the questBase
 * template once per episode into listContainer. Tapping the tap area, or starting a battle from
 * any entry, destroys the whole list.
 */
using UnityEngine;
using GameData = Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class DebugStageListWidget : Widget
	{
		public UIImage					stageImage;
		public UIImage 					bg;
		public UIText					stageTitle;
		public RectTransform			listContainer;
		public ScrollRect				list;
		public UIButton 				tapArea;
		public SingleQuestUnitWidget	questBase;

		public void Awake()
		{
			tapArea.onClickAction = () =>
			{
				GameObject.Destroy(this.gameObject);
			};

			// 全クエストを出す
			var mainStory = StoryUtility.Instance.GetPartByType(Master.StoryPart.StoryPartType.MainStory);
			foreach (var part in mainStory)
			{
				foreach (var chapter in part.chapters)
				{
					foreach (var episode in chapter.episodes)
					{
						if (episode.IsPlayable() == false)
							continue;

						// Each clone gets the episode and a start callback; only the clones are
						// activated here, not the template.
						SingleQuestUnitWidget questWidget = UnityEngine.Object.Instantiate(questBase);
						// The false argument keeps story flags unchanged, as the note says, and
						// the list closes right after the battle starts.
						questWidget.Initialize((masterEpisodeId) =>
						{
							// デバッグメニューから起動する場合はストーリーフラグ操作を行わないようにする
					 		QuestMapScene.StartSingleModeBattle(masterEpisodeId, false);
							GameObject.Destroy(this.gameObject);
						}, episode, false);
						questWidget.transform.SetParent(listContainer);
						questWidget.gameObject.SetActive(true);
					}
				}
			}
		}
	}
}
