/*
 * Rotates a banner through the player's active boosts, showing each one's message, remaining time
 * and item icon. The owner calls Update with the server time. Once a second, SetupMessage rebuilds
 * the lists from the player's current boosts and the banner is redrawn; every five seconds the
 * page index moves to the next boost. The message, expiry and sprite lists are filled in step, so
 * one index addresses all three. Visibility goes through a CanvasGroup's alpha on messageRoot, and
 * the banner hides itself when no boost is active.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIBoostTime
	{
		private const int BOOST_EXP = 600001;

		private const int BOOST_MAT = 600002;

		private const int BOOST_SC = 600003;

		private const int BOOST_SP3 = 600004;

		private const int BOOST_SP4 = 600005;

		private const int INTERVAL = 5;

		/// <summary>
		/// Server time at or after which the lists are rebuilt and redrawn; set one second past
		/// each refresh.
		/// </summary>
		private int nextUpdate;

		/// <summary>
		/// Server time at or after which currentIndex moves to the next boost; set five seconds
		/// after each page change.
		/// </summary>
		private int nextPage;

		private RectTransform messageRoot;

		private UIText messageValue;

		private UIText timeValue;

		private UIImage thumbnail;

		private int currentIndex;

		private List<string> messageList;

		private List<int> expireAtList;

		private List<string> spriteNameList;

		private string timeLeftTitle;

		private CanvasGroup canvasGroup;

		private bool shouldShow;

		public UIBoostTime(RectTransform messageRoot, UIText messageValue, UIText timeValue, UIImage image)
		{
			this.messageRoot = messageRoot;
			this.messageValue = messageValue;
			this.timeValue = timeValue;
			thumbnail = image;
			messageList = new List<string>();
			expireAtList = new List<int>();
			spriteNameList = new List<string>();
			currentIndex = 0;
			int num = ServerTime.now;
			nextUpdate = num + 1;
			nextPage = num + 5;
			ShowMessage(flag: false);
		}

		/// <summary>
		/// Fetches the CanvasGroup on first use and caches it, so messageRoot must carry one; alpha
		/// 0 hides the banner without deactivating it.
		/// </summary>
		private void ShowCanvasGroup(bool flag)
		{
			if (canvasGroup == null)
			{
				canvasGroup = messageRoot.GetComponent<CanvasGroup>();
			}
			canvasGroup.alpha = (flag ? 1f : 0f);
		}

		public void ShowMessage(bool flag)
		{
			shouldShow = flag;
			if (messageRoot != null)
			{
				ShowCanvasGroup(flag);
				if (flag)
				{
					ShowMessage(ServerTime.now);
				}
			}
		}

		/// <summary>
		/// Does nothing while hidden. Paging and refresh are checked separately, so on a tick that
		/// crosses both, the index advances before the lists are rebuilt and drawn.
		/// </summary>
		public void Update(int now)
		{
			if (!shouldShow)
			{
				return;
			}
			if (now >= nextPage)
			{
				currentIndex++;
				nextPage = now + 5;
			}
			if (now >= nextUpdate)
			{
				SetupMessage(now);
				ShowMessage(now);
				nextUpdate = now + 1;
			}
		}

		private void ShowMessage(int now)
		{
			int count = messageList.Count;
			if (count <= 0)
			{
				ShowCanvasGroup(flag: false);
				return;
			}
			ShowCanvasGroup(flag: true);
			// Wraps back to the first boost when the index runs past the end: with three active
			// boosts, index 3 becomes 0. This also covers the list shrinking when a boost expires.
			if (currentIndex >= messageList.Count)
			{
				currentIndex = 0;
			}
			messageValue.text = messageList[currentIndex];
			// timeLeftTitle is set whenever the lists are non-empty, because only SetupMessage
			// fills them and it assigns the title first.
			timeValue.text = string.Format(timeLeftTitle, UIUtility.GetTimeSimpleString(expireAtList[currentIndex] - now));
			string text = spriteNameList[currentIndex];
			thumbnail.imageName = text;
			if (!string.IsNullOrEmpty(text))
			{
				thumbnail.LoadAssetBundleImage(text, UIUtility.GetUIItemAssetBundlePath(text.ToLower()));
			}
			else
			{
				thumbnail.sprite = Resources.Load<Sprite>("dummy");
			}
		}

		/// <summary>
		/// Factors 3 and 4 map to the item ids matching BOOST_SP3 and BOOST_SP4, and any other
		/// factor uses the BOOST_SC item. The Mat and Exp variants below follow the same rule with
		/// their own default id.
		/// </summary>
		private string GetScSpriteName(int factor)
		{
			Master.Item.Element element = null;
			if (factor == 3)
			{
				element = Master.Item.Get(600004);
			}
			else if (factor == 4)
			{
				element = Master.Item.Get(600005);
			}
			else
			{
				element = Master.Item.Get(600003);
			}
			if (element == null)
			{
				return string.Empty;
			}
			return element.icon;
		}

		private string GetMatSpriteName(int factor)
		{
			Master.Item.Element element = null;
			if (factor == 3)
			{
				element = Master.Item.Get(600004);
			}
			else if (factor == 4)
			{
				element = Master.Item.Get(600005);
			}
			else
			{
				element = Master.Item.Get(600002);
			}
			if (element == null)
			{
				return string.Empty;
			}
			return element.icon;
		}

		private string GetExpSpriteName(int factor)
		{
			Master.Item.Element element = null;
			if (factor == 3)
			{
				element = Master.Item.Get(600004);
			}
			else if (factor == 4)
			{
				element = Master.Item.Get(600005);
			}
			else
			{
				element = Master.Item.Get(600001);
			}
			if (element == null)
			{
				return string.Empty;
			}
			return element.icon;
		}

		private void SetupMessage(int now)
		{
			timeLeftTitle = MasterText.Localize("item_boost_time_0004");
			messageList.Clear();
			expireAtList.Clear();
			spriteNameList.Clear();
			Boost boost = GameDataManager.Instance.player.GetBoost();
			// A boost is listed only when its value is above 1 and it has not yet expired; the
			// order of these three checks fixes the page order.
			if (boost.sc > 1 && boost.scExpireAt > now)
			{
				string item = string.Format(MasterText.Localize("item_boost_time_0001"), (int)boost.scFactor, 0);
				messageList.Add(item);
				expireAtList.Add(boost.scExpireAt);
				spriteNameList.Add(GetScSpriteName((int)boost.scFactor));
			}
			if (boost.playerExp > 1 && boost.playerExpExpireAt > now)
			{
				string item2 = string.Format(MasterText.Localize("item_boost_time_0003"), (int)boost.playerExpFactor, 0);
				messageList.Add(item2);
				expireAtList.Add(boost.playerExpExpireAt);
				spriteNameList.Add(GetExpSpriteName((int)boost.playerExpFactor));
			}
			if (boost.characterEnhanceMaterial > 1 && boost.characterEnhanceMaterialExpireAt > now)
			{
				string item3 = string.Format(MasterText.Localize("item_boost_time_0002"), (int)boost.characterEnhanceMaterialFactor, 0);
				messageList.Add(item3);
				expireAtList.Add(boost.characterEnhanceMaterialExpireAt);
				spriteNameList.Add(GetMatSpriteName((int)boost.characterEnhanceMaterialFactor));
			}
		}
	}
}
