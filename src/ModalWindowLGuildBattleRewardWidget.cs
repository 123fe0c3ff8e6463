/*
 * Shows the guild battle reward list for one term. Init writes the battle's open-to-close schedule
 * from the player's guild battle data and loads that term's reward elements from master data.
 * Build then fills one UIGuildBattleRewardItem per element. Items are cloned from a template and
 * pooled across Init calls.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI ;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルド対抗戦報酬一覧モーダルウインドウ
	/// </summary>
	public class ModalWindowLGuildBattleRewardWidget : Widget
	{
		public UIButton listScrollViewItem;
		public RectTransform listContainer;
		public UIScrollView list;
		
		public RectTransform rewardItem3;
		public RectTransform rewardItem2;
		public UIText itemNameAndNum;
		public CommonIconWidget rewardIcon;
		public RectTransform rewardItem1;
		public GuildRankIconWidget rankIcon;
		public UIText rankNumMultiple;
		public UIText rankNumDigit10;
		public UIText rankNumDigit1;
		public UIImage rankNum3;
		public UIImage rankNum2;
		public UIImage rankNum1;
		public RectTransform listItem;
		public UIText scheduleValue;
		public RectTransform schedule;

		public RectTransform	container;
		public UIGuildBattleRewardItem	item;
		private List<UIGuildBattleRewardItem>	gameObjectList;
		
		
		
		/// <summary>
		/// モーダルのインとアゥトトランジションを制御する
		/// Animator で Show と Hide を分けているのは、初期表示のババを隠すため
		/// </summary>
		public void OnEntryAnimation ()
		{
			gameObject.GetComponent<Animator>().Play ("ShowStart");
		}
		public void OnExitAnimation ()
		{
			gameObject.GetComponent<Animator>().Play ("HideStart");
		}
		
		private void HideAll()
		{
			foreach (UIGuildBattleRewardItem item in gameObjectList) {
				item.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		public void Init (int termId, Action onClose)
		{
			if (gameObjectList == null) {
				gameObjectList = new List<UIGuildBattleRewardItem>();
			}
			
			// Both ends of the schedule use the same month, day, hour and minute format and are
			// joined with a wave dash.
			string schedule0 = UIUtility.GetDateString(GameDataManager.Instance.player.guildBattle.openAt, "M月d日 H:mm");
			string schedule1 =  UIUtility.GetDateString(GameDataManager.Instance.player.guildBattle.battleCloseAt, "M月d日 H:mm");
			scheduleValue.text = string.Format("{0}〜{1}", schedule0, schedule1);
			
			List<GuildBattleReward.Element> list = MasterGuildBattleReward.GetByTermId(termId);
			
			this.Build(list);
		}
		
		private void Build(List<GuildBattleReward.Element> list)
		{
			int size = gameObjectList.Count;
			// d is how many more items the list needs than the pool holds. For example, 3 pooled
			// items and 5 rewards give d = 2 new clones, while 5 pooled items and 3 rewards give d
			// = -2, so nothing is created.
			int d = list.Count - size;
			int i;
			
			if (d > 0) {
				for (i = 0; i < d; i++) {
					UIGuildBattleRewardItem item = GameObject.Instantiate(this.item) as UIGuildBattleRewardItem;
					item.gameObject.SetActive(true);
					item.transform.SetParent (this.container);
					item.transform.localScale = Vector3.one;
					gameObjectList.Add(item);
				}
			}
			
			// Every pooled item is hidden before the first list.Count items are reactivated and
			// initialized, so surplus items from an earlier, longer list stay hidden.
			HideAll();
			
			i = 0;
			foreach (GuildBattleReward.Element element in list) {
				UIGuildBattleRewardItem item = gameObjectList[i];
				item.gameObject.SetActive(true);
				item.transform.SetParent (this.container);
				item.transform.localScale = Vector3.one;
				item.Init(element);
				i++;
			}
			
			// The template itself stays hidden; only clones are shown.
			this.item.gameObject.SetActive(false);
		}
	}
}
