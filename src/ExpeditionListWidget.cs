/*
 * Rebuilds the expedition selection list. It clears the container, sets a fixed title, then clones
 * episodeItem for each part whose state is not NONE. Each clone is parented, activated and given
 * the part and the tap callback. Parts with state NONE get no row.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionListWidget : Widget
	{
		public UIImage stageImage;
		public UIImage bg;
		public UIText stageTitle;
		public RectTransform listContainer;
		public ScrollRect list;
		public UIButton tapArea;
		public SingleQuestUnitWidget episodeItem;
		
		public void LoadExpeditionList (List<Player.Part> expeditions, Action<int> onExpeditionTap)
		{
			listContainer.Clear ();
			stageTitle.text = "Choose Your Expedition";

			foreach (Player.Part expedition in expeditions) {
				// 参加中のみリスト表示
				if (expedition.currentState != ExpeditionModel.STATUS.NONE) {
					SingleQuestUnitWidget unit = UnityEngine.Object.Instantiate (episodeItem);
					unit.transform.SetParent (listContainer);
					unit.transform.ResetLocalTransform ();
					unit.gameObject.SetActive (true);

					unit.InitializeExpedition (expedition, onExpeditionTap);
				}
			}
		}
	}
}
