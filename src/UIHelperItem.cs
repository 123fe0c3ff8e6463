/*
 * Shows one helper candidate with its character icon, name, rank, level and combat stats, and
 * reports taps back to the caller. Init derives the weapon's attack, defense and critical from its
 * level, adds them to the character's stats before display, records friendship in friendStatus and
 * the friend mark, and binds three buttons. InitForEmpty sets the item up as a no-helper entry
 * whose tap passes null. UpdateFriendMark changes the friend display later without a new Init.
 */
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
//-----------------------------------------------------------------------
// <summary>
// ヘルパーのリストの各アイテムの実装クラス
// </summary>
//-----------------------------------------------------------------------
public class UIHelperItem : MonoBehaviour
{
	// キャラICON
	public CommonIconWidget characterIconWidget;

	// ヘルパー選択ボタン
	public CommonButtonWidget selectButtonWidget;

	// プレイヤーの名前
	public Common.UIText nameValue;

	// プレイヤーの序列
	public Common.UIText rankValue;

	// ヘルパーボタン
	public Common.UIButton button;

	// レベル
	public Common.UIText levelValue;

	// HP
	public Common.UIText hpValue;

	// SP
	public Common.UIText spValue;

	// ATK
	public Common.UIText atkValue;

	// DEF
	public Common.UIText defValue;

	// CRI
	public Common.UIText criValue;

	// フレンドマーク
	public RectTransform friendMark;

	/// <summary>
	/// Null after InitForEmpty; lastAccessedAt then reports 0, and the button handlers pass null to
	/// onPush.
	/// </summary>
	private GameData.Helper helperData;

	/// <summary>
	/// 1 when the helper is a friend, 0 otherwise; Init and UpdateFriendMark set it together with
	/// the friend mark.
	/// </summary>
	public int friendStatus { get; private set; }

	// ラストログイン
	public int lastAccessedAt { get { if (this.helperData != null) return helperData.lastAccessedAt; else return 0; } }

	/// <summary>
	/// ヘルパーの詳細表示
	/// </summary>
	/// <param name="helper">ヘルパー.</param>
	public void Init(GameData.Helper helper, Action<GameData.Helper> onPush, Action<GameData.Helper> onIconPush)
	{
		Master.Weapon.Element weapon = helper.character.weapon.masterWeapon;
		int weaponLevel = helper.character.weapon.level;
		// Weapon attack, defense and critical each come from Utils.CalculateLevelParameter, using
		// the weapon's level, max level, min and max values and exponent; each is cast to int and
		// later added to the character's own stat.
		int weaponAttack = (int)Utils.CalculateLevelParameter(
			helper.character.weapon.level, weapon.maxLevel, weapon.attackMin, weapon.attackMax, weapon.attackExponent);
		int weaponDefense = (int)Utils.CalculateLevelParameter(
			helper.character.weapon.level, weapon.maxLevel, weapon.defenseMin, weapon.defenseMax, weapon.defenseExponent);
		int weaponCritical = (int)Utils.CalculateLevelParameter(
			helper.character.weapon.level, weapon.maxLevel, weapon.criticalMin, weapon.criticalMax, weapon.criticalExponent);

		this.helperData = helper;

		// 自キャラ画像
		SetupIcon(helper.character.masterObject, helper.character.weapon.masterWeaponId);

		// NAME
		nameValue.text = helper.name;

		// RANK
		rankValue.text = helper.rank.ToString("N0");

		// LV
		levelValue.text = helper.character.level.ToString("N0");

		// HP
		hpValue.text = helper.character.hp.ToString("N0");

		// SP
		spValue.text = helper.character.spCharge.ToString("N0");

		// ATK
		{
			// Shown attack is the character's attack plus the weapon's level-derived attack; e.g.
			// 1200 plus 350 displays as 1,550 with N0.
			int am = helper.character.attack + weaponAttack;
			atkValue.text = am.ToString("N0");
		}

		// DFC
		{
			int df = helper.character.defense + weaponDefense;
			defValue.text = df.ToString("N0");
		}

		// CRI
		{
			int cr = helper.character.critical + weaponCritical;
			criValue.text = cr.ToString("N0");
		}

		this.friendStatus = helper.isFriend ? 1 : 0;
		this.friendMark.gameObject.SetActive(helper.isFriend);

		// Handlers read the helperData field when tapped, not the helper argument, so they report
		// whichever helper the item holds at that moment.
		characterIconWidget.button.onUpAction = () =>
		{
			if (onIconPush != null)
			{
				onIconPush(helperData);
			}
		};

		this.button.onUpAction = () =>
		{
			if (onPush != null)
			{
				onPush(helperData);
			}
		};

		// The select button and the row button both invoke the same onPush.
		selectButtonWidget.button.onUpAction = () =>
		{
			if (onPush != null)
			{
				onPush(helperData);
			}
		};
	}

	private void SetupIcon(Master.Object.Element masterObject, int masterWeaponId)
	{
		characterIconWidget.InitializeCharacterMode(masterObject.id, true);
		characterIconWidget.HideNumberLabel();
	}

	/// <summary>
	/// ヘルパーなしの表示
	/// </summary>
	/// <param name="onPush">押下時</param>
	public void InitForEmpty(Action<GameData.Helper> onPush)
	{
		// Only the data and the row button are reset; labels and icon keep whatever an earlier
		// Init wrote, and a tap passes null to onPush.
		this.helperData = null;

		this.button.onUpAction = () =>
		{
			if (onPush != null)
			{
				onPush(helperData);
			}
		};
	}

	private string GetLastPlayTime(int time)
	{
		return string.Format(
			MasterText.Localize("friend_desc_0007"),
			GetLast(ServerTime.now, time)
		);
	}

	/// <summary>
	/// Picks the largest whole unit of the gap between now and last, both read as JST times: 2 days
	/// 5 hours uses the day text with 2, 3 hours 40 minutes uses the hour text with 3, and anything
	/// under a minute shows as 1 minute.
	/// </summary>
	private string GetLast(int now, int last)
	{
		DateTime lastDateTime = ServerTime.ToJstDateTime(last);
		DateTime nowDateTime = ServerTime.ToJstDateTime(now);
		TimeSpan span = nowDateTime - lastDateTime;

		if (span.Days > 0)
		{
			return string.Format(MasterText.Localize("present_box_day_ago"), span.Days);
		}
		else if (span.Hours > 0)
		{
			return string.Format(MasterText.Localize("present_box_hour_ago"), span.Hours);
		}
		else
		{
			int min = span.Minutes > 0 ? span.Minutes : 1;
			return string.Format(MasterText.Localize("present_box_minute_ago"), min);
		}
	}

	public int GetPlayerId()
	{
		// Reads helperData directly, so call it only on items set up by Init; after InitForEmpty
		// it throws NullReferenceException.
		return helperData.playerId;
	}

	public void UpdateFriendMark(bool isFriend)
	{
		friendStatus = isFriend ? 1 : 0;
		this.friendMark.gameObject.SetActive(isFriend);
	}
}

}
