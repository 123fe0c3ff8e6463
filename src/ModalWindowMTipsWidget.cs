/*
 * Pages through tip images in a modal. Init filters and sorts the given tips, stores the sprite
 * table keyed by asset bundle id, and wires the buttons. Prev and Next then move currentPage and
 * call UpdatePage. UpdatePage first runs CheckPage to clamp the page and restyle the buttons, then
 * swaps the title text and image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMTipsWidget : Widget
	{
		// Objects in scene
		public UIText pageNum;
		public CommonButtonWidget pageNext;
		public CommonButtonWidget pageBack;
		public RectTransform paging;
		public CommonButtonWidget ok;
		public UIImage footerLine;
		public RectTransform image;
		public UIImage tipsImage;
		
		// received valiabes
		private List<Jalsato.Service.Noraneco.Master.Tips.Element> tipsList;
		/// <summary>
		/// Sprites keyed by a tip's assetbundleId; supplied by the caller and not copied.
		/// </summary>
		private Dictionary<int, Sprite> imageTable;
		
		// window variables.
		private int currentPage;
		private int maxPage;
		
		// events
		Action onClose;
		/// <summary>
		/// Title label owned by the caller; UpdatePage rewrites its text on every page change.
		/// </summary>
		UIText title;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}
		
		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		/// <summary>
		/// Keeps only tips with nonzero tipId and assetbundleId and layout 0, then sorts them by
		/// priority, highest first.
		/// </summary>
		private List<Jalsato.Service.Noraneco.Master.Tips.Element> GetValidateTipsList(List<Jalsato.Service.Noraneco.Master.Tips.Element> list)
		{
			List<Jalsato.Service.Noraneco.Master.Tips.Element> newList = new List<Jalsato.Service.Noraneco.Master.Tips.Element>();

			foreach (var element in list)
			{
				if (element.tipId == 0 || element.assetbundleId == 0)
				{
					continue;
				}

				if (element.layout != 0)
				{
					continue;
				}

				// 有効なものを追加
				newList.Add(element);
			}
			
			// priority順で並び変える(たぶんmasterのままでいけると思うが、何かあった時のために)
			newList.Sort((a, b) => { return b.priority - a.priority; });
			return newList;
		}
		
		public void Init(List<Jalsato.Service.Noraneco.Master.Tips.Element> tipsList, Dictionary<int, Sprite> spriteDict, UIText title, Action onClose)
		{
			// 有効なものを取得
			this.tipsList = GetValidateTipsList(tipsList);
			// 画像保持
			this.imageTable = spriteDict;
			
			this.title = title;
			this.onClose = onClose;
			this.currentPage = 0;
			// maxPage is the filtered count, not the count passed in.
			this.maxPage = this.tipsList.Count;
			
			pageBack.button.onUpAction = Prev;
			pageNext.button.onUpAction = Next;
			ok.button.onUpAction = onClose;
			
			// UpdatePage runs before the branch below, so for multi-page lists the final button
			// visibility is set here; for single pages, the next and back buttons end up hidden in
			// favour of ok.
			UpdatePage();

			if(this.tipsList.Count > 1)
			{
				ok.gameObject.SetActive(false);
				pageBack.gameObject.SetActive(true);
				pageNext.gameObject.SetActive(true);
			}
			else
			{
				ok.gameObject.SetActive(true);
				pageBack.gameObject.SetActive(false);
				pageNext.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Clamps currentPage into 0..maxPage-1 and rebuilds the buttons each time. The next
		/// button's label and action are reset to "next" first, so stepping back from the last page
		/// restores normal paging. Example: with 3 tips at index 2, 2 + 1 &gt;= 3, so next becomes
		/// the close button and the counter reads 3/3.
		/// </summary>
		private void CheckPage()
		{
			if(currentPage <= 0)
			{
				currentPage = 0;
				pageBack.gameObject.SetActive(false);
			}
			else
			{
				pageBack.gameObject.SetActive(true);
			}
			
			pageNext.buttonLabel.text = MasterText.Localize("tips_button_next");
			pageNext.button.onUpAction = Next;
			
			if(currentPage + 1 >= maxPage)
			{
				currentPage = maxPage - 1;
				pageNext.buttonLabel.text = MasterText.Localize("tips_button_ok");
				// On the last page the next button closes the window through onClose; the sound
				// assigned afterwards goes to the separate ok button.
				pageNext.button.onUpAction = () => {
					if(onClose != null)
					{
						onClose();
					}
					ok.button.SetSe("se_common_ui_admit1");
				};
			}
			else
			{
				pageNext.gameObject.SetActive(true);
				pageNext.button.SetSe("se_common_ui_general2");
			}
			pageNum.text = string.Format("{0}/{1}", (currentPage + 1), maxPage);

		}
		
		private void UpdatePage()
		{
			CheckPage();
			// 操作中Element
			var ope = tipsList[currentPage];
			// タイトル更新
			title.text = MasterText.Localize(ope.title);
			// 画像更新
			if(imageTable.ContainsKey(ope.assetbundleId))
			{
				tipsImage.sprite = imageTable[ope.assetbundleId];
			}
			else
			{
				// A missing sprite only logs; the previous page's image stays shown.
				Debug.LogError("not found tips image:" + ope.assetbundleId);
			}
		}

		private void Prev()
		{
			currentPage--;
			UpdatePage();
		}
		private void Next()
		{
			currentPage++;
			UpdatePage();
		}
	}
}
