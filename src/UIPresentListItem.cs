/*
 * Fills one row of a present list, either as a pending present with a receive button and
 * remaining-time text, or as a history entry with elapsed-time text. InitForPresent keeps the
 * present and the callback, writes the name with its quantity suffix, the expiry text, the message
 * and the icon, and then binds the button to OnReceive. OnReceive sends only that stored present
 * to the player's ReceivePresent and passes the callback through unchanged. InitForHistory neither
 * stores a callback nor binds the button. Both icon setup and name lookup branch on the present's
 * category.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.GameData.Player;

namespace Jalsato.Service.Noraneco
{
	public class UIPresentListItem : MonoBehaviour
	{
		public UIImage itemBg;
		public CommonButtonWidget receiveButton;
		public CommonIconWidget commonIconWidget;
		public UIText presentName;
		public UIText description;
		public UIText timestampTitle;
		public UIText timestampValue;

		private Present present;
		private Action<ErrorCode, System.Collections.Generic.List<Present>> onFinishReceive;

		public void InitForPresent(Present present, Action<ErrorCode, System.Collections.Generic.List<Present>> onFinishReceive)
		{
			this.present = present;
			this.onFinishReceive = onFinishReceive;

			presentName.text = GetItemName(present) + " " + GetItemNum(present);
			// An expireAt of 0 is the no-expiry case: the value text is hidden and its text is
			// left unchanged.
			if (present.expireAt == 0)
			{
				// 期間無し
				timestampValue.gameObject.SetActive(false);
			}
			else
			{
				// The remaining time is measured from the current server time, so it is fixed at
				// init and does not count down while the row is shown.
				timestampValue.text = string.Format("{0} {1}", MasterText.Localize("present_box_desc_0006"), GetExpiredTime(ServerTime.now, present));
			}
			description.text = present.message;
			SetupCommonIcon(commonIconWidget, present);
			receiveButton.button.onUpAction = OnReceive;
		}

		public void InitForHistory(Present present)
		{
			this.present = present;

			presentName.text = GetItemName(present) + " " + GetItemNum(present);
			// The title and the elapsed time both depend on whether receivedAt is set, so a
			// present that was never received is labelled and timed by its expiry.
			timestampValue.text = string.Format("{0} {1}", GetTimestampTitle(present), GetReceivedTime(ServerTime.now, present));
			description.text = present.message;
			SetupCommonIcon(commonIconWidget, present);
		}

		private void OnReceive()
		{
			// ReceivePresent takes a list, so the single present is wrapped in a one-element list.
			var tmpPresents = new System.Collections.Generic.List<Present>();
			tmpPresents.Add(present);

			// The communication indicator is shown before the request starts.
			GameSceneManager.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.player.ReceivePresent(tmpPresents, onFinishReceive);
		}

		private void SetupCommonIcon(CommonIconWidget commonIcon, Present present)
		{
			// Taps are disabled before any mode is set, so list icons never react to taps.
			commonIcon.DisableTap();
			switch (present.category) {
				case Present.Category.Character:
					Master.Object.Element master = Master.Object.Get (present.masterId);
					commonIcon.InitializeCharacterMode (master);
					break;

				case Present.Category.Hc:
					commonIcon.InitializeHCMode (present.quantity);
					break;

				case Present.Category.Sc:
					commonIcon.InitializeSCMode (present.quantity);
					break;

				case Present.Category.Gc:
					commonIcon.InitializeGCMode (present.quantity);
					break;

				case Present.Category.Item:
				// Items and materials share the item icon mode, keyed by masterId.
				case Present.Category.Material:
					commonIcon.InitializeItemMode (present.masterId);
					break;

				case Present.Category.Weapon:
					commonIcon.InitializeWeaponMode (present.masterId);
					break;

				// An unknown category is logged and the icon is hidden instead of being left half
				// set up.
				default:
					Debug.LogError ("not found : category = " + present.category);
					commonIcon.gameObject.SetActive (false);
					break;
			}
		}

		private string GetItemNum(Present present)
		{
			// A quantity of 1 or less gives an empty suffix, and the name keeps a trailing space.
			// A quantity of 3 gives "x3".
			if (present.quantity > 1)
			{
				return string.Format("x{0}", present.quantity);
			}
			return string.Empty;
		}

		private string GetExpiredTime(int now, Present present)
		{
			DateTime expire = ServerTime.ToJstDateTime(present.expireAt);
			DateTime current = ServerTime.ToJstDateTime(now);
			// The largest whole unit is shown. 2 days 5 hours gives 2 days. 0 days 3 hours gives 3
			// hours.
			TimeSpan t = expire - current;
			if (t.Days > 0)
			{
				return string.Format(MasterText.Localize("present_box_remaining_day"), t.Days);
			}
			if (t.Hours > 0)
			{
				return string.Format(MasterText.Localize("present_box_remaining_hour"), t.Hours);
			}

			// Anything under an hour shows minutes, clamped to at least 1. 30 seconds left, or an
			// expiry already passed, both show 1 minute.
			int minute = (t.Minutes <= 0) ? 1 : t.Minutes;
			return string.Format(MasterText.Localize("present_box_remaining_minute"), minute);
		}

		private string GetItemName(Present present)
		{
			switch (present.category)
			{
				case Present.Category.Character:
					{
						var masterObj = Master.Object.Get(present.masterId);
						return MasterText.Localize(masterObj.name);
					}
				case Present.Category.Hc:
					return MasterText.Localize("hc_name");
				case Present.Category.Sc:
					return MasterText.Localize("sc_name");
				case Present.Category.Gc:
					return MasterText.Localize("gc_name");
				case Present.Category.Item:
				case Present.Category.Material:
					{
						var master = Item.Get(present.masterId);
						return MasterText.Localize(master.name);
					}
				case Present.Category.Weapon:
					{
						var master = Master.Weapon.Get(present.masterId);
						return MasterText.Localize(master.name);
					}
			}
			// An unmatched category yields an empty name.
			return string.Empty;
		}

		private string GetReceivedTime(int now, Present present)
		{
			// A receivedAt of 0 means the present was not received, so its expiry time is used
			// instead. GetTimestampTitle applies the same test, so the label matches.
			int receivedAt = (present.receivedAt != 0) ? present.receivedAt : present.expireAt;
			DateTime receivedTime = ServerTime.ToJstDateTime(receivedAt);
			DateTime current = ServerTime.ToJstDateTime(now);
			// The span runs forward from the event to now, the reverse of GetExpiredTime, with the
			// same day, hour and minute-floor rule.
			TimeSpan t = current - receivedTime;
			if (t.Days > 0)
			{
				return string.Format(MasterText.Localize("present_box_day_ago"), t.Days);
			}
			if (t.Hours > 0)
			{
				return string.Format(MasterText.Localize("present_box_hour_ago"), t.Hours);
			}

			int minute = (t.Minutes <= 0) ? 1 : t.Minutes;
			return string.Format(MasterText.Localize("present_box_minute_ago"), minute);
		}

		private string GetTimestampTitle(Present present)
		{
			if (present.receivedAt != 0)
			{
				return MasterText.Localize("present_box_desc_0004");
			}
			return MasterText.Localize("present_box_desc_0005");
		}
	}

}
