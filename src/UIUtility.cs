/*
 * Static helpers for the game's UI layer. The class holds shared colors, asset bundle path
 * builders, time, date and reward text formatting, back-button wrappers, modal and web-view
 * openers, detail-screen coroutines, scene BGM selection and friend-invite helpers. Most methods
 * look up master tables such as Master.Object, Master.Weapon and Master.Item, pass names through
 * MasterText.Localize, and return a string or configure a widget passed in. The detail-screen
 * coroutines share one fixed order: preload, fade to black, wait for AssetLoader.allAssetsReady,
 * call onEnter, open the view, wait for its finish callback, fade again, tear down, then call
 * onExit. The only mutable shared state here is the public URL strings, the preloaded controller
 * list and the player-prefs friend list that ParseCustomURL fills and RequestFriendFromCustomURL
 * drains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Gacha;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Declared static, so every member is static and no instance exists. C# allows an extension
    /// method such as SetLayerRecursively only inside a static, non-generic class like this one, so
    /// making the class non-static would break callers that use go.SetLayerRecursively(layer).
    /// </summary>
    public static class UIUtility
    {
		/// <summary>
		/// Numeric ids of battle parameters. They are plain public static ints, not const or
		/// readonly, so any code can reassign them at runtime and every later reader sees the new
		/// value.
		/// </summary>
		public static int BATTLE_PARAMETER_ID_STRONG_ELEMENT_RATIO = 4;
		public static int BATTLE_PARAMETER_ID_STRONG_WEAPON_RATIO = 17;

		/// <summary>
		/// Character set consulted by KinsokuWrap. Each check is a single-character Contains test,
		/// so order and repeats in this string make no difference. A character listed here that
		/// falls at the wrap position stays at the end of the first line instead of being pushed
		/// onto the next one.
		/// </summary>
		private const string kinsokuStr = "？！—…‥〳〴〵([｛〔〈《「『【〘〖〝‘“｟«,)]｝、〕〉》」』】〙〗〟’”｠»ゝゞーァィゥェォッャュョヮヵヶぁぃぅぇぉっゃゅょゎゕゖㇰㇱㇲㇳㇴㇵㇶㇷㇸㇹㇷ゚ㇺㇻㇼㇽㇾㇿ々〻‐゠–〜～。.・:;/?!‼⁇⁈⁉";

		#region カラー定義

		/// <summary>
		/// Element colors given as byte values divided by 255; for example 0.7372549 is 188/255.
		/// The three-argument Color constructor sets alpha to 1.
		/// </summary>
		public static readonly Color FireElementColor = new Color(0.7372549f, 0.047058824f, 0.047058824f);
		public static readonly Color WaterElementColor = new Color(0.29411766f, 0.49019608f, 0.64705884f);
		public static readonly Color PlantElementColor = new Color(0.4509804f, 0.627451f, 0.16862746f);
		public static readonly Color ThunderElementColor = new Color(0.7294118f, 0.7372549f, 0.2f);
		/// <summary>
		/// Each hex suffix names the RGB of its color. For example 0x5f = 95 and 95/255 ≈ 0.3725,
		/// which matches the first component here.
		/// </summary>
		public static readonly Color UIColor_5f8485 = new Color(0.37254903f, 0.5176471f, 0.52156866f);
		public static readonly Color UIColor_cf3a3a = new Color(0.8117647f, 0.22745098f, 0.22745098f);
		public static readonly Color UIColor_9ecccd = new Color(0.61960787f, 0.8f, 0.8039216f);
		/// <summary>
		/// This is the only hex-named color that passes alpha explicitly. It is still 1, the same
		/// value the three-argument constructor gives the others.
		/// </summary>
		public static readonly Color UIColor_fbf39c = new Color(0.9843137f, 0.9529412f, 0.6117647f, 1f);
		public static readonly Color UIColor_fff499 = new Color(1f, 0.95686275f, 0.6f);
		public static readonly Color UIColor_ffffff = new Color(1f, 1f, 1f);
		public static readonly Color UIColor_66ea6c = new Color(0.4f, 0.91764706f, 0.42352942f);
		public static readonly Color UIColor_fc4646 = new Color(0.9882353f, 0.27450982f, 0.27450982f);
		public static readonly Color UIColor_fbbc4e = new Color(0.9843137f, 0.7372549f, 0.30588236f);

		/// <summary>
		/// These aliases copy values from fields declared above them. Color is a struct, so each
		/// alias holds its own copy. Static field initializers run in textual order, so an alias
		/// moved above its source would capture the default (0,0,0,0) color.
		/// </summary>
		public static readonly Color UIColor_Hp_Orange = UIColor_fbbc4e;
		public static readonly Color UIColor_Hp_Green = UnityEngine.Color.green;
		public static readonly Color UIColor_LightRed = UIColor_cf3a3a;
		public static readonly Color UIColor_LightRed2 = new Color(0.69411767f, 0.23529412f, 0.23529412f);
		public static readonly Color UIColor_LightRed3 = new Color(1f, 0.28235295f, 0.28235295f);
		public static readonly Color UIColor_LightYellow = UIColor_fbf39c;
		public static readonly Color UIColor_LightYellow2 = UIColor_fff499;
		public static readonly Color UIColor_LightGreen = new Color(0.23921569f, 0.8f, 0.52156866f);
		public static readonly Color UIColor_LightGreen2 = new Color(0.39607844f, 0.9137255f, 0.41960785f);
		public static readonly Color UIColor_LightBlue = UIColor_9ecccd;
		public static readonly Color UIColor_PaleBlue = new Color(0.5647059f, 0.6666667f, 0.67058825f, 1f);
		public static readonly Color UIColor_PaleBlue2 = UIColor_5f8485;

		/// <summary>
		/// DisabledColor keeps white but halves alpha. OpaqueDisabledColor darkens to a quarter
		/// brightness and stays fully opaque. GrayoutColor halves brightness with full alpha, and
		/// the passive-skill listers wrap unavailable entries in it.
		/// </summary>
		public static readonly Color DisabledColor = new Color(1f, 1f, 1f, 0.5f);
		public static readonly Color OpaqueDisabledColor = new Color(0.25f, 0.25f, 0.25f);
		public static readonly Color GrayoutColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static readonly Color EnabledColor = UnityEngine.Color.white;
		/// <summary>
		/// GetCompareParameterString and GetQuantityFormatString use PossitiveColor and
		/// NegativeColor for their colored tags, so changing either one recolors every string those
		/// methods build.
		/// </summary>
		public static readonly Color PossitiveColor = UIColor_LightGreen;
		public static readonly Color NegativeColor = UIColor_LightRed2;
		public static readonly Color NormalButtonColor = UIColor_LightYellow;
		public static readonly Color DecideButtonColor = UIColor_LightRed3;
		public static readonly Color DisabledButtonColor = UIColor_PaleBlue;

		/// <summary>
		/// Line colors for the quest map in three states. The disabled state reuses GrayoutColor,
		/// so it follows any change made to that field.
		/// </summary>
		public static readonly Color mapLineColorNew = new Color(0.8352941f, 0.45882353f, 0.47058824f, 1f);
		public static readonly Color mapLineColorCleard = new Color(0.5294118f, 0.8039216f, 0.80784315f, 1f);
		public static readonly Color mapLineColorDisable = GrayoutColor;

		#endregion

		private static readonly string PLAYER_PREFS_EVENT_READ_TIME = "EventReadTime";

		/// <summary>
		/// Project-relative asset folders. They are separate from the lowercase bundle names that
		/// the Get...AssetBundlePath methods below build, so renaming a folder here does not change
		/// any bundle path, and the reverse holds too.
		/// </summary>
		public static readonly string UI_WEAPON_ASSET_DIR_PATH = "Assets/AssetBundle/UI/Weapons/";
		public static readonly string UI_SINGLE_ASSET_DIR_PATH = "Assets/AssetBundle/UI/SingleImages/";
		public static readonly string UI_BACKGROUND_ASSET_DIR_PATH = "Assets/AssetBundle/UI/SingleBackground/";
		public static readonly string UI_ITEM_ASSET_DIR_PATH = "Assets/AssetBundle/UI/Items/";
		public static readonly string UI_CAMPAIGN_ASSET_DIR_PATH = "Assets/AssetBundle/UI/Campaign/";
		public static readonly string UI_STORY_PART_ASSET_DIR_PATH = "Assets/AssetBundle/UI/StoryPart/";
		public static readonly string UI_STORY_PART_CLEAR_ASSET_DIR_PATH = "Assets/AssetBundle/UI/StoryPartClear/";
		public static readonly string UI_GACHA_ASSET_DIR_PATH = "Assets/AssetBundle/UI/Gacha/";
		public static readonly string UI_GEM_ASSET_DIR_PATH = "Assets/AssetBundle/UI/GemIcons/";
		public static readonly string UI_GEM_BOX_SALE_ASSET_DIR_PATH = "Assets/AssetBundle/UI/GemBoxSale/";
		public static readonly string UI_LOGINBONUS_ASSET_DIR_PATH = "Assets/AssetBundle/UI/LoginBonus/";
		public static readonly string UI_TIPS_ASSET_DIR_PATH = "Assets/AssetBundle/UI/Tips/";
		public static readonly string UI_IMAGE_ASSET_DIR_PATH = "Assets/AssetBundle/UI/UIImage/";
		public static readonly string UI_IMAGE_ATLAS_ASSET_DIR_PATH = "Assets/AssetBundle/UI/UIImageAtlas/";
		public static readonly string UI_IMAGE_QUEST_MAP_ASSET_DIR_PATH = "Assets/AssetBundle/UI/QuestMap/";
		public static readonly string UI_CHARA_ICON_ASSET_DIR_PATH = "Assets/AssetBundle/UI/CharaIcon/";
		public static readonly string UI_CHARA_TALK_ASSET_DIR_PATH = "Assets/AssetBundle/UI/CharaTalk/";
		public static readonly string UI_CHARA_POSE_ASSET_DIR_PATH = "Assets/AssetBundle/UI/CharaPose/";
		public static readonly string UI_CHARA_THUMB_ASSET_DIR_PATH = "Assets/AssetBundle/UI/CharaThumb/";
		public static readonly string UI_QUEST_HEADER_ASSET_DIR_PATH = "Assets/AssetBundle/UI/QuestHeader/";
		public static readonly string UI_STORYBOARD_ASSET_DIR_PATH = "Assets/AssetBundle/UI/Storyboard/";
		public static readonly string UI_SCENE_BACKGROUND_ASSET_DIR_PATH = "Assets/AssetBundle/UI/SceneBackground/";
		public static readonly string UI_HOME_BANNER_ASSET_DIR_PATH = "Assets/AssetBundle/UI/HomeBanner/";
		public static readonly string UI_REVIEW_REMINDER_ASSET_DIR_PATH = "Assets/AssetBundle/UI/ReviewReminder/";

		/// <summary>
		/// Sound-effect names for the storyboard UI, listed as on/off pairs.
		/// </summary>
		public static readonly List<string> UI_STORYBOARD_SE = new List<string>(){
			"se_home_scenario_explain_on",
			"se_home_scenario_explain_off",
			"se_home_scenario_comlink_on",
			"se_home_scenario_comlink_off",
		};

		/// <summary>
		/// These base URLs start empty and are plain assignable statics. GetInformationWebURL and
		/// GetEventInformationWebURL read them at call time, so calling those methods before
		/// assignment gives a URL that begins directly with "?player_id=".
		/// </summary>
		public static string NORANECO_ROOT_URL = string.Empty;
		public static string NORANECO_INFORMATION_URL = string.Empty;
		public static string NORANECO_QA_URL = string.Empty;
		public static string NORANECO_GACHA_RATE_URL = string.Empty;
		public static string NORANECO_EVENT_INFOMATION_URL = string.Empty;

		#region Path

		/// <summary>
		/// Every bundle path builder below joins a fixed lowercase folder prefix, the name and
		/// ".unity3d" without changing case. For example "abc" gives "ui/charaicon/abc.unity3d". C#
		/// concatenation treats a null name as empty, giving "ui/charaicon/.unity3d", so callers
		/// must pass the name exactly as the bundle is named.
		/// </summary>
		public static string GetUICharacterIconAssetBundlePath(string assetName)
		{
			return "ui/charaicon/" + assetName + ".unity3d";
		}
		public static string GetUICharacterPoseAssetBundlePath(string assetName)
		{
			return "ui/charapose/" + assetName + ".unity3d";
		}
		public static string GetUICharacterTalkAssetBundlePath(string assetName)
		{
			return "ui/charatalk/" + assetName + ".unity3d";
		}

		public static string GetUICharacterThumbAssetBundlePath(string assetName)
		{
			return"ui/charathumb/" + assetName + ".unity3d";
		}

		public static string GetUIWeaponAssetBundlePath(string assetName)
		{
			return "ui/weapons/" + assetName + ".unity3d";
		}

		/// <summary>
		/// Uses the same "ui/questmap/" folder as GetQuestHeaderImageAssetBundlePath, so a quest
		/// map and a quest header image with the same asset name resolve to the same bundle.
		/// </summary>
		public static string GetQuestMapAssetBundlePath(string assetName)
		{
			return "ui/questmap/" + assetName + ".unity3d";
		}

		public static string GetUISingleAssetBundlePath(string assetName)
		{
			return "ui/single/" + assetName + ".unity3d";
		}


		public static string GetUIBackgroundAssetBundlePath(string assetName)
		{
			return "ui/background/" + assetName + ".unity3d";
		}

		public static string GetUIItemAssetBundlePath(string assetName)
		{
			return "ui/item/" + assetName + ".unity3d";
		}

		public static string GetCampaignAssetBundlePath(string assetName)
		{
			return "ui/campaign/" + assetName + ".unity3d";
		}

		/// <summary>
		/// This path nests story-part bundles under the campaign folder, while
		/// GetStoryPartClearAssetBundlePath uses its own top-level folder.
		/// </summary>
		public static string GetStoryPartAssetBundlePath(string assetName)
		{
			return "ui/campaign/storypart/" + assetName + ".unity3d";
		}

		public static string GetStoryPartClearAssetBundlePath(string assetName)
		{
			return "ui/storypartclear/" + assetName + ".unity3d";
		}

		public static string GetGachaAssetBundlePath(string assetName)
		{
			return "ui/gacha/" + assetName + ".unity3d";
		}

		public static string GetGemIconsAssetBundlePath(string assetName)
		{
			return "ui/gemicons/" + assetName + ".unity3d";
		}
		public static string GetGemBoxSaleAssetBundlePath(string assetName)
		{
			return "ui/gemboxsale/" + assetName + ".unity3d";
		}
		public static string GetLoginBonusAssetBundlePath(string assetName)
		{
			return "ui/loginbonus/" + assetName + ".unity3d";
		}

		public static string GetTipsAssetBundlePath(string assetName)
		{
			return "ui/tips/" + assetName + ".unity3d";
		}
		
		public static string GetHomeBannerAssetBundlePath(string assetName)
		{
			return "ui/homebanner/" + assetName + ".unity3d";
		}

		public static string GetReviewReminderAssetBundlePath(string assetName)
		{
			return "ui/reviewreminder/" + assetName + ".unity3d";
		}


		/// <summary>
		/// Takes an image namespace instead of a single asset name, so all images sharing a
		/// namespace come from one bundle. The atlas variant below follows the same rule in a
		/// separate folder.
		/// </summary>
		public static string GetUIImageAssetBundlePath(string imageNamespace)
		{
			return "ui/uiimage/" + imageNamespace + ".unity3d";
		}

		public static string GetUIImageAtlasAssetBundlePath(string imageNamespace)
		{
			return "ui/uiimageatlas/" + imageNamespace + ".unity3d";
		}

		/// <summary>
		/// Shares its folder with GetQuestMapAssetBundlePath; only the caller's asset name tells
		/// the two apart.
		/// </summary>
		public static string GetQuestHeaderImageAssetBundlePath(string assetName)
		{
			return "ui/questmap/" + assetName + ".unity3d";
		}

		/// <summary>
		/// Only type is lowercased; skitId is inserted as given. For example ("Talk", "s01") gives
		/// "ui/storyboard/talk/s01.unity3d". A null type throws NullReferenceException at ToLower.
		/// </summary>
		public static string GetStoryboardAssetBundlePath(string type, string skitId)
		{
			return string.Format("ui/storyboard/{0}/{1}.unity3d", type.ToLower(), skitId);
		}

		public static string GetSceneBackgroundAssetBundlePath(string assetName)
		{
			// Unlike most builders here, this one lowercases the whole asset name, so "Room01" and
			// "room01" map to the same bundle. A null name throws.
			return string.Format("ui/scenebackground/{0}.unity3d", assetName.ToLower());
		}

		#endregion

		#region 文字列

		/// <summary>
		/// Adds a plus sign only for positive values; negatives already carry their minus from
		/// ToString. For example 5 gives "+5", 0 gives "0" and -3 gives "-3".
		/// </summary>
		public static string GetStringWithOperator(int value)
		{ 
			if (value > 0)
			{
				return "+" + value.ToString();
			}

			return value.ToString();
		}
		
		/// <summary>
		/// 日時をyyyy/mm/dd(DayOfWeek jp) hh:mm型の文字列で返す
		/// </summary>
		/// <param name="unixTime"></param>
		/// <returns></returns>
		public static string GetDateString(int unixTime)
		{
			// The display format is itself localized text under "date_desc_0001", so changing the
			// date layout means changing that text entry rather than this code. The overload below
			// takes an explicit format instead.
			string format =Master.MasterText.Localize("date_desc_0001");
			return ServerTime.ToJstString(unixTime, format);
		}
		/// <summary>
		/// 日時を指定書式に変換した文字列で返す
		/// </summary>
		/// <returns></returns>
		public static string GetDateString(int unixTime,string format)
		{
			return ServerTime.ToJstString(unixTime, format);
		}

		/// <summary>
		/// 曜日を文字列に変換
		/// </summary>
		/// <param name="dayOfWeek"></param>
		/// <returns></returns>
		public static string GetDayOfWeekString(DayOfWeek dayOfWeek)
		{
			// Maps each of the seven days to a one-character Japanese name. Every DayOfWeek member
			// has a case, so the empty fallback is reached only for an int cast to DayOfWeek
			// outside 0–6.
			switch (dayOfWeek)
			{
				case DayOfWeek.Saturday:  return "土";
				case DayOfWeek.Sunday:    return "日";
				case DayOfWeek.Monday:    return "月";
				case DayOfWeek.Tuesday:   return "火";
				case DayOfWeek.Wednesday: return "水";
				case DayOfWeek.Thursday:  return "木";
				case DayOfWeek.Friday:    return "金";
			}

			return string.Empty;
		}

		/// <summary>
		/// パラメータの略称取得
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public static string GetPamemeterShortName(GameData.Player.CharacterParameter parameter)
		{
			// Returns a short fixed label for the five listed parameters. Any other
			// CharacterParameter value returns an empty string rather than throwing, so callers
			// must allow for a blank label.
			switch (parameter)
			{
				case GameData.Player.CharacterParameter.Attack: return "ATK";
				case GameData.Player.CharacterParameter.Defense: return "DEF";
				case GameData.Player.CharacterParameter.Hp: return "HP";
				case GameData.Player.CharacterParameter.SpCharge: return "SPC";
				case GameData.Player.CharacterParameter.Critical: return "CRI";
			}

			return string.Empty;
		}

		public static string GetDateString2(DateTime date)
		{
			// Year, month and day are written without padding, while hour and minute are padded to
			// two digits, so 9:05 appears as "09:05". The day name inside the parentheses comes
			// from GetDayOfWeekString.
			return string.Format("{0}/{1}/{2}({3}) {4:00}:{5:00}", date.Year, date.Month, date.Day, GetDayOfWeekString(date.DayOfWeek), date.Hour, date.Minute);
		}
		public static string GetTimeString(int unixTime)
		{
			// TimeSpan(0, 0, seconds) normalizes the count into components. Hours is
			// TimeSpan.Hours, which only runs 0–23, and whole days go into Days, which this method
			// does not read. For example 90000 seconds yields only the text for 1 hour.
			TimeSpan ts = new TimeSpan(0, 0, unixTime);
			string text = string.Empty;
			if (0 < ts.Hours) text += ts.Hours + Master.MasterText.Localize("time_display_hour");
			if (0 < ts.Minutes) text += ts.Minutes + Master.MasterText.Localize("time_display_minute");
			// Seconds are shown whenever they are positive. For example, 3725 gives 1h 2m 5s, and
			// 45 gives 45s.
			if (0 < ts.Hours || 0 < ts.Minutes || 0 < ts.Seconds)
			{
				if (0 < ts.Seconds) text += ts.Seconds + Master.MasterText.Localize("time_display_second");
			}

			// Reached for 0 and negatives, because every component check above needs a positive
			// value.
			if (string.IsNullOrEmpty(text))
			{
				text = string.Format("0{0}", Master.MasterText.Localize("time_display_second"));
			}

			return text;
		}

		public static string GetTimeSimpleFullString(int unixTime)
		{
			TimeSpan ts = new TimeSpan(0, 0, unixTime);
			// Always writes three zero-padded fields, for example 3725 → "01:02:05". Hours again
			// comes from TimeSpan.Hours, which ranges 0–23.
			return string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
		}

		public static string GetTimeSimpleString(int unixTime)
		{
			TimeSpan ts = new TimeSpan(0, 0, unixTime);
			string text = string.Empty;
			// Hours is written only when positive and without padding, while minutes and seconds
			// are always two digits. For non-negative input TimeSpan.Hours is never negative, so
			// the first branch below always applies. Traces: 3725 → "1:02:05", 125 → "02:05", 5 →
			// "00:05".
			if (0 < ts.Hours) text = text + ts.Hours + ":";
			if (0 <= ts.Hours)
			{
				text += string.Format("{0:00}:", ts.Minutes);
			}
			else
			{
				if (0 < ts.Minutes) text += string.Format("{0}:", ts.Minutes);
			}

			if (0 < ts.Hours || 0 < ts.Minutes)
			{
				text += string.Format("{0:00}", ts.Seconds);
			}
			else
			{
				text += string.Format("{0:00}", ts.Seconds);
			}

			return text;
		}

		public static Sprite GetSpriteFromAssetBundle(string bundleName, string assetName, string fileExtension = ".png")
		{
			// A synchronous lookup through AssetLoader.GetLoadedSprite by bundle and asset name.
			// PreloadCastIcons instead uses the callback-based AssetLoader.GetSprite and waits for
			// it.
			return AssetLoader.GetLoadedSprite(bundleName, assetName);
		}

		public static string GetLongTimeSimpleString(int unixTime)
		{
			// Splits by integer division instead of TimeSpan, so hours are not capped at 23. For
			// example 90000 gives 25 hours, 0 minutes, 0 seconds → "25:00:00", while 3725 gives
			// "1:02:05" in the same shape as GetTimeSimpleString.
			int hours    = unixTime/3600;
			int minutes = (unixTime - (hours*60*60))/60;
			int seconds = unixTime - (hours*60*60) - (minutes*60);
			
			string text = string.Empty;
			if (0 < hours) text = text + hours + ":";
			if (0 <= hours)
			{
				text += string.Format("{0:00}:", minutes);
			}
			else
			{
				if (0 < minutes) text += string.Format("{0}:", minutes);
			}
			
			if (0 < hours || 0 < minutes)
			{
				text += string.Format("{0:00}", seconds);
			}
			else
			{
				text += string.Format("{0:00}", seconds);
			}
			
			return text;
		}
		/// <summary>
		/// Zero stays an untagged "0". A positive value gains "+" and PossitiveColor, and a
		/// negative value keeps its minus and gets NegativeColor, both through AddColorTag with
		/// RGBA hex. For example 12 gives "&lt;color=#3DCC85FF&gt;+12&lt;/color&gt;", since
		/// 0.239×255 = 61 = 0x3D, 0.8×255 = 204 = 0xCC and 0.5216×255 = 133 = 0x85.
		/// </summary>
		public static string GetCompareParameterString(int value)
		{
			if (value == 0){
				return "0";
			} else if (value > 0){
				return AddColorTag(string.Format("+{0}", value), PossitiveColor);
			} else {
				return AddColorTag(value.ToString(), NegativeColor);
			}
		}

		#endregion

		#region バックボタンコールバック

		/// <summary>
		/// バックボタン処理の押し込み
		/// </summary>
		/// <param name="action"></param>
		public static void PushBackButtonCallback(System.Action action)
		{
			// Registers the action on whatever scene GameSceneManager reports as current, so a
			// callback pushed just before a scene switch belongs to the outgoing scene. The scene
			// must exist, because currentScene is dereferenced directly.
			SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.RegisterOnBack(action);
		}

		/// <summary>
		/// バックボタン処理をなしに
		/// </summary>
		public static void UnregisterBackButtonCallback()
		{
			// Drops the scene's back actions without running them.
			SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.ClearOnBack();
		}

		/// <summary>
		/// バックボタン処理の引っ張り出し
		/// </summary>
		/// <returns></returns>
		public static System.Action PopBackButtonCallback()
		{
			// Returns whatever the current scene's PopBackAction returns. Pair each push with a
			// pop on the same scene, because these wrappers keep no state of their own.
			return SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.PopBackAction();
		}

		#endregion

		#region ユーティリティ

		/// <summary>
		/// Builds a RectTransform root for 3D content under a UI parent. The anchors from 0 to 1
		/// stretch it over the parent, and it sits 3000 units forward on z. It is scaled by 300 on
		/// every axis. Its world rotation is set to 180° about Y. SetParent keeps world position,
		/// but the anchored position and scale are assigned afterwards, so they end up as local
		/// values.
		/// </summary>
		public static RectTransform CreateUIWorld3DViewRootObject(Transform parent)
		{
			GameObject uiRootObject = new GameObject("localUIRoot3D");

			RectTransform rectTransform = uiRootObject.AddComponent<RectTransform>();
			rectTransform.SetParent(parent);
			rectTransform.anchoredPosition3D = new Vector3(0, 0, 3000);
			rectTransform.anchorMax          = new Vector2(1.0f, 1.0f);
			rectTransform.anchorMin          = new Vector2(0.0f, 0.0f);
			rectTransform.pivot              = new Vector2(0.5f, 0.5f);
			rectTransform.localScale         = new Vector3(300, 300, 300);
			rectTransform.rotation           = Quaternion.AngleAxis(180, Vector3.up);

			return rectTransform;
		}

		
		
		/// <summary>
		/// RGB drops alpha, giving six hex digits, while the RGBA variants write eight. For example
		/// white gives "#FFFFFF" here and "#FFFFFFFF" from AddColorTag. AddColorTag and
		/// GetStringApendTagColorRGBA build identical strings.
		/// </summary>
		public static string GetStringApendTagColorRGB(string src, Color color)
		{
			return string.Format("<color=#{0}>{1}</color>", UnityEngine.ColorUtility.ToHtmlStringRGB(color), src);
		}

		public static string AddColorTag(string src, Color color)
		{
			return string.Format("<color=#{0}>{1}</color>", UnityEngine.ColorUtility.ToHtmlStringRGBA(color), src);
		}
		
		public static string GetStringApendTagColorRGBA(string src, Color color)
		{
			return string.Format("<color=#{0}>{1}</color>", UnityEngine.ColorUtility.ToHtmlStringRGBA(color), src);
		}

		/// <summary>
		/// 武器カテゴリ名の取得
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public static string GetWeaponCategoryName(int category)
		{
			// Four categories get localized names. Material returns a fixed Japanese string that
			// MasterText does not localize. Any other value leaves the result empty, so callers
			// get "" rather than an exception.
			string weaponCategoryName = string.Empty;
			switch ((Master.Weapon.Category)category)
			{
				case Master.Weapon.Category.LargeSword:
					weaponCategoryName = Master.MasterText.Localize("weapon_category_name_1");
					break;
				case Master.Weapon.Category.DoubleSword:
					weaponCategoryName = Master.MasterText.Localize("weapon_category_name_2");
					break;
				case Master.Weapon.Category.Hammer:
					weaponCategoryName = Master.MasterText.Localize("weapon_category_name_3");
					break;
				case Master.Weapon.Category.Knuckle:
					weaponCategoryName = Master.MasterText.Localize("weapon_category_name_4");
					break;
                case Master.Weapon.Category.Material:
                    weaponCategoryName = "強化素材";
                    break;
			}
			return weaponCategoryName;
		}

		/// <summary>
		/// 有利武器カテゴリ
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public static int GetStrongWeaponCategory(int category)
		{
			// Returns a plain int category for the input category. An unknown value logs an error
			// and returns 0, so 0 here means the input was not recognized. GetWeakWeaponCategory
			// below follows the same pattern with its own table.
			switch ((Master.Weapon.Category)category)
			{
				case Master.Weapon.Category.LargeSword: return 2;
				case Master.Weapon.Category.DoubleSword: return 4;
				case Master.Weapon.Category.Hammer: return 1;
				case Master.Weapon.Category.Knuckle: return 3;
			}
			Debug.LogError("invalid weapon category.");
			return 0;
		}

		/// <summary>
		/// 不利武器カテゴリ
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public static int GetWeakWeaponCategory(int category)
		{
			switch ((Master.Weapon.Category)category)
			{
				case Master.Weapon.Category.LargeSword: return 3;
				case Master.Weapon.Category.DoubleSword: return 1;
				case Master.Weapon.Category.Hammer: return 4;
				case Master.Weapon.Category.Knuckle: return 2;
			}
			Debug.LogError("invalid weapon category.");
			return 0;
		}
		/// <summary>
		/// 不利属性取得
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static int GetWeakElement(int element)
		{
			// This method casts to Master.Weapon.ElementType, while GetElementName,
			// GetElementIconImageName and GetElementColor cast the same int to
			// Master.Object.ElementType. The same number is read against whichever enum each
			// method uses. An unknown value logs the number and returns 0.
			switch ((Master.Weapon.ElementType)element)
			{
				case Master.Weapon.ElementType.Fire: return 2;
				case Master.Weapon.ElementType.Water: return 3;
				case Master.Weapon.ElementType.Thunder: return 4;
				case Master.Weapon.ElementType.Plant: return 1;
				case Master.Weapon.ElementType.Light: return 6;
				case Master.Weapon.ElementType.Dark: return 5;
			}
			Debug.LogError("invalid element:" + element);
			return 0;
		}
		/// <summary>
		/// 属性記号文字列
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static string GetElementName(int element)
		{
			string elementName = string.Empty;
			// Six elements get localized names; None or any other value leaves the result empty
			// without logging.
			switch ((Master.Object.ElementType)element)
			{
				case Master.Object.ElementType.Fire: elementName = Master.MasterText.Localize("element_name_1");
					break;
				case Master.Object.ElementType.Water: elementName = Master.MasterText.Localize("element_name_2");
					break;
				case Master.Object.ElementType.Thunder: elementName = Master.MasterText.Localize("element_name_3");
					break;
				case Master.Object.ElementType.Plant: elementName = Master.MasterText.Localize("element_name_4");
					break;
				case Master.Object.ElementType.Light: elementName = Master.MasterText.Localize("element_name_5");
					break;
				case Master.Object.ElementType.Dark: elementName = Master.MasterText.Localize("element_name_6");
					break;
			}
			return elementName;
		}

		/// <summary>
        /// 属性アイコンの画像名取得
		/// </summary>
		/// <param name="element"></param>
        /// <param name="size"></param>
		/// <returns></returns>
		public static string GetElementIconImageName(int element,string size)
		{
			// Appends the caller's size text to a fixed stem, for example "elementFireIcon" + "S"
			// → "elementFireIconS". Plant maps to the "Tree" stem. Light, Dark, None and unknown
			// values return an empty string without logging.
			switch ((Master.Object.ElementType)element)
			{
				case Master.Object.ElementType.Fire: return "elementFireIcon" + size;
				case Master.Object.ElementType.Water: return "elementWaterIcon" + size;
				case Master.Object.ElementType.Thunder: return "elementThunderIcon" + size;
				case Master.Object.ElementType.Plant: return "elementTreeIcon" + size;
			}
			
			return string.Empty;
		}

		/// <summary>
		/// 武器カテゴリアイコンの画像名取得
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public static string GetWeaponCategoryIconImageName(int category)
		{
			switch ((Master.Weapon.Category)category)
			{
				case Master.Weapon.Category.DoubleSword: return "doubleSwordIcon";
				case Master.Weapon.Category.LargeSword: return "largeSwordIcon";
				case Master.Weapon.Category.Knuckle: return "knuckleIcon";
				case Master.Weapon.Category.Hammer: return "hammerIcon";
			}

			// Unlike the element icon lookup above, an unknown weapon category is logged as an
			// error before the empty name is returned.
			Debug.LogError("invalid category:" + category);
			return string.Empty;
		}
		
		/// <summary>
		/// 属性の色を取得
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static Color GetElementColor(int element)
		{
			// This int overload returns white for None and logs a warning for unknown values. The
			// enum overload further down returns UIColor_5f8485 for None and does not log. The
			// overload chosen depends on the argument's static type, so the same element can come
			// out in different colors.
			switch ((Master.Object.ElementType)element)
			{
				case Master.Object.ElementType.None:   return UnityEngine.Color.white;
				case Master.Object.ElementType.Fire:   return FireElementColor;
				case Master.Object.ElementType.Water:  return WaterElementColor;
				case Master.Object.ElementType.Plant:  return PlantElementColor;
				case Master.Object.ElementType.Thunder:return ThunderElementColor;
				case Master.Object.ElementType.Light:  return UnityEngine.Color.white;
				case Master.Object.ElementType.Dark:   return UnityEngine.Color.black;
			}

			Debug.LogWarning("element color not found");

			return UnityEngine.Color.white;
		}
		/// <summary>
		/// キャラのアイコンを読み込む
		/// </summary>
		/// <param name="thumbnail"></param>
		/// <param name="masterObjectId"></param>
		public static void LoadCharaIcon(UIImage thumbnail, int masterObjectId)
		{	
			// A missing Asset record makes this return without touching the image. The image name
			// "charaIcon_" + assetName must match the name PreloadCastIcons requests, so an icon
			// preloaded there is the same sprite this method loads.
			Jalsato.Service.Noraneco.Master.Asset.Element masterCast = Jalsato.Service.Noraneco.Master.Asset.Get(masterObjectId);
			if(masterCast == null){return;}
			string imageOrigin = masterCast.assetName;
			string assetBundleName = UIUtility.GetUICharacterIconAssetBundlePath(imageOrigin);
			thumbnail.SetImageName("charaIcon_" + imageOrigin);
			thumbnail.LoadAssetBundleImage(imageOrigin, assetBundleName);
		}

		/// <summary>
		/// 禁則処理つきのラップテキスト
		/// </summary>
		/// <param name="originalText"></param>
		/// <param name="maxWidthWordCount"></param>
		/// <returns></returns>
		public static string KinsokuWrap(string originalText, int maxWidthWordCount)
		{
			// "\r\n" and "<br>" are turned into "\n" first, and the result is re-joined with "\n",
			// so both come back as plain newlines. For each line longer than the limit, one break
			// is inserted. If the character at index limit−1 is not in kinsokuStr, the break goes
			// before it; otherwise it goes after it. With limit 5, "abcdefg" gives "abcd\nefg" and
			// "abcd。fg" gives "abcd。\nfg". Only one break is inserted per source line, and lines
			// within the limit pass through unchanged.
			originalText = originalText.Replace("\r\n", "\n").Replace("<br>", "\n");
			string ret = string.Empty;
			string[] lineArray = originalText.Split ('\n');
			List<string> retLineList = new List<string> ();
			foreach (string line in lineArray) {
				if(maxWidthWordCount < line.Length){
					if(!kinsokuStr.Contains(line[maxWidthWordCount - 1].ToString() )) {
						retLineList.Add(line.Insert (maxWidthWordCount - 1, "\n"));
						continue;
					}
				} 
				
				if(maxWidthWordCount < line.Length){
					retLineList.Add(line.Insert (maxWidthWordCount, "\n"));
				} else {
					retLineList.Add(line);
				}
			}
			ret = string.Join("\n", retLineList.ToArray ());
			return ret;
		}

		public static IEnumerator PreloadCommonlyUsedControllers()
		{
			// Creates each listed view through UIManager, one per frame, because the yield comes
			// before each AddView. Each view is then deactivated and flagged externalManageFlag so
			// it stays available while hidden. UnloadCommonlyUsedControllers removes the same
			// names, so add or drop names only in commonlyUsedControllers to keep the two in step.
			foreach (string controller in commonlyUsedControllers)
			{
				yield return null;
				ViewController ctrl = UIManager.instance.AddView(controller, null);
				ctrl.gameObject.SetActive(false);
				ctrl.externalManageFlag = true;
			}
		}

		public static void UnloadCommonlyUsedControllers()
		{
			foreach (string controller in commonlyUsedControllers)
			{
				UIManager.instance.RemoveView(controller);
			}
		}

		/// <summary>
		/// View names shared by the preload and unload methods above. Static field initializers run
		/// before any static method of the class, so declaring the list after those methods is
		/// fine.
		/// </summary>
		private static List<string> commonlyUsedControllers = new List<string>(){
			"battleDeckSelect",
			"charaDeck",
		};

	
		/// <summary>
		/// A null or empty list calls onFinish at once. Otherwise ids ≤ 0 and ids without an Asset
		/// record are skipped. Each remaining icon is requested with the "charaIcon_" name also
		/// used by LoadCharaIcon, and the coroutine waits frame by frame until that request's
		/// callback sets done before moving to the next one. onFinish may be null.
		/// </summary>
		public static IEnumerator PreloadCastIcons(List<int> assetIds, Action onFinish)
		{
			if(assetIds == null || assetIds.Count == 0){
				if (onFinish != null) onFinish();
				yield break;
			}

			foreach(int assetId in assetIds){
				if(assetId <= 0) continue;
				Jalsato.Service.Noraneco.Master.Asset.Element masterCast = Jalsato.Service.Noraneco.Master.Asset.Get(assetId);
				if(masterCast == null){ continue; }

				string imageOrigin = masterCast.assetName;
				string assetBundleName = UIUtility.GetUICharacterIconAssetBundlePath(imageOrigin);
				string imageName = "charaIcon_" + imageOrigin;
				bool done = false;
				AssetLoader.GetSprite(assetBundleName, imageName, (_)=>{done = true;});

				while(!done){
					yield return null;
				}
			}

			if (onFinish != null) onFinish();
		}

		/// <summary>
		/// キャラのパッシブスキル数取得
		/// </summary>
		/// <param name="character"></param>
		/// <returns></returns>
		public static int GetCharacterPassiveSkillCount(Jalsato.Service.Noraneco.GameData.ICharacter character)
		{
			return Util.Count(character.my.GetMasterPassiveSkills());
		}
		/// <summary>
		/// キャラの必殺技名取得
		/// </summary>
		/// <returns>必殺技名</returns>
		public static string GetCharacterActiveSkillName(Jalsato.Service.Noraneco.GameData.ICharacter character)
		{
			return GetCharacterActiveSkillName (character.masterObject, character.activeSkillLevel);
		}

		public static string GetCharacterActiveSkillName(Master.Object.Element masterObject, int level)
		{
			// Builds "Lv.{level} {name}" from activeSkillName as stored on the master object, with
			// no MasterText.Localize call, unlike the passive-skill name helpers.
			return string.Format ("Lv.{0} {1}", level, masterObject.activeSkillName);
		}

		/// <summary>
		/// キャラのパッシブスキル名取得
		/// </summary>
		/// <param name="masterPassiveSkill"></param>
		/// <returns>パッシブスキルレベル+パッシブスキル名</returns>
		public static string GetCharacterPassiveSkillName(int masterPassiveSkillId, int level)
		{
			// A missing PassiveSkill record returns an empty string. A found one gives "Lv.{level}
			// {localized name}".
			Master.PassiveSkill.Element element = Master.PassiveSkill.Get(masterPassiveSkillId);
			if (element != null){
				return string.Format ("Lv.{0} {1}", level, Jalsato.Service.Noraneco.Master.MasterText.Localize (element.name));
			}
			return string.Empty;
		
		}

		/// <summary>
		/// Walks the master object's passive skills in order. When a skill has a final id greater
		/// than 0, that id replaces the base id. A skill whose record is missing is skipped. Every
		/// line uses the same passiveSkillLevel and ends with Environment.NewLine, including the
		/// last. When nothing is listed, the localized "weapon_passive_skill_empty" text is
		/// returned instead. The ids array is read once a record is found, so it must not be null
		/// then.
		/// </summary>
		public static string GetCharacterPassiveSkillNames(Master.Object.Element masterObject, int[] masterPassiveSkillIds, int passiveSkillLevel )
		{
			string text = string.Empty;
			var skills = masterObject.GetPassiveSkills ();
			for (int i = 0; i < skills.Count; i++) {
				var masterSkill = skills [i];
				int masterPassiveSkillId = masterSkill.masterPassiveSkillId;
				if (masterSkill.finalMasterPassiveSkillId > 0) {
					masterPassiveSkillId = masterSkill.finalMasterPassiveSkillId;
				}
				Master.PassiveSkill.Element masterPassiveSKillElement = Master.PassiveSkill.Get (masterPassiveSkillId);
				if (masterPassiveSKillElement == null) {
					continue;
				}
				// A skill is shown normally only if its resolved id appears in
				// masterPassiveSkillIds; otherwise its line is wrapped in GrayoutColor.
				bool valid = false;
				for (int j = 0; j < masterPassiveSkillIds.Length; j++) {
					if (masterPassiveSkillId == masterPassiveSkillIds[j]) {
						valid = true;
						break;
					}
				}

				// パッシブスキル名文字列
				string aPassiveSkillName = string.Format ("Lv.{0} {1}", passiveSkillLevel, Master.MasterText.Localize (masterPassiveSKillElement.name));
				if (!valid) {
					aPassiveSkillName = AddColorTag (aPassiveSkillName, GrayoutColor);
				}
				text += aPassiveSkillName + System.Environment.NewLine;
			}

			if (string.IsNullOrEmpty(text)) {
				text = Jalsato.Service.Noraneco.Master.MasterText.Localize ("weapon_passive_skill_empty");
			}
			return text;
		}

		/// <summary>
		/// Same walk as the overload above, but availability comes from level instead of an id
		/// list. A skill with a final id always shows the final skill's name and is grayed while
		/// level &lt; finalPassiveSkillUnlockedLevel. For example level 30 with unlock level 40
		/// shows it gray, and level 40 shows it normal. Skills without a final id are never grayed.
		/// </summary>
		public static string GetCharacterPassiveSkillNames(Master.Object.Element masterObject, int level, int passiveSkillLevel)
		{
			string passiveSkillContent = string.Empty;
			var skills = masterObject.GetPassiveSkills ();
			for (int i = 0; i < skills.Count; i++) {
				
				bool valid = true;
				var masterSkill = skills [i];
				int masterPassiveSkillId = masterSkill.masterPassiveSkillId;
				if (masterSkill.finalMasterPassiveSkillId > 0) {
					masterPassiveSkillId = masterSkill.finalMasterPassiveSkillId;
					if (level < masterSkill.finalPassiveSkillUnlockedLevel) {
						valid = false;
					}
				}
				Master.PassiveSkill.Element element = Master.PassiveSkill.Get (masterPassiveSkillId);
				if (element == null) {
					continue;
				}
				
				// パッシブスキル名文字列
				string aPassiveSkillName = string.Format ("Lv.{0} {1}", passiveSkillLevel, Master.MasterText.Localize (element.name));
				if (!valid) {
					aPassiveSkillName = AddColorTag (aPassiveSkillName, GrayoutColor);
				}
				passiveSkillContent += aPassiveSkillName + System.Environment.NewLine;
			}

			if (string.IsNullOrEmpty(passiveSkillContent)) {
				passiveSkillContent = Jalsato.Service.Noraneco.Master.MasterText.Localize ("weapon_passive_skill_empty");
			}
			return passiveSkillContent;
		}

		public static string GetCharacterPassiveSkillNames(Jalsato.Service.Noraneco.GameData.ICharacter character)
		{
			return GetCharacterPassiveSkillNames (character.masterObject, character.level, character.passiveSkillLevel);
		}

		public static string GetCharacterSpacialAttackName(Jalsato.Service.Noraneco.GameData.ICharacter character)
		{			
			return GetCharacterSpacialAttackName (character.masterObject);
		}
		
		public static string GetCharacterSpacialAttackName(Master.Object.Element masterObject)
		{			
			// A missing special-attack record falls back to the same "weapon_passive_skill_empty"
			// text that the passive-skill lists use.
			Master.CharacterSpecialAttack.Element element = Master.CharacterSpecialAttack.Get (masterObject.masterCharacterSpecialAttackId);
			if (element == null) {
				return Jalsato.Service.Noraneco.Master.MasterText.Localize ("weapon_passive_skill_empty");
			}
			return Master.MasterText.Localize (element.name);
		}

		/// <summary>
		/// 武器のパッシブスキル数取得
		/// </summary>
		/// <param name="masterWeapon"></param>
		/// <returns></returns>
		public static int GetWeaponPassiveSkillCount(Master.Weapon.Element masterWeapon)
		{
			return masterWeapon.GetMasterPassiveSkills().Count;
		}
		/// <summary>
		/// 武器のパッシブスキル名取得
		/// </summary>
		/// <param name="masterPassiveSkill"></param>
		/// <returns>パッシブスキルレベル+パッシブスキル名</returns>
		public static string GetWeaponPassiveSkillName(int masterPassiveSkillId, int level)
		{
			// Uses the record's localizedName property, while the character helpers call
			// MasterText.Localize on name; both give "Lv.{level} {name}". A missing record returns
			// an empty string.
			var masterObject = Master.PassiveSkill.Get(masterPassiveSkillId);
			if (masterObject != null)
				return "Lv." + level + " " + masterObject.localizedName;
			return string.Empty;
		
		}
		/// <summary>
		/// Returns the three slot ids in fixed order, zeros included, so callers must skip ids ≤ 0.
		/// It returns null when the weapon id has no master record, not an empty list.
		/// </summary>
		public static List<int> GetWeaponPassiveSkills(int masterWeaponId)
		{
			Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon = Jalsato.Service.Noraneco.Master.Weapon.Get (masterWeaponId);
			if (masterWeapon == null) {
				return null;
			}
			
			List<int> masterPassiveSkillList = new List<int>() {
				masterWeapon.masterPassiveSkillId1,
				masterWeapon.masterPassiveSkillId2,
				masterWeapon.masterPassiveSkillId3
			};
			return masterPassiveSkillList;
		}
						
		/// <summary>
		/// An unknown weapon id returns an empty string. Otherwise each slot id greater than 0
		/// becomes a "Lv.{level} {name}" line from GetWeaponPassiveSkillName, with every line at
		/// the same level. If no slot is filled, the localized empty-skill text is returned.
		/// </summary>
		public static string GetWeaponPassiveSkillNames(int masterWeaponId, int level)
		{
			Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon = Jalsato.Service.Noraneco.Master.Weapon.Get (masterWeaponId);
			if (masterWeapon == null) {
				return string.Empty;
			}
			
			string passiveSkillContent = string.Empty;
			List<int> masterWeaponPassiveSkills = GetWeaponPassiveSkills(masterWeaponId);
			for (Master.Weapon.Element checkMaster = masterWeapon; checkMaster.evolveToMasterWeaponId != 0; 
			     checkMaster = Master.Weapon.Get(checkMaster.evolveToMasterWeaponId)); 
			List<int> masterPassiveSkillList = GetWeaponPassiveSkills(masterWeaponId);
			foreach(int masterPassiveSkillId in masterPassiveSkillList)
			{
				if (masterPassiveSkillId > 0){
					//パッシブスキル名文字列
					string passiveSkillName = GetWeaponPassiveSkillName (masterPassiveSkillId, level);
					if (!masterWeaponPassiveSkills.Contains (masterPassiveSkillId)) {
						passiveSkillName = AddColorTag (passiveSkillName, GrayoutColor);
					}
					passiveSkillContent += passiveSkillName + System.Environment.NewLine;
				}
			}
			if (passiveSkillContent.Length <= 0) {
				passiveSkillContent = MasterText.Localize ("weapon_passive_skill_empty");
			}		
			return passiveSkillContent;
		}
		
		public static string GetWeaponPassiveSkillNames(IWeapon weapon)
		{
			// Passes the weapon's skillLevel, not its level, as the level shown in each line.
			return GetWeaponPassiveSkillNames (weapon.masterWeapon.id, weapon.skillLevel);
		}

		public static string GetInformationWebURL(int playerId)
		{
			// Appends the player id as the only query parameter. For a base "B" and id 12 the
			// result is "B?player_id=12".
			return string.Format("{0}?player_id={1}", NORANECO_INFORMATION_URL, playerId);
		}

		public static string GetEventInformationWebURL(int masterStoryPartId, int playerId)
		{
			// Writes player_id before event_id, for example "B?player_id=12&event_id=7".
			return string.Format("{0}?player_id={1}&event_id={2}", NORANECO_EVENT_INFOMATION_URL, playerId, masterStoryPartId);
		}

		/// <summary>
		/// Configures the icon by present category. Character passes the looked-up record straight
		/// on. Item and Material share one branch, and a missing record there blanks the icon's
		/// label, rarity, weapon and element parts and logs. Weapon initializes first and then
		/// disables the icon if no record exists. Any other category logs the masterId and hides
		/// the whole icon object.
		/// </summary>
		public static void SetupPresentCommonIcon(CommonIconWidget commonIcon, GameData.Player.Present present)
		{
			switch(present.category)
			{
			case GameData.Player.Present.Category.Character:
				Master.Object.Element masterObject = Master.Object.Get(present.masterId);
				commonIcon.InitializeCharacterMode(masterObject);
				break;
			case GameData.Player.Present.Category.Hc:
				commonIcon.InitializeHCMode(present.quantity);
				break;
			case GameData.Player.Present.Category.Sc:
				commonIcon.InitializeSCMode(present.quantity);
				break;
			case GameData.Player.Present.Category.Gc:
				commonIcon.InitializeGCMode(present.quantity);
				break;
			case GameData.Player.Present.Category.Item:
			case GameData.Player.Present.Category.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(present.masterId);
				if (masterItem != null){
					commonIcon.InitializeItemMode(present.masterId);
				} else {
					commonIcon.HideNumberLabel();
					commonIcon.Disable();
					commonIcon.HideRarity();
					commonIcon.HideWeaponIcon();
					commonIcon.HideElementInfo();
					Debug.LogError("not found itemId or materialId = " + present.masterId);
				}
				break;
			}
			case GameData.Player.Present.Category.Weapon:
				commonIcon.InitializeWeaponMode(present.masterId);
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(present.masterId);
				if (masterWeapon == null)
				{
					commonIcon.Disable();
					commonIcon.HideRarity();
					Debug.LogError("not found weapon id = " + present.masterId);
				}
				break;
			default:
				Debug.LogError("not found : category = " + present.masterId);
				commonIcon.gameObject.SetActive(false);
				break;
			}
		}

		public static string GetPresentNameAndNum(GameData.Player.Present present)
		{
			// Text counterpart of SetupPresentCommonIcon. Character assumes the record exists,
			// since masterObject.name is read directly. Currencies, items and materials give the
			// name and "x{quantity}" joined by NewLine. A weapon shows the count only when
			// quantity > 1. A missing record or unknown category logs and returns "".
			switch(present.category)
			{
			case GameData.Player.Present.Category.Character:
				Master.Object.Element masterObject = Master.Object.Get(present.masterId);
				return Master.MasterText.Localize(masterObject.name);
			case GameData.Player.Present.Category.Hc:
				return NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("hc_name"), string.Format("x{0}", present.quantity));
			case GameData.Player.Present.Category.Sc:
				return NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("sc_name"), string.Format("x{0}", present.quantity));
			case GameData.Player.Present.Category.Gc:
				return NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("gc_name"), string.Format("x{0}", present.quantity));
			case GameData.Player.Present.Category.Item:
			case GameData.Player.Present.Category.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(present.masterId);
				if (masterItem != null){
					return NewLine(Master.MasterText.Localize(masterItem.name), string.Format("x{0}", present.quantity));
				} else {
					Debug.LogError("not found itemId or materialId = " + present.masterId);
					return string.Empty;
				}
			}
			case GameData.Player.Present.Category.Weapon:
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(present.masterId);
				if (masterWeapon != null)
				{
					string messageText = string.Empty;
					if (1 < present.quantity) {
						messageText = NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name), string.Format("x{0}", present.quantity));
					} else {
						messageText = Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name);
					}
					return messageText;
				}
				Debug.LogError("not found weapon id = " + present.masterId);
				return string.Empty;
			default:
				Debug.LogError("not found : category = " + present.masterId);
				return string.Empty;
			}
		}


		public static void SetupLoginBonusCommonIcon(CommonIconWidget commonIcon, Jalsato.Service.Noraneco.Master.LoginBonus.Element loginBonus)
		{
			// Same structure as SetupPresentCommonIcon, reading rewardId and quantity from the
			// login bonus record. The Character branch also calls ShowRarity. Only the listed
			// categories are handled, and any other logs and hides the icon.
			switch(loginBonus.category)
			{
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Character:
				Master.Object.Element masterObject = Master.Object.Get(loginBonus.rewardId);
				commonIcon.InitializeCharacterMode(masterObject);
				commonIcon.ShowRarity();
				break;
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Hc:
				commonIcon.InitializeHCMode(loginBonus.quantity);
				break;
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Sc:
				commonIcon.InitializeSCMode(loginBonus.quantity);
				break;
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Item:
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(loginBonus.rewardId);
				if (masterItem != null){
					commonIcon.InitializeItemMode(loginBonus.rewardId);
				} else {
					commonIcon.HideNumberLabel();
					commonIcon.Disable();
					commonIcon.HideRarity();
					commonIcon.HideWeaponIcon();
					commonIcon.HideElementInfo();
					Debug.LogError("not found itemId or materialId = " + loginBonus.rewardId);
				}
				break;
			}
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Weapon:
				commonIcon.InitializeWeaponMode(loginBonus.rewardId);
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(loginBonus.rewardId);
				if (masterWeapon == null)
				{
					commonIcon.Disable();
					commonIcon.HideRarity();
					Debug.LogError("not found weapon id = " + loginBonus.rewardId);
				}
				break;
			default:
				Debug.LogError("not found : category = " + loginBonus.category);
				commonIcon.gameObject.SetActive(false);
				break;
			}
		}
		
		public static string GetNameLoginBonus(Jalsato.Service.Noraneco.Master.LoginBonus.Element loginBonus)
		{
			// Text counterpart of SetupLoginBonusCommonIcon. It follows the same rules as
			// GetPresentNameAndNum: weapons show a count only above 1, and missing records or
			// unknown categories log and return "".
			switch(loginBonus.category)
			{
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Character:
				Master.Object.Element masterObject = Master.Object.Get(loginBonus.rewardId);
				return Master.MasterText.Localize(masterObject.name);
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Hc:
				return NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("hc_name"), string.Format("x{0}", loginBonus.quantity));
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Sc:
				return NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("sc_name"), string.Format("x{0}", loginBonus.quantity));
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Item:
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(loginBonus.rewardId);
				if (masterItem != null){
					return NewLine(Master.MasterText.Localize(masterItem.name), string.Format("x{0}", loginBonus.quantity));
				} else {
					Debug.LogError("not found itemId or materialId = " + loginBonus.rewardId);
					return string.Empty;
				}
			}
			case Jalsato.Service.Noraneco.Master.LoginBonus.Category.Weapon:
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(loginBonus.rewardId);
				if (masterWeapon != null)
				{
					string messageText = string.Empty;
					if (1 < loginBonus.quantity) {
						messageText = NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name), string.Format("x{0}", loginBonus.quantity));
					} else {
						messageText = Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name);
					}
					return messageText;
				}
				Debug.LogError("not found weapon id = " + loginBonus.rewardId);
				return string.Empty;
			default:
				Debug.LogError("not found : category = " + loginBonus.category);
				return string.Empty;
			}
		}


		public static void SetupRewardCommonIcon(CommonIconWidget itemIcon, UIText itemNameAndQuantity, StoryRewardSet.Element masterStoryRewardSet)
		{
			// Sets the icon by reward type, then always writes "{name} ×{quantity}" to the label,
			// whatever the type. Item, Weapon and Character assume their master record exists. An
			// unknown type logs, leaves the name empty and still writes the label, for example "
			// ×5".
			string itemName = string.Empty;
			switch (masterStoryRewardSet.rewardType) {
			case StoryRewardSet.RewardType.Item:
				itemIcon.InitializeItemMode (masterStoryRewardSet.rewardId);
				Master.Item.Element masterItem = Master.Item.Get (masterStoryRewardSet.rewardId);
				itemName = Master.MasterText.Localize (masterItem.name);
				break;
			case StoryRewardSet.RewardType.Sc:
				itemIcon.InitializeSCMode (masterStoryRewardSet.quantity);
				itemName = Jalsato.Service.Noraneco.Master.MasterText.Localize ("sc_name");
				break;
			case StoryRewardSet.RewardType.Hc:
				itemIcon.InitializeHCMode (masterStoryRewardSet.quantity);
				itemName = Jalsato.Service.Noraneco.Master.MasterText.Localize ("hc_name");
				break;
			case StoryRewardSet.RewardType.Weapon:
				itemIcon.InitializeWeaponMode (masterStoryRewardSet.rewardId);
				Master.Weapon.Element masterWeapon = Master.Weapon.Get (masterStoryRewardSet.rewardId);
				itemName = Master.MasterText.Localize (masterWeapon.name);
				break;
			case StoryRewardSet.RewardType.Character:
				// Character rewards use the id-based overload with true, while the present and
				// login-bonus setups pass the looked-up master object.
				itemIcon.InitializeCharacterMode (masterStoryRewardSet.rewardId, true);
				Master.Object.Element masterObject = Master.Object.Get (masterStoryRewardSet.rewardId);
				itemName = Master.MasterText.Localize (masterObject.name);
				break;
			default:
				Debug.LogError("invalid reward type:" + masterStoryRewardSet.rewardType);
				break;
			}

			itemNameAndQuantity.text = string.Format("{0} ×{1}", itemName, masterStoryRewardSet.quantity);
		}

		public static void SetupMissionCommonIcon(CommonIconWidget commonIcon, Jalsato.Service.Noraneco.Master.Mission.Element master)
		{
			// Same dispatch as the present icon setup, using the mission's reward fields. For Hc
			// the number label is hidden right after InitializeHCMode, so the order of those two
			// calls matters. Other types leave the label as their Initialize call set it.
			switch(master.rewardType)
			{
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Character:
				Master.Object.Element masterObject = Master.Object.Get(master.rewardId);
				commonIcon.InitializeCharacterMode(masterObject);
				break;
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Hc:
				commonIcon.InitializeHCMode(master.rewardQuantity);
				commonIcon.HideNumberLabel();
				break;
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Sc:
				commonIcon.InitializeSCMode(master.rewardQuantity);
				break;
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Gc:
				commonIcon.InitializeGCMode(master.rewardQuantity);
				break;
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Item:
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(master.rewardId);
				if (masterItem != null){
					commonIcon.InitializeItemMode(master.rewardId);
				} else {
					commonIcon.Disable();
					commonIcon.HideRarity();
					commonIcon.HideWeaponIcon();
					commonIcon.HideElementInfo();
					Debug.LogError("not found itemId or materialId = " + master.rewardId);
				}
				break;
			}
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Weapon:
				commonIcon.InitializeWeaponMode(master.rewardId);
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(master.rewardId);
				if (masterWeapon == null)
				{
					commonIcon.Disable();
					commonIcon.HideRarity();
					Debug.LogError("not found weapon id = " + master.rewardId);
				}
				break;
			default:
				Debug.LogError("not found : category = " + master.rewardType);
				commonIcon.gameObject.SetActive(false);
				break;
			}
		}
		
		public static string GetMissionRewardQuantity(Jalsato.Service.Noraneco.Master.Mission.Element mission)
		{
			// The quantity is shown only above 1; with the "{0}" format the second argument is
			// ignored. "#,0" groups thousands with the current culture's separator, for example
			// 12000 → "12,000". The Character, Item, Material and Weapon branches assume the
			// master record exists.
			string format = mission.rewardQuantity > 1 ? "{0} x{1}" : "{0}";
			switch(mission.rewardType)
			{
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Character:
				Master.Object.Element masterObject = Master.Object.Get(mission.rewardId);
				return string.Format(format, Master.MasterText.Localize(masterObject.name), mission.rewardQuantity.ToString("#,0"));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Hc:
				return string.Format(format, Jalsato.Service.Noraneco.Master.MasterText.Localize("hc_name"), mission.rewardQuantity.ToString("#,0"));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Sc:
				return string.Format(format, Jalsato.Service.Noraneco.Master.MasterText.Localize("sc_name"), mission.rewardQuantity.ToString("#,0"));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Gc:
				return string.Format(format, Jalsato.Service.Noraneco.Master.MasterText.Localize("gc_name"), mission.rewardQuantity.ToString("#,0"));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Item:
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(mission.rewardId);
				return string.Format(format, Jalsato.Service.Noraneco.Master.MasterText.Localize(masterItem.name), mission.rewardQuantity.ToString("#,0"));
			}
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Weapon:
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(mission.rewardId);
				return string.Format(format, Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name), mission.rewardQuantity.ToString("#,0"));
			default:
				Debug.LogError("not found : category = " + mission.rewardType);
				return string.Empty;
			}
		}
		
		public static string GetMissionRewardName(Jalsato.Service.Noraneco.Master.Mission.Element mission)
		{
			// Like GetPresentNameAndNum, but for mission rewards. The currency and item branches
			// pass the NewLine result through string.Format with no arguments. A weapon shows
			// "x{quantity}" only above 1, and a missing item or weapon record logs and returns "".
			switch(mission.rewardType)
			{
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Character:
				Master.Object.Element masterObject = Master.Object.Get(mission.rewardId);
				return Master.MasterText.Localize(masterObject.name);
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Hc:
				return string.Format(NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("hc_name"), string.Format("x{0}", mission.rewardQuantity)));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Sc:
				return string.Format(NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("sc_name"), string.Format("x{0}", mission.rewardQuantity)));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Gc:
				return string.Format(NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize("gc_name"), string.Format("x{0}", mission.rewardQuantity)));
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Item:
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Material:
			{
				Master.Item.Element masterItem = Master.Item.Get(mission.rewardId);
				if (masterItem != null){
					return string.Format(NewLine(Master.MasterText.Localize(masterItem.name), string.Format("x{0}", mission.rewardQuantity)));
				} else {
					Debug.LogError("not found itemId or materialId = " + mission.rewardId);
					return string.Empty;
				}
			}
			case Jalsato.Service.Noraneco.Master.Mission.RewardType.Weapon:
				Master.Weapon.Element masterWeapon = Master.Weapon.Get(mission.rewardId);
				if (masterWeapon != null)
				{
					string messageText = string.Empty;
					if (1 < mission.rewardQuantity) {
						messageText = NewLine(Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name), string.Format("x{0}", mission.rewardQuantity));
					} else {
						messageText = Jalsato.Service.Noraneco.Master.MasterText.Localize(masterWeapon.name);
					}
					return messageText;
				}
				Debug.LogError("not found weapon id = " + mission.rewardId);
				return string.Empty;
			default:
				Debug.LogError("not found : category = " + mission.rewardType);
				return string.Empty;
			}
		}

		/// <summary>
		/// Enum overload: None maps to UIColor_5f8485, where the int overload returns white. Values
		/// with no case return white without logging.
		/// </summary>
		public static Color GetElementColor(Master.Object.ElementType elementType)
		{
			switch (elementType)
			{
				case Master.Object.ElementType.Fire:
					return FireElementColor;
				case Master.Object.ElementType.Water:
					return WaterElementColor;
				case Master.Object.ElementType.Plant:
					return PlantElementColor;
				case Master.Object.ElementType.Thunder:
					return ThunderElementColor;
				case Master.Object.ElementType.Light:
					return UnityEngine.Color.white;
				case Master.Object.ElementType.Dark: 
					return UnityEngine.Color.black;
				case Master.Object.ElementType.None:
					return UIColor_5f8485;
				
			}

			return UnityEngine.Color.white;
		}

		public static Color GetItemFrameColor()
		{
			// Same color as UIColor_5f8485 and as the None element in the enum overload of
			// GetElementColor.
			return UIColor_5f8485;
		}

		public static string GetLastPlayTime(int time)
		{
			// Compares against ServerTime.now and inserts the relative text from GetLast into the
			// localized "friend_desc_0007" format.
			return string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("friend_desc_0007"), GetLast(ServerTime.now, time));
		}

		public static string GetLast(int now, int last)
		{
			// Chooses one unit: whole days if at least one, else whole hours, else minutes with a
			// floor of 1. For example 2 h 30 m gives the hours text with 2, and 30 seconds gives
			// the minutes text with 1. A last time after now yields non-positive components, so it
			// also shows 1 minute.
			DateTime closeAt = ServerTime.ToJstDateTime(last);
			DateTime nowAt = ServerTime.ToJstDateTime(now);

			TimeSpan timeSpan = nowAt - closeAt;

			if (0 < timeSpan.Days)
			{
				return string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("present_box_day_ago"), timeSpan.Days);
			}
			else if (0 < timeSpan.Hours)
			{
				return string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("present_box_hour_ago"), timeSpan.Hours);
			}
			else
			{
				int Minutes = (0 < timeSpan.Minutes) ? timeSpan.Minutes : 1;
				return string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("present_box_minute_ago"), Minutes);
			}
		}


		#region URI

		/// <summary>
		/// チャットの利用規約
		/// </summary>
		/// <param name="onClose"></param>
		public static void OpenChatTerms(System.Action onClose = null)
		{
			// Opens the large modal in web-view mode on a fixed terms page. onClose is handed
			// straight to the modal, so it may be null.
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_m_title_chat_terms"),
				"https://www.studio.example/terms/fta_chat.html",
				onClose);
		}

		/// <summary>
		/// リンク先を開く
		/// </summary>
		/// <param name="title"></param>
		/// <param name="url"></param>
		/// <param name="onClose"></param>
		public static void OpenTerms(string title, string url, System.Action onClose = null)
		{
			// title is a localization key, not display text. onClose is wrapped in a null-checking
			// lambda, so the modal always receives a non-null callback.
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize(title),
			               url,
			               (()=>{
				if(onClose != null){
					onClose();
				}
			}));
		}

		/// <summary>
		/// 公式ページを開く
		/// </summary>
		/// <param name="onClose"></param>
		public static void OpenOfficialPage(System.Action onClose = null)
		{
			// Opens the page with Application.OpenURL, which hands it to the system's handler
			// instead of showing it in the in-app modal.
			Application.OpenURL ("http://fta.studio.example/sp/");
		}

        /// <summary>
        /// ライセンスページを開く
        /// </summary>
        /// <param name="onClose"></param>
        public static void OpenLicense(System.Action onClose = null)
        {
            ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
            // The title here is fixed Japanese text rather than a localization key. onClose is
            // wrapped null-safe as in OpenTerms.
            view.SetWebViewMode("ライセンス",
                           "https://www.studio.example/license/fta.html",
                           (() =>
                           {
                               if (onClose != null)
                               {
                                   onClose();
                               }
                           }));
        }

		/// <summary>
		/// プライバシーポリシー
		/// </summary>
		/// <param name="onClose"></param>
		public static void OpenPolicy(System.Action onClose = null)
		{
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_policy"),
			               "https://www.studio.example/policies/fta.html",
			               onClose);
		}

		/// <summary>
		/// FAQを開く
		/// </summary>
		/// <param name="onClose"></param>
		public static void OpenFAQ(System.Action onClose = null)
		{
			// The FAQ openers differ only in the page they load; all use the same localized
			// "modal_title_qa" title and pass onClose unchanged.
			string url = "http://faq.studio.example/fta";
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_qa"), url, onClose);
		}

		public static void OpenFAQInheritance(System.Action onClose = null)
		{
			string url = "http://faq.studio.example/fta/fta/list?site=YOUR_FAQ_SITE_ID&category=13";
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_qa"), url, onClose);
		}

		public static void OpenFAQExpedition(System.Action onClose = null)
		{
			string url = "http://faq.studio.example/fta/fta/list?site=YOUR_FAQ_SITE_ID&category=33";
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_qa"), url, onClose);
		}

		public static void OpenFAQGuild(System.Action onClose = null)
		{
			string url = "http://faq.studio.example/fta/fta/list?site=YOUR_FAQ_SITE_ID&category=34";
			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewMode (Jalsato.Service.Noraneco.Master.MasterText.Localize ("modal_title_qa"), url, onClose);
		}

		/// <summary>
		/// お問い合わせページを開く
		/// </summary>
		/// <param name="onClose"></param>
		public static void OpenInquiry(System.Action onClose = null)
		{
			// Chains two asynchronous queries. The account id query runs first, and its success
			// starts a query for an unfinished purchase. If a purchase is found, the form carries
			// its id, receipt and signature. If the error is OrChkPurchaseErrOrderNotFound, the
			// form opens with only the account fields. Any other error from either query shows the
			// error text in a message instead.
			GGLP.queryXuid(new Action<JalsatoGameLib.Xuid>((JalsatoGameLib.Xuid xuid) => 
			               {
				GGLP.queryUnfinishedOrder(new Action<JalsatoGameLib.Order>((JalsatoGameLib.Order order) => 
				                                             {					
					OpenInquiryForm(onClose, "YOUR_INQUIRY_APP_ID", xuid.getXAppId(), xuid.getXuid(),
					                order.getPurchaseId(), order.getReceipt(), order.getSignature());
				}),
				new Action<int, string>((int code, string error) => 
				                        {
					if(code == (int)JalsatoGameLib.ResponseCode.OrChkPurchaseErrOrderNotFound)
					{
						OpenInquiryForm(onClose, "YOUR_INQUIRY_APP_ID", xuid.getXAppId(), xuid.getXuid());
					}
					else
					{
						ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), error);
					}
				}));
			    }),
			new Action<int, string>((int code, string error) => 
			                        {
				ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), error);
			}));
		}

		/// <summary>
		/// JavaScriptの文字列リテラルに埋め込む値をエスケープする
		/// </summary>
		private static string EscapeJsString(string value)
		{
			// Backslashes are doubled first, so the backslashes added by the later replacements
			// are not doubled again. For example it's → it\'s and a\b → a\\b, while CR and LF
			// become \r and \n. Only single quotes are escaped because the script wraps every
			// value in single quotes. Null or empty input yields "".
			if (string.IsNullOrEmpty(value)) {
				return string.Empty;
			}
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		private static void OpenInquiryForm(System.Action onClose, string appId, string xappId, string xuId, string purchaseId = "", string receipt = "", string signature = "")
		{
			// Builds a self-invoking script that creates a POST form with six hidden inputs,
			// attaches it to the body, submits it and removes it. The web view evaluates the
			// script. Optional parameters default to "", so their inputs are still sent with empty
			// values.
			string script =
				"(function() {" +
					"var form, parameter;" +
					"form = document.createElement('form');" +
					"form.method = 'post';" +
					"form.action = 'https://help.studio.example/?action=inquiry_form';" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'app_id';" +
					"parameter.value  = '" + EscapeJsString(appId) +"';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'x_app_id';" +
					"parameter.value = '" + EscapeJsString(xappId) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'x_uid';" +
					"parameter.value = '" + EscapeJsString(xuId) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'purchase_id';" +
					"parameter.value = '" + EscapeJsString(purchaseId) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'receipt';" +
					"parameter.value = '" + EscapeJsString(receipt) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'signature';" +
					"parameter.value = '" + EscapeJsString(signature) + "';" +
					"form.appendChild(parameter);" +
					"document.body.appendChild(form);" +
					"form.submit();" +
					"document.body.removeChild(form);" +
				"})();";

			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewJSEvaluateMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_full_title_inquiry"), script, onClose);
		}

		private static void OpenInquiryFormWithError(System.Action onClose, string appId, string xappId, string xuId, string purchaseId = "", string receipt = "", string signature = "", string errorMessage = "")
		{
			// Same script as OpenInquiryForm plus one extra statement, run before the new form is
			// attached, that writes errorMessage into the inquiry field of document.forms[0].
			string script =
				"(function() {" +
					"var form, parameter;" +
					"form = document.createElement('form');" +
					"form.method = 'post';" +
					"form.action = 'https://help.studio.example/?action=inquiry_form';" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'app_id';" +
					"parameter.value  = '" + EscapeJsString(appId) +"';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'x_app_id';" +
					"parameter.value = '" + EscapeJsString(xappId) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'x_uid';" +
					"parameter.value = '" + EscapeJsString(xuId) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'purchase_id';" +
					"parameter.value = '" + EscapeJsString(purchaseId) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'receipt';" +
					"parameter.value = '" + EscapeJsString(receipt) + "';" +
					"form.appendChild(parameter);" +
					"parameter = document.createElement('input');" +
					"parameter.type = 'hidden';" +
					"parameter.name = 'signature';" +
					"parameter.value = '" + EscapeJsString(signature) + "';" +
					"form.appendChild(parameter);" +
					"document.forms[0].inquiry.value ='" + EscapeJsString(errorMessage) + "';" +
					"document.body.appendChild(form);" +
					"form.submit();" +
					"document.body.removeChild(form);" +
				"})();";

			ModalWindowLController view = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
			view.SetWebViewJSEvaluateMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_full_title_inquiry"), script, onClose);
		}
		#endregion

		#region モーダル
		public static void ShowHcShortage()
		{
			// Reuses an open modalWindowS if there is one, otherwise creates it, and shows the
			// same OK-only message in both cases. The text joins the localized currency name with
			// a fixed Japanese suffix, so only the name part follows localization.
			var modal = UIManager.instance.GetView("modalWindowS") as ModalWindowSController;
			if(modal != null){
				modal.SetMessageOKMode(string.Empty, (MasterText.Localize("hc_name") + "が足りません。"),
				                       Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
				                       null);
			} else {
				modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modal.SetMessageOKMode(string.Empty, (MasterText.Localize("hc_name") + "が足りません。"),
				                       Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
				                       null);
			}
		}
		
		/// <summary>
		/// 2つの文字列を改行書式で繋げる
		/// </summary>
		/// <param name="firstLine"></param>
		/// <param name="secondLine"></param>
		/// <returns></returns>
		public static string NewLine(string firstLine, string secondLine)
		{
			// The localized "ui_general_newline" text is the format string and must contain {0}
			// and {1}. Each reward text helper above joins name and quantity through this method.
			return string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_general_newline"), firstLine, secondLine);
		}

		#endregion

		#region 計算
		
		/// <summary>
		/// 年齢を計算する関数
		/// </summary>
		/// <param name="birthDate">誕生日</param>
		/// <param name="today">指定日</param>
		/// <returns></returns>
		public static int GetAge(DateTime birthDate, DateTime today)
		{
			// Subtracts years, then takes one off if this year's birthday has not arrived. For
			// example birth month 3 day 10 with today month 3 day 9 gives one less year, and on
			// day 10 it does not. A day-29 birthday in month 2 counts as reached on month 3 day 1
			// of a non-leap year.
			int age = today.Year - birthDate.Year;
			
			// 誕生日がまだ来ていない場合は、マイナス1する
			if (today.Month < birthDate.Month ||
			    ((today.Month == birthDate.Month) && (today.Day < birthDate.Day)))
			{
				--age;
			}
			
			return age;
		}

		/// <summary>
		/// レイヤー再帰設定
		/// </summary>
		/// <param name="go"></param>
		/// <param name="layer"></param>
		public static void SetLayerRecursively(this GameObject go , int layer)
		{
			// Sets this object's layer and recurses into each child transform depth-first, so
			// every descendant ends up on the same layer. Recursion depth equals the hierarchy
			// depth.
			go.layer = layer;
			foreach (Transform obj in go.transform)
			{
				SetLayerRecursively(obj.gameObject, layer);
			}
		}

		#endregion

		#endregion


		/// <summary>
		/// 3Dキャラ詳細表示用Cameraセットアップ
		/// </summary>
		public static void SetupCharaDetailCamera(ref Camera cameraUI)
		{
			// The ref parameter lets the method create a camera when the caller's field is null
			// and store it back. The new camera is parented to UIManager's container without
			// keeping world position. An existing camera is reconfigured in place.
			if (cameraUI == null){
				GameObject cameraGameObject = new GameObject("CameraUI");
				cameraUI = cameraGameObject.AddComponent<Camera>();
				cameraUI.transform.SetParent(UIManager.instance.Container, false);
			}

			// レイヤー描画設定
			cameraUI.cullingMask = (1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("UI"));
			cameraUI.backgroundColor = Color.black;
			cameraUI.orthographic = false;
			// Scales the vertical field of view against a 16:9 reference. At aspect 1.7778 it
			// stays 30°, at 4:3 (1.3333) it becomes 40°, and at 2.0 it becomes about 26.7°.
			cameraUI.fieldOfView = 30 * (1.7777778f / cameraUI.aspect);
			cameraUI.transform.position = new Vector3(-8.4f, 1.5f, 7.1f);
			cameraUI.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			cameraUI.nearClipPlane = 0.01f;
			cameraUI.farClipPlane = 1000.0f;
			cameraUI.gameObject.SetActive (true);

		
			// Creates the temporary background when none exists, then fills it with the home
			// garage capture. Its canvas is switched to ScreenSpaceCamera on this camera, so the
			// background renders through the camera configured above.
			TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
			if (background == null)
			{
				SingletonMonoBehaviour<GameSceneManager>.Instance.CreateTemporaryBackground();
				background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
			}
			background.gameObject.SetActive(true);
			background.SetBackground(Singleton<Home3DManager>.Instance.GetCaptureGarage());
			#region 3D置き換え対象
			background.canvas.renderMode = RenderMode.ScreenSpaceCamera;
			background.canvas.worldCamera = cameraUI;
			#endregion
		}

		public static IEnumerator FadeInCoroutine()
		{			
			// Starts a 0.3 second FadeToBlack and waits until both its completion callback has
			// fired and AssetLoader reports all assets ready. It can therefore last longer than
			// the fade when loads are pending.
			bool isFinish = false;
			CameraFade.FadeToBlack(0.3f, 0, ()=>{isFinish = true;});
			while(!AssetLoader.allAssetsReady || !isFinish){
				yield return null;
			}
		}

		public static IEnumerator ShowExpeditionCharaDetailCoroutine(Jalsato.Service.Noraneco.GameData.Character chara, System.Action onEnter, System.Action onExit)
		{
			// The shared detail sequence: preload assets, fade to black, show the loading
			// indicator until all assets are ready, call onEnter, fade back, open the view and
			// wait for its finish callback, fade again, unload, terminate the view, call onExit
			// and fade back. onEnter and onExit are called directly, so both must be non-null.
			CharaDetailController.Preload(chara.masterObjectId, chara.weapon.masterWeaponId);
			// フェードイン
			yield return FadeInCoroutine();
			
			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			
			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	
			
			//表示
			bool isFinish = false;
			CharaDetailController controller = UIManager.instance.AddView("charaDetail") as CharaDetailController;
			controller.InitExpeditionCharacter(chara, () => {isFinish = true;});
			while(!isFinish){
				yield return null;
			}
			
			// フェードアウト
			yield return FadeInCoroutine();
			
			CharaDetailController.Unload();
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}

		public static IEnumerator ShowRewardCharaDetailCoroutine(int masterObjectId, System.Action onEnter, System.Action onExit)
		{
			// The master record must exist, because its masterWeaponId is read before anything
			// else.
			var masterObject = Jalsato.Service.Noraneco.Master.Object.Get (masterObjectId);

			CharaDetailController.Preload(masterObjectId, masterObject.masterWeaponId);
			// フェードイン
			yield return FadeInCoroutine();
			
			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			
			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	
			
			//表示
			bool isFinish = false;
			CharaDetailController controller = UIManager.instance.AddView("charaDetail") as CharaDetailController;
			controller.InitRewardCharacter(masterObjectId, () => {isFinish = true;});
			while(!isFinish){
				yield return null;
			}
			
			// フェードアウト
			yield return FadeInCoroutine();
			
			CharaDetailController.Unload();
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}
		
		
		public static IEnumerator ShowCharaDetailCoroutine(Jalsato.Service.Noraneco.GameData.ICharacter chara, System.Action onEnter, System.Action onExit)
		{
			// Same sequence as the expedition variant, but it reads ids through masterObject and
			// weapon.masterWeapon and opens the view with Init.
			CharaDetailController.Preload(chara.masterObject.id, chara.weapon.masterWeapon.id);
			// フェードイン
			yield return FadeInCoroutine();

			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	

			//表示
			bool isFinish = false;
			CharaDetailController controller = UIManager.instance.AddView("charaDetail") as CharaDetailController;
			controller.Init(chara, () => {isFinish = true;});
			while(!isFinish){
				yield return null;
			}

			// フェードアウト
			yield return FadeInCoroutine();
			
			CharaDetailController.Unload();
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}

		public static IEnumerator ShowHelperDetailCoroutine(Helper helper, System.Action onEnter, System.Action onExit)
		{
			// Same sequence, taking ids from the helper's character and opening the view with
			// InitForHelper.
			CharaDetailController.Preload(helper.character.masterObjectId, helper.character.weapon.masterWeaponId);
			// フェードイン
			yield return FadeInCoroutine();
			
			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			
			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	
			
			//表示
			bool isFinish = false;
			CharaDetailController controller = UIManager.instance.AddView("charaDetail") as CharaDetailController;
			controller.InitForHelper(helper, () => {isFinish = true;});
			while(!isFinish){
				yield return null;
			}
			
			// フェードアウト
			yield return FadeInCoroutine();
			
			CharaDetailController.Unload();
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}
		
		public static void ShowCharaDetail(Jalsato.Service.Noraneco.GameData.ICharacter chara, System.Action onEnter, System.Action onExit)
		{
			// Runs the coroutine on the GameSceneManager singleton, so the caller need not be a
			// MonoBehaviour and the sequence keeps going while that manager stays active. The
			// three wrappers below do the same for their coroutines.
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowCharaDetailCoroutine(chara, onEnter, onExit));
		}
		
		public static void ShowRewardCharaDetail(int masterObjectId, System.Action onEnter, System.Action onExit)
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowRewardCharaDetailCoroutine(masterObjectId, onEnter, onExit));
		}

		public static void ShowExpeditionCharaDetail(Jalsato.Service.Noraneco.GameData.Character chara, System.Action onEnter, System.Action onExit)
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowExpeditionCharaDetailCoroutine(chara, onEnter, onExit));
		}
		
		public static void ShowHelperDetail(Jalsato.Service.Noraneco.GameData.Helper helper, System.Action onEnter, System.Action onExit)
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowHelperDetailCoroutine(helper, onEnter, onExit));
		}
		
		public static IEnumerator ShowWeaponDetailCoroutine(int masterWeaponId, int level, int passiveSkillLevel, System.Action onEnter, System.Action onExit)
		{
			// Weapon variant of the detail sequence. It preloads through WeaponDetailController
			// and, unlike the character variants, has no Unload step before Terminate.
			WeaponDetailController.Preload(masterWeaponId);
			bool isFinish = false;
			
			// フェードイン
			yield return FadeInCoroutine();
			
			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			
			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	
			

			//表示
			isFinish = false;
			// Builds a standalone Weapon from the given id, level and skill level, so the screen
			// can show a weapon the player does not own.
			Jalsato.Service.Noraneco.GameData.Weapon weapon = new Jalsato.Service.Noraneco.GameData.Weapon();
			weapon.SetMasterWeaponId(masterWeaponId);
			weapon.SetLevel(level);
			weapon.SetSkillLevel(passiveSkillLevel);
			WeaponDetailController controller = UIManager.instance.AddView("weaponDetail") as WeaponDetailController;
			controller.Init(weapon, () => { isFinish = true; });
			while(!isFinish){
				yield return null;
			}
			
			// フェードアウト
			yield return FadeInCoroutine();
			
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}

		
		public static IEnumerator ShowWeaponDetailCoroutine(IWeapon weapon, System.Action onEnter, System.Action onExit)
		{
			// Same weapon sequence as the id-based overload, passing the caller's weapon object
			// straight to Init.
			WeaponDetailController.Preload(weapon.masterWeapon.id);
			bool isFinish = false;
			
			// フェードイン
			yield return FadeInCoroutine();
			
			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			
			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	
			
			//表示
			isFinish = false;
			WeaponDetailController controller = UIManager.instance.AddView("weaponDetail") as WeaponDetailController;
			controller.Init(weapon, () => { isFinish = true; });
			while(!isFinish){
				yield return null;
			}
			
			// フェードアウト
			yield return FadeInCoroutine();
			
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}

		public static IEnumerator ShowExpeditionWeaponDetailCoroutine(Jalsato.Service.Noraneco.GameData.Weapon weapon, System.Action onEnter, System.Action onExit)
		{
			// Same weapon sequence, opening the view through InitForExpedition.
			WeaponDetailController.Preload(weapon.masterWeapon.id);
			bool isFinish = false;
			
			// フェードイン
			yield return FadeInCoroutine();
			
			// 遷移時間ロード
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			while(!AssetLoader.allAssetsReady){
				yield return null;
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			
			// 遷移
			onEnter();
			CameraFade.FadeFromBlack(0.3f, 0);	
			
			//表示
			isFinish = false;
			WeaponDetailController controller = UIManager.instance.AddView("weaponDetail") as WeaponDetailController;
			controller.InitForExpedition(weapon, () => { isFinish = true; });
			while(!isFinish){
				yield return null;
			}
			
			// フェードアウト
			yield return FadeInCoroutine();
			
			controller.Terminate();
			onExit();
			CameraFade.FadeFromBlack(0.3f, 0);
		}

		public static void ShowWeaponDetail(IWeapon weapon, System.Action onEnter, System.Action onExit)
		{
			// Returns without running either callback when the weapon is null or its master part
			// is Part, so callers cannot count on onEnter or onExit for such input.
			if (weapon == null) {
				return;
			}

			if (weapon.masterWeapon.part == Jalsato.Service.Noraneco.Master.Weapon.Part.Part) {
				return;
			}

			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowWeaponDetailCoroutine(weapon, onEnter, onExit));
		}
		
		public static void ShowWeaponDetail(int masteWeaponId, int level, int passiveSkillLevel, System.Action onEnter, System.Action onExit)
		{
			// Same checks as the IWeapon overload, except an unknown master id also returns early
			// without callbacks.
			Master.Weapon.Element master = Master.Weapon.Get (masteWeaponId);
			if (master == null) {
				return;
			}
			
			if (master.part == Jalsato.Service.Noraneco.Master.Weapon.Part.Part) {
				return;
			}

			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowWeaponDetailCoroutine(masteWeaponId, level, passiveSkillLevel, onEnter, onExit));
		}

		public static void ShowExpeditionWeaponDetail(Jalsato.Service.Noraneco.GameData.Weapon weapon, System.Action onEnter, System.Action onExit)
		{
			// Looks up the master by the weapon's id first. An unknown id or a Part weapon returns
			// without starting the coroutine.
			Master.Weapon.Element master = Master.Weapon.Get (weapon.masterWeaponId);
			if (master == null) {
				return;
			}
			
			if (master.part == Jalsato.Service.Noraneco.Master.Weapon.Part.Part) {
				return;
			}
			
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ShowExpeditionWeaponDetailCoroutine(weapon, onEnter, onExit));
		}

		public static string GetRemainingTime(int now, int closeAt)
		{
			// Appends every positive component from days to seconds with its localized unit. For
			// example 1 day, 0 hours, 5 minutes gives the day text followed by the minute text.
			// When the close time has passed, all components are ≤ 0 and the result is "".
			DateTime closeAtDateTime = ServerTime.ToJstDateTime(closeAt);
			DateTime nowDateTime = ServerTime.ToJstDateTime(now);
			
			System.TimeSpan timeSpan = closeAtDateTime - nowDateTime;
			
			string output = string.Empty;
			
			if(0 < timeSpan.Days)
			{
				output += string.Format("{0}{1}", timeSpan.Days, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_day"));
			}
			
			if(0 < timeSpan.Hours)
			{
				output += string.Format("{0}{1}", timeSpan.Hours, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_hour"));
			}
			
			if(0 < timeSpan.Minutes)
			{
				output += string.Format("{0}{1}", timeSpan.Minutes, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_minute"));
			}
			
			if(0 < timeSpan.Seconds)
			{
				output += string.Format("{0}{1}", timeSpan.Seconds, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_second"));
			}
			
			return output;
		}
		public static string GetRemainingTimeSimple(int now, int closeAt)
		{
			// Returns only the largest positive unit; for example 1 day 23 hours gives just the
			// day text. At or after the close time it returns the localized
			// "gacha_menu_description_0004" text.
			DateTime closeAtDateTime = ServerTime.ToJstDateTime(closeAt);
			DateTime nowDateTime = ServerTime.ToJstDateTime(now);
			
			System.TimeSpan timeSpan = closeAtDateTime - nowDateTime;
			
			if(0 < timeSpan.Days)
			{
				return string.Format("{0}{1}", timeSpan.Days, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_day"));
			}
			
			if(0 < timeSpan.Hours)
			{
				return string.Format("{0}{1}", timeSpan.Hours, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_hour"));
			}
			
			if(0 < timeSpan.Minutes)
			{
				return string.Format("{0}{1}", timeSpan.Minutes, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_minute"));
			}
			
			if(0 < timeSpan.Seconds)
			{
				return string.Format("{0}{1}", timeSpan.Seconds, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_second"));
			}
			
			return Jalsato.Service.Noraneco.Master.MasterText.Localize("gacha_menu_description_0004");
		}

		public static string GetRemainingTimeGuildBattle(int now, int closeAt)
		{
			DateTime closeAtDateTime = ServerTime.ToJstDateTime(closeAt);
			DateTime nowDateTime = ServerTime.ToJstDateTime(now);
			
			System.TimeSpan timeSpan = closeAtDateTime - nowDateTime;
			
			string output = string.Empty;
			
			// Days get their unit and a trailing space. Hours and minutes are written only when
			// positive, and seconds are always written, each padded to two digits. For example 1
			// day, 2 h, 3 m, 4 s gives "1<day> 02:03:04".
			if(0 < timeSpan.Days)
			{
				output += string.Format("{0}{1} ", timeSpan.Days, Jalsato.Service.Noraneco.Master.MasterText.Localize("time_display_day"));
			}
			
			if(0 < timeSpan.Hours)
			{
				output += string.Format("{0:D2}", timeSpan.Hours);
			}
			
			if(0 < timeSpan.Minutes)
			{
				output += string.Format(":{0:D2}", timeSpan.Minutes);
			}

			output += string.Format(":{0:D2}", timeSpan.Seconds);
			
			return output;
		}

		public static string GetQuantityFormatString(int possession, int quantity)
		{
			// The owned count turns NegativeColor when it is below the required amount. For
			// example (3, 5) gives "<color=#B13C3CFF>3</color>/5", and (5, 5) stays untagged.
			string possessionStr = possession.ToString();
			if (possession < quantity) {
				possessionStr = AddColorTag(possessionStr, NegativeColor);
			}

			return string.Format("{0}/{1}", possessionStr, quantity);
		}

		public static List<GachaIndexController.GachaInfo> GetGachaInfoList(int now)
		{
			List<GachaIndexController.GachaInfo> gachaInfoList = new List<GachaIndexController.GachaInfo>();
			
			// For each gacha group, closed gachas are skipped. Priority is read from the group's
			// first entry, so a group's list must not be empty. Only entries that pass
			// ValidateGachaData are kept.
			foreach (KeyValuePair<int, List<GachaData>> pair in GameDataManager.Instance.gacha.gachaGroup)
			{
				Jalsato.Service.Noraneco.Master.Gacha.Element masterGacha = Jalsato.Service.Noraneco.Master.Gacha.Get(pair.Key);
				
				if (GachaIndexController.IsOpen(masterGacha, now) == false)
				{
					continue;
				}
				
				GachaIndexController.GachaInfo gachaInfo = new GachaIndexController.GachaInfo(pair.Key, pair.Value[0].masterGacha.priority, pair.Value);
				
				if(GachaIndexController.ValidateGachaData(gachaInfo))
				{
					gachaInfoList.Add(gachaInfo);
				}
			}
			
			// Sorts by ascending priority through subtraction, so lower numbers come first.
			// List.Sort is not stable, so groups with equal priority can come out in any order.
			gachaInfoList.Sort(
				delegate(GachaIndexController.GachaInfo a, GachaIndexController.GachaInfo b)
			    {
				return a.priority - b.priority;
			    });
			
			return gachaInfoList;
		}
		#region Sound

		private static string GetBGMName(SceneType sceneType)
		{
			// Scenes without a case, and those listed with a bare break, map to "". PlaySceneBGM
			// and StopOtherSceneBGM treat "" as "no BGM for this scene" and do nothing.
			string ret = string.Empty;
			switch (sceneType)
			{
			case SceneType.Title:
				break;
			case SceneType.Home:
			case SceneType.ConquestPortal:
			case SceneType.CharacterDeck:
			case SceneType.SelectDeck:
			case SceneType.ConquestDeck:
			case SceneType.EventQuest:
			case SceneType.QuestScene:
			case SceneType.Guild:
			case SceneType.GuildBattleHome:
			case SceneType.Shop:
				ret = "bgm_home";
				break;
			case SceneType.StoryBoard:
				break;
			case SceneType.Gacha:
				ret = "bgm_gacha";
				break;
			case SceneType.Agreement:
				break;
			}

			return ret;
		}

		public static void LoadSceneBGM(SceneType sceneType)
		{
			string bgmName = GetBGMName(sceneType);
			// Requests the BGM's bundle through SoundUtility.GetAssetBundleNameOfBGM, ahead of
			// PlaySceneBGM.
			AssetLoader.LoadAssets(new string[]{SoundUtility.GetAssetBundleNameOfBGM(bgmName)});
		}

		public static void PlaySceneBGM(SceneType sceneType)
		{
			string bgm = GetBGMName(sceneType);
			if (bgm != string.Empty)
			{
				// The BGM mixer volume is restored before Play is called with the track name, true
				// and 0.5.
				NoranecoSoundEngine.GetInstance().RestoreMixerVolume(SoundParameter.Category.BGM);
				NoranecoSoundEngine.GetInstance().Play(bgm, true, 0.5f);
			}
		}

		public static void StopOtherSceneBGM(SceneType sceneType)
		{
			// Stops all BGM only when the target scene has its own track and it differs from the
			// current one. Moving between two scenes that share bgm_home keeps the track playing,
			// and moving to a scene without BGM leaves the current track running.
			string bgm = GetBGMName(sceneType);
			if (bgm != string.Empty && NoranecoSoundEngine.GetInstance().currentBGM != bgm)
			{
				NoranecoSoundEngine.GetInstance().StopAll(SoundParameter.Category.BGM, true);
			}
		}

		#endregion

		public static void UpdateBadgeHomeMenu(int subNum)
		{
			CommonFrameController commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			if (commonFrame != null){
				// Subtracts subNum from the current home badge count with no lower bound applied
				// here. Nothing happens when the commonFrame view is absent.
				int homeNum = commonFrame.badgeNum;
				commonFrame.SetBadgeHomeMenu(homeNum - subNum);
			}
		}

		#region Animation
		public static IEnumerator InitializeVerticalScroll(UIScrollView scrollView, RectTransform container)
		{
			// Jumps to the top (1 is the top in normalized terms), then waits a frame so layout
			// sizes are up to date. Scrolling is enabled only when the content is taller than the
			// viewport.
			scrollView.verticalNormalizedPosition = 1f;
			yield return null;

			bool canScroll = (((Component)scrollView).transform as RectTransform).rect.height < container.rect.height;
			scrollView.enabled = canScroll;
			scrollView.vertical = canScroll;
		}
		#endregion

		public static IEnumerator LoadHome3D(bool isShow = true)
		{
			Home3DManager home3dManager = Home3DManager.Instance;
			// Runs the full load only when no cache exists: Init, wait for assets, Load, wait for
			// the scene, then an end-of-frame and two more frames before SetCache and SetupMarker.
			// Every call, cached or not, then resets and sets up characters and applies isShow.
			if(!home3dManager.IsExistCache())
			{
				home3dManager.Init();
				while(!AssetLoader.allAssetsReady)
				{
					yield return null;
				}
				home3dManager.Load();
				while(!home3dManager.IsFinishLoadingScene())
				{
					yield return null;
				}
				yield return new WaitForEndOfFrame();
				yield return null;
				yield return null;
				home3dManager.SetCache();
				home3dManager.SetupMarker();
			}
			home3dManager.ResetCharacters();
			home3dManager.SetupCharacters();
			home3dManager.Show(isShow);
		}

		public static bool IsNullOrWhiteSpace(string value)
		{
			// Trim removes surrounding whitespace, so "  " and "\t" count as blank; null returns
			// true before Trim is reached.
			return value == null || value.Trim() == string.Empty;
		}

		public static void ShowMessage(string title, string message, System.Action onOk = null)
		{
			// Skips only when the message is empty and there is no callback. A callback alone
			// still opens an empty modal so it can be run. The header close button is hidden, and
			// onOk goes to SetMessageOKMode.
			if (string.IsNullOrEmpty(message) && onOk == null) {
				return;
			}

			ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
			((Component)modal.headerWidget.close).gameObject.SetActive (false);
			modal.SetMessageOKMode(title, message, Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, onOk);
		}
		#region 日時差出し

		/// <summary>
		/// 時間間隔から日付のみ抜き出して日数の経過を取得
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <returns></returns>
		public static int GetDaysChanged(int start, int end)
		{
			// Counts calendar-day changes, not 24-hour periods. Start moves forward a day at a
			// time until its year, month and day match end. For example 23:50 to 00:10 the next
			// day gives 1. The result is 0 when end is before start or more than 999 days after
			// it.
			DateTime jstEnd = ServerTime.ToJstDateTime(end);
			DateTime jstStart = ServerTime.ToJstDateTime(start);
			int loop = 1000; //年単位までまわす
			int loopCount = 0;

			for (int i = 0; i < loop; i++) {
				if(    jstEnd.Year == jstStart.Year &&
				       jstEnd.Month == jstStart.Month &&
				       jstEnd.Day == jstStart.Day
				   )
				{
					return loopCount;
				}
				jstStart = jstStart.AddDays(1);
				loopCount += 1;
			}
			
			return 0;
		}


		#endregion

		public static void DoAfterPurchaseTicket(string amenityLabel)
		{
			// モーダル
			ModalWindowSController modal = UIManager.instance.AddView("modalWindowS", "purchasedHcBox") as ModalWindowSController;
			// The confirmation modal opens at once. The ticket list is refreshed in the
			// background, and only on ErrorCode.Ok is the home header's sale display updated with
			// the ticket for amenityLabel, if the home view is open. Other error codes change
			// nothing here.
			modal.SetMessageOKMode(Master.MasterText.Localize("hc_box_description_0003"), Master.MasterText.Localize("hc_box_description_0004"), Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null);
			GameDataManager.Instance.player.GetTicketList((error) => 
			                                               {
				if (error == ErrorCode.Ok) {
					HomeController controller = UIManager.instance.GetView("home") as HomeController;
					GameData.Ticket ticket = GameDataManager.Instance.player.GetTicket(amenityLabel);
					if (controller != null)
					{
						controller.header.ShowHcBoxSale(false, ticket);
					}
				}
			});
		}

		#region 招待

		/// <summary>
		///「&」で区切られるクエリ文字列を解析します
		/// （例: abc&def&ghi)
		/// </summary>
		public static void ParseCustomURL(string url)
		{
			// Loads the saved id list, adds every new id found in url and writes the list back, so
			// ids gathered across several calls build up until RequestFriendFromCustomURL clears
			// them.
			List<int> targetList = UIPlayerPrefs.GetIntListFromCSV(UIPlayerPrefs.PREFS_REQUEST_FRIEND_EXTERNAL_LIST);

			// Each match is "fr=" followed by exactly nine digits, and a longer digit run matches
			// its first nine. Nine digits are at most 999,999,999, which fits in an int, so
			// TryParse succeeds. Repeats, such as "fr=123456789&fr=123456789", are added once.
			MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(url, "fr=\\d{9}");

			foreach (System.Text.RegularExpressions.Match match in mc){
				Regex regex = new Regex("[^0-9]");
				string tmp = regex.Replace(match.Value, "");
				int id = 0;
				if(int.TryParse(tmp, out id) && !targetList.Contains(id))
				{
					targetList.Add(id);
				}
			}

			UIPlayerPrefs.SetIntListToCSV(UIPlayerPrefs.PREFS_REQUEST_FRIEND_EXTERNAL_LIST, targetList);
		}

		/// <summary>
		/// カスタムURLでフレンド申請送信
		/// </summary>
		public static void RequestFriendFromCustomURL()
		{
			List<int> targetList = UIPlayerPrefs.GetIntListFromCSV(UIPlayerPrefs.PREFS_REQUEST_FRIEND_EXTERNAL_LIST);

			// Queues one FriendInvitationEvent for each saved id other than the player's own id.
			// The whole list, own id included, is then cleared and saved, so each id is sent at
			// most once per parse.
			int myId = NoranecoMain.Instance.UserId;
			foreach(int id in targetList)
			{
				//自分以外
				if(id != myId)
				{
					SingletonMonoBehaviour<UIEventManager>.Instance.Add(new FriendInvitationEvent(2, id), 9999);
				}
			}

			targetList.Clear();
			UIPlayerPrefs.SetIntListToCSV(UIPlayerPrefs.PREFS_REQUEST_FRIEND_EXTERNAL_LIST, targetList);
		}

		#endregion


	}
}
