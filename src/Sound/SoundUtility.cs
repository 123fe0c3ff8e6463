/*
 * Maps sound asset names to bundle names, asset-folder paths and use cases. It does this by
 * splitting each name on underscores and reading its leading segments. It also releases sound
 * bundles through AssetLoader, keeping any bundle that backs a sound NoranecoSoundEngine reports
 * as playing. The release methods run GetAssetBundleName on each playing sound, so the naming
 * rules here must match the bundle names the loader uses. GetPath and the four-argument
 * GetAssetBundleName do the real work; the other path and bundle methods wrap them with suffixes,
 * extensions or forced flags. Nested classes hold static play percentages, and SoldierSound plays
 * soldier attack, damage and death voices looked up in AssetInfoMaster.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.Master.Asset;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco.Sound
{
    /// <summary>
    /// All members are static; a name's kind comes from its first underscore segment (bgm, me, se,
    /// voice) and its context from the second (battle, home, common).
    /// </summary>
    public class SoundUtility
    {
        /**
		 * 定数定義
		 */
        public const string BUNDLE_NAME_PREFIX = "sounds/";
        /// <summary>
        /// Suffix appended to a sound name for its parameter asset; GetParamFilePath adds it and
        /// GetPureSoundName strips it.
        /// </summary>
        public const string PARAMETER_PREFIX = "_param";
        /// <summary>
        /// Suffix for the audio clip file; GetClipPath adds it before ".wav" and GetPureSoundName
        /// strips it.
        /// </summary>
        public const string AUDIO_CLIP_PREFIX = "_clip";

        public const string ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/";
        public const string RESOURCES_ASSET_DIR_PATH = "Assets/Resources/Sounds/";
        /// <summary>
        /// GetPath picks one of the BGM, ME, SE and Voice roots and appends subfolders taken from
        /// the name.
        /// </summary>
        public const string BGM_ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/BGM/";
        public const string ME_ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/ME/";
        public const string SE_ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/SE/";
        public const string VOICE_ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/Voice/";
        public const string BATTLE_SE_ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/SE/battle/";
        public const string BATTLE_VOICE_ASSET_DIR_PATH = "Assets/AssetBundle/Sounds/Voice/battle/";
        public const string BATTLE_SOLDIER_VOICE_DIR_PATH = "Assets/AssetBundle/Sounds/Voice/battle/eny/";
        public const string BATTLE_S_ENEMY_VOICE_DIR_PATH = "Assets/AssetBundle/Sounds/Voice/battle/str/";
        public const string SOUND_DEBUG_PARAMETER_FILE_NAME = "Assets/AssetBundle/Sounds/SoundTestParameters.csv";

        /// <summary>
        /// Prefixes tested by IsBGMAssetName, IsMEAssetName, IsSEAssetName and IsVoiceAssetName
        /// against the start of the name, so "bgm_home" is BGM.
        /// </summary>
        public const string BGM_PREFIX = "bgm_";
        public const string ME_PREFIX = "me_";
        public const string SE_PREFIX = "se_";
        public const string VOICE_PREFIX = "voice_";

        /// <summary>
        /// Resolves to "sounds/bgm_", the start of the bundle name GetAssetBundleNameOfBGM builds,
        /// since BGM bundles use the full asset name, e.g. "sounds/bgm_home.unity3d".
        /// </summary>
        public const string BGM_BUNDLE_NAME_PREFIX = BUNDLE_NAME_PREFIX + BGM_PREFIX;

        /// <summary>
        /// Compared against the second underscore segment, e.g. "battle" in "se_battle_lsw_attack",
        /// to pick use case, folder and bundle.
        /// </summary>
        public const string BATTLE_ASSET_PREFIX = "battle";
        public const string COMMON_ASSET_PREFIX = "common";
        public const string HOME_ASSET_PREFIX = "home";

        public const string BATTLE_VOICE_PREFIX = "voice_battle_";
        /// <summary>
        /// Start of the skill and special-attack SE names built from effect ids.
        /// </summary>
        public const string BATTLE_SE_PREFIX = "se_battle_";
        /// <summary>
        /// Three of these BGM names (opening, first opening, battle result) are treated as local
        /// resources by IsLocalResourceBGMAssetName.
        /// </summary>
        public const string BGM_FIRST_OPENING = "bgm_first_op";
        public const string BGM_OPENING = "bgm_op";
        public const string BGM_HOME = "bgm_home";
        public const string BGM_GACHA = "bgm_gacha";
        public const string BGM_NORMAL_BATTLE = "bgm_battle_normal";
        public const string BGM_NORMAL_BATTLE2 = "bgm_battle_normal_02";
        public const string BGM_NORMAL_BATTLE3 = "bgm_battle_normal_03";
        public const string BGM_BOSS_BATTLE = "bgm_battle_boss";
        public const string BGM_HUGE_BOSS_BATTLE = "bgm_battle_huge_boss";
        public const string BGM_BATTLE_RESULT = "bgm_battle_result";
        public const string ME_BATTLE_START = "me_battle_start_normal";
        public const string ME_BATTLE_RESULT_LOSE = "me_battle_result_lose";
        public const string ME_BATTLE_RESULT_WIN = "me_common_result_battle_win";
        public const string SE_GET_ITEM = "se_common_test_get_item_n";
        public const string SE_GET_RARE_ITEM = "se_common_test_get_item_r";
        public const string SE_BATTLE_GUILD_COUNT_DOWN = "se_battle_guild_count_down";
        public const string SE_BATTLE_GUILD_TIME_UP = "se_battle_guild_time_up";

        public const string SE_UI_BUTTON_GENERAL = "se_common_ui_general2";
        public const string SE_UI_BUTTON_OK = "se_common_ui_admit1";
        public const string SE_UI_BUTTON_OK2 = "se_common_ui_admit2";
        public const string SE_UI_BUTTON_START = "se_common_ok";
        public const string SE_UI_BUTTON_CANCEL = "se_common_ui_deny";
        public const string SE_UI_BUTTON_TAB = "se_common_tab";
        public const string SE_UI_BUTTON_BACK = "se_common_back";
        public const string SE_UI_BUTTON_INACTIVE = "se_common_ui_invalid";
        public const string SE_UI_NAVI_PUSH = "se_common_navi";
        public const string SE_UI_POPUP_START = "se_common_popup_appear";
        public const string SE_UI_POPUP_END = "se_common_popup_disappear";
        public const string SE_UI_COUNT_UP = "se_common_counter_increase";
        public const string SE_UI_GAUGE_INCREASE = "se_common_gauge_increase";
        public const string SE_UI_BASE_CLEAR = "se_common_base_clear";
        public const string SE_UI_BASE_NEW = "se_common_base_new";
        public const string SE_UI_MODE_CLEAR = "se_common_mode_clear";

        public const string SE_UI_HOME_RESULT_BATTLE_RANK_UP = "se_common_result_battle_rankup";
        public const string SE_UI_HOME_RESULT_BATTLE_FIRST_REWARD = "se_common_result_battle_first_reward";
        public const string SE_UI_HOME_GUILD_HIGH_SCORE = "se_common_guild_high_score";
        public const string SE_UI_HOME_GUILD_RANKING_START = "se_common_guild_ranking_up1";
        public const string SE_UI_HOME_GUILD_RANKING_UP2 = "se_common_guild_ranking_up2";
        public const string SE_UI_HOME_QUEST_MISSION_ACHIEVEMENT = "se_common_quest_mission_achievement";
        public const string SE_UI_HOME_GET_PRESENT = "se_common_get_present";

        public const string SE_UI_HOME_CHARA_LEVEL_UP = "se_home_chara_kyouka_levelup";
        public const string SE_UI_HOME_CHARA_SKILL_UP = "se_home_kyouka_completion";
        public const string SE_UI_HOME_LOGINBONUS_GET = "se_home_loginbonus";
        public const string SE_UI_HOME_LOGINBONUS_WINDOW = "se_home_login_bonus_window";
        public const string SE_UI_HOME_WEAPON_SALE = "se_home_weapon_sale";
        public const string SE_UI_HOME_WEAPON_UPGRADE_SUCCESS = "se_home_buki_kyouka_success";
        public const string SE_UI_HOME_WEAPON_UPGRADE_SUCCESS_BIG = "se_home_buki_kyouka_success_big";
        public const string SE_UI_HOME_WEAPON_UPGRADE_SUCCESS_ULTRA = "se_home_buki_kyouka_success_ultra";
        public const string SE_UI_HOME_CHARA_AWAKENING = "se_home_chara_kakusei"; // 覚醒
        public const string SE_UI_HOME_WEAPON_EVOLVE = "se_home_buki_shinka"; // 進化
        public const string SE_UI_HOME_WEAPON_ICON_SLIDE = "se_home_shinka_kyouka_gousei"; // アイコンスライド


        // ガチャ
        public const string SE_UI_HOME_GACHA_RARE_5_TRANSFER = "se_home_gacha_rare5_transfer";
        public const string SE_UI_HOME_GACHA_RARE_4_TRANSFER = "se_home_gacha_rare4_transfer";
        public const string SE_UI_HOME_GACHA_RARE_3_TRANSFER = "se_home_gacha_rare3_transfer";
        public const string SE_UI_HOME_GACHA_RARE_5_APPEAR = "se_home_gacha_rare5_appear";
        public const string SE_UI_HOME_GACHA_RARE_4_APPEAR = "se_home_gacha_rare4_appear";
        public const string SE_UI_HOME_GACHA_RARE_3_APPEAR = "se_home_gacha_rare3_appear";

        public const string SE_UI_SCENARIO_FORWARD = "se_common_scene_message_forward";
        public const string SE_UI_SINGLE_CHOOSE_CITY = "se_common_choose_base";

        public const string SE_UI_EXPEDITION_NORMAL_REWARD = "se_home_expedition_reward_normal";
        public const string SE_UI_EXPEDITION_RARE_REWARD = "se_home_expedition_reward_rare";
        public const string SE_UI_SB_ITEM_ON = "se_home_scenario_explain_on";
        public const string SE_UI_SB_ITEM_OFF = "se_home_scenario_explain_off";
        public const string SE_UI_GUILD_RESULT_RANK_UP = "se_home_guild_result_ranking_up";
        public const string SE_UI_GUILD_RESULT_RANK_DOWN = "se_home_guild_result_ranking_down";

        /// <summary>
        /// Releases one sound bundle unless a playing sound still comes from it. Each playing
        /// sound's name is mapped to its bundle with GetAssetBundleName, so bundleName is compared
        /// in its "sounds/....unity3d" form. When the bundle is in use, nothing is cleared or
        /// released.
        /// </summary>
        public static void ReleaseCacheAndAssetBundle(string bundleName)
        {
            // With no AssetLoader instance the method does nothing, neither clearing the engine
            // cache nor releasing.
            if (SingletonMonoBehaviour<AssetLoader>.Instance != null)
            {
                List<string> playingSounds = NoranecoSoundEngine.GetInstance().GetPlayingSounds();
                // Set of bundle names backing the sounds now playing; several sounds from one
                // bundle collapse to a single entry.
                HashSet<string> exAssetBundleNames = new HashSet<string>();
                for (int i = playingSounds.Count - 1; i >= 0; --i) {
                    exAssetBundleNames.Add (GetAssetBundleName (playingSounds[i]));
                }

                if (!exAssetBundleNames.Contains(bundleName))
				{
					// The whole engine cache is cleared, not just entries from this bundle, before
					// the bundle itself is released.
					NoranecoSoundEngine.GetInstance().ClearCacheAll();
					// AssetLoaderはアンロードしないのでここで
					SingletonMonoBehaviour<AssetLoader>.Instance.ReleaseSoundsAssetBundle(bundleName);
				}
			}
		}

		/// <summary>
		/// Clears the engine cache first, then gives the loader the set of bundles that back
		/// currently playing sounds along with the request to release sound bundles.
		/// </summary>
		public static void ReleaseAllCacheAndAssetBundles()
		{
			if (SingletonMonoBehaviour<AssetLoader>.Instance != null)
			{
				NoranecoSoundEngine.GetInstance().ClearCacheAll();

                List<string> playingSounds = NoranecoSoundEngine.GetInstance().GetPlayingSounds();
                HashSet<string> exAssetBundleNames = new HashSet<string>();
                for (int i = playingSounds.Count - 1; i >= 0; --i) {
                    exAssetBundleNames.Add (GetAssetBundleName (playingSounds[i]));
                }
                // The set passed here holds the bundles still needed by playing sounds, built the
                // same way as in ReleaseCacheAndAssetBundle.
                SingletonMonoBehaviour<AssetLoader>.Instance.ReleaseSoundsAssetBundles(exAssetBundleNames);
			}
		}

        /// <summary>
        /// True for names starting with "sounds/", e.g. "sounds/se/common.unity3d"; null or empty
        /// gives false instead of throwing.
        /// </summary>
        public static bool IsSoundOfAssetBundleName(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName))
                return false;
            return bundleName.StartsWith(BUNDLE_NAME_PREFIX);
        }

        /// アセットバンドルでなく、ローカル上リソース用
        public static bool IsLocalResourceBGMAssetName(string assetName)
        {
            return (assetName == BGM_OPENING || assetName == BGM_FIRST_OPENING || assetName == BGM_BATTLE_RESULT);
        }

        /// <summary>
        /// Checks only the start of the name; "bgm_home" passes and "se_bgm_x" does not.
        /// </summary>
        public static bool IsBGMAssetName(string assetName)
        {
            if(assetName.StartsWith(BGM_PREFIX))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool IsMEAssetName(string assetName)
        {
            return assetName.StartsWith(ME_PREFIX);
        }
        public static bool IsSEAssetName(string assetName)
        {
            return assetName.StartsWith(SE_PREFIX);
        }

        public static bool IsVoiceAssetName(string assetName)
        {
            return assetName.StartsWith(VOICE_PREFIX);
        }

        /// <summary>
        /// Requires a voice name of at least six underscore segments whose third is "cha" or "sty"
        /// and whose second is "home". For example, "voice_home_cha_103_055_01" splits into voice,
        /// home, cha, 103, 055, 01 and passes.
        /// </summary>
        public static bool IsCharacterHomeVoiceAssetName(string assetName)
        {
            if (!IsVoiceAssetName(assetName))
                return false;

            string[] splits = assetName.Split('_');
            if (!(splits.Length > 5 && (splits[2] == "cha" || splits[2] == "sty")))
                return false;

            return splits[1] == HOME_ASSET_PREFIX;
        }

        /// <summary>
        /// Same shape test as the home check, but the second segment must be "battle";
        /// "voice_battle_eny_01_02_03" fails because its third segment is "eny".
        /// </summary>
        public static bool IsCharacterBattleVoiceAssetName(string assetName)
        {
            if (!IsVoiceAssetName(assetName))
                return false;

            string[] splits = assetName.Split('_');
            if (!(splits.Length > 5 && (splits[2] == "cha" || splits[2] == "sty")))
                return false;

            return splits[1] == BATTLE_ASSET_PREFIX;
        }

        /**
		 * 音の判断
		 */
        // 使う用途を判定
        public static SoundParameter.UseCase GetUseCase(string assetName)
		{
			if (IsBGMAssetName(assetName))
			{
				return SoundParameter.UseCase.OneShot;
			}

			string[] splits = assetName.Split('_');
			if (splits.Length > 1 && splits[1] != string.Empty)
			{
				switch(splits[1])
				{
				case BATTLE_ASSET_PREFIX:
					return SoundParameter.UseCase.Battle;
				case HOME_ASSET_PREFIX:
					return SoundParameter.UseCase.Home;
				case COMMON_ASSET_PREFIX:
					return SoundParameter.UseCase.Common;
				}
			}
			// Names with one segment, an empty second segment or an unknown tag such as
			// "voice_test_1" fall back to OneShot.
			return SoundParameter.UseCase.OneShot;
		}


        /// <summary>
        /// Removes both suffixes wherever they appear, so "se_common_ok_clip" and
        /// "se_common_ok_param" both give "se_common_ok".
        /// </summary>
        public static string GetPureSoundName(string name)
        {
            return name.Replace(PARAMETER_PREFIX, string.Empty).Replace(AUDIO_CLIP_PREFIX, string.Empty);
        }
    
        /// <summary>
        /// Prefab path for a sound, e.g. "se_common_ok" gives
        /// "Assets/AssetBundle/Sounds/SE/common/se_common_ok.prefab".
        /// </summary>
        public static string GetAssetPath(string name)
        {
            return GetPath(name) + ".prefab";
        }

        /// <summary>
        /// The folder is worked out from the suffixed name, e.g. "se_common_ok" gives
        /// "Assets/AssetBundle/Sounds/SE/common/se_common_ok_clip.wav".
        /// </summary>
        public static string GetClipPath(string name)
        {
            return GetPath(name + AUDIO_CLIP_PREFIX) + ".wav";
        }

        public static string GetParamFilePath(string name)
        {
            return GetPath(name + PARAMETER_PREFIX) + ".asset";
        }

        /// <summary>
        /// Builds a folder from the kind's root plus subfolders read from the name, then appends
        /// the name. BGM names get no subfolder, e.g. "bgm_home" gives
        /// "Assets/AssetBundle/Sounds/BGM/bgm_home".
        /// </summary>
        private static string GetPath(string name)
		{ 
			string path = BGM_ASSET_DIR_PATH;
			if (!IsBGMAssetName(name))
			{
				if (IsSEAssetName(name))
				{
					path = SE_ASSET_DIR_PATH;
					string[] splits = name.Split('_');

					// The second segment becomes the first subfolder, e.g. "common" for
					// "se_common_ok".
					if (splits.Length > 1)
					{
						path = path + splits[1] + "/";
					}
					// Battle SE names add a second subfolder from their third segment.
					// "se_battle_scene_appear_normal" goes under "battle/scene_appear_normal/",
					// "se_battle_bos_012_x" under "battle/bos_012/" and "se_battle_ham_skill_1234"
					// under "battle/ham/". Other third segments, and scene or bos names that are
					// too short, stay directly under "battle/".
					if (splits[1] == BATTLE_ASSET_PREFIX && splits.Length > 2)
					{
						switch (splits[2])
						{
						case "scene":
							if (splits.Length >= 5)
							{
								path = path + splits[2] + "_" + splits[3] + "_" + splits[4] + "/";
							}
							break;
						case "bos":
							if (splits.Length >= 4)
							{
								path = path + splits[2] + "_" + splits[3] + "/";
							}
							break;
						case "eny":
							path = path + splits[2] + "/";
							break;
						case "str":
						case "lsw":
						case "dsw":
						case "ham":
						case "knc":
							path = path + splits[2] + "/";
							break;
						}
					}
				}
				else if (IsVoiceAssetName(name))
				{
					path = VOICE_ASSET_DIR_PATH;
					string[] splits = name.Split('_');
					// Character voices of at least five segments get one folder named from the id,
					// with no home or battle folder, e.g. "voice_home_cha_103_055_01" goes to
					// "Voice/cha_103_055/".
					if (splits.Length > 4 && (splits[2] == "cha" || splits[2] == "sty"))
					{
						path = path + splits[2] + "_" + splits[3] + "_" + splits[4] + "/";
					}
					else
					{
						if (splits.Length > 1)
						{
							path = path + splits[1] + "/";
						}

						// Other voices use their second segment; then "eny" adds one folder and
						// "str" adds two, e.g. "voice_battle_str_005_x" goes to
						// "Voice/battle/str/str_005/".
						if (splits.Length > 2 && splits[2] == "eny")
						{
							path = path + splits[2] + "/";
						}
						else if (splits.Length > 3 && splits[2] == "str")
						{
							path = path + splits[2] + "/" + splits[2] + "_" + splits[3] + "/";
						}
					}
				}
				else
				{
					// ME_PREFIXのはず
					path = ME_ASSET_DIR_PATH;
					// Anything that is not BGM, SE or voice is filed under the ME root by its
					// second segment, e.g. "me_battle_start_normal" goes to "ME/battle/".
					string[] splits = name.Split('_');
					if (splits.Length > 1)
					{
						path = path + splits[1] + "/";
					}
				}
			}
			
			return path + name;
		}

        /// <summary>
        /// The weapon type defaults to "lsw", and the first EffectUtility check that matches
        /// replaces it; e.g. a hammer skill effect 1234 gives "se_battle_ham_skill_1234".
        /// </summary>
        public static string GetSkillAssetNameByEffectId(int effectId) {
            string weaponType = "lsw";

            if (EffectUtility.IsDoubleSwordSkillEffectId(effectId)) {
                weaponType = "dsw";
            }
            else if (EffectUtility.IsHammerSkillEffectId(effectId)) {
                weaponType = "ham";
            }
            else if (EffectUtility.IsknuckleSkillEffectId(effectId)) {
                weaponType = "knc";
            }

            // The result has "skill" as its fourth segment, which GetAssetBundleName maps to one
            // bundle for all effect ids that differ only in their last digit.
            return BATTLE_SE_PREFIX + weaponType + "_skill_" + effectId.ToString();
        }

        /// <summary>
        /// Same weapon selection as the skill version, but with the special-attack checks and
        /// "_special_" in the name.
        /// </summary>
        public static string GetSpAttackAssetNameByEffectId(int effectId) {
            string weaponType = "lsw";

            if (EffectUtility.IsDoubleSwordSpAttackEffectId(effectId)) {
                weaponType = "dsw";
            }
            else if (EffectUtility.IsHammerSpAttackEffectId(effectId)) {
                weaponType = "ham";
            }
            else if (EffectUtility.IsknuckleSpAttackEffectId(effectId)) {
                weaponType = "knc";
            }

            // For "special" names GetAssetBundleName drops the last two digits of the id, e.g.
            // effect 1234 ends up in "sounds/se/battle/special_12.unity3d".
            return BATTLE_SE_PREFIX + weaponType + "_special_" + effectId.ToString();
        }

        /// <summary>
        /// Performance sounds share the "se_battle_scene_" prefix, so they fall into the scene case
        /// of GetPath and GetAssetBundleName.
        /// </summary>
        public static string GetAssetNameOfPerformanceSound(string baseName) {
            return "se_battle_scene_" + baseName;
        }

        public static string GetAssetBundleNameOfPerformance(string baseName) {
            return GetAssetBundleName(GetAssetNameOfPerformanceSound(baseName));
        }

        /// <summary>
        /// "se_battle_scene_appear_normal" has five segments, so the scene case yields
        /// "sounds/se/battle/scene_appear_normal.unity3d".
        /// </summary>
        public static string GetAssetBundleNameOfAppearNormalBoss() {
            return GetAssetBundleName(GetAssetNameOfPerformanceSound("appear_normal"));
        }

        public static string GetAssetBundleNameOfWin() {
            return GetAssetBundleName(GetAssetNameOfPerformanceSound("win_normal"));
        }

        /// <summary>
        /// The base name comes from BattlePerformance for the given asset type. It needs at least
        /// two segments of its own for the scene case to apply; otherwise the bundle is named after
        /// the whole asset name.
        /// </summary>
        public static string GetAssetBundleNameOfAppearHugeBoss(Jalsato.Service.Noraneco.Master.Asset.Type assetType) {
            return GetAssetBundleName(GetAssetNameOfPerformanceSound(BattlePerformance.GetBaseNameOfAppearHugeBoss(assetType)));
        }

        public static string GetAssetBundleNameOfWinToHugeBoss(Jalsato.Service.Noraneco.Master.Asset.Type assetType) {
            return GetAssetBundleName(GetAssetNameOfPerformanceSound(BattlePerformance.GetBaseNameOfWinToHugeBoss(assetType)));
        }

        /// <summary>
        /// Derives the three flags from the name itself, while the typed overloads below force
        /// them.
        /// </summary>
        public static string GetAssetBundleName(string name)
        {
            return GetAssetBundleName(
                name,
                IsBGMAssetName(name),
                IsCharacterHomeVoiceAssetName(name),
                IsCharacterBattleVoiceAssetName(name)
            );
        }

        public static string GetAssetBundleNameOfBGM(string name)
        {
            // With isBGM true the name is used whole, e.g. "bgm_home" gives
            // "sounds/bgm_home.unity3d".
            return GetAssetBundleName(name, true, false, false);
        }

        /// <summary>
        /// キャラクターボイスアセット名化　優吾→沙紀、沙紀→優吾対応
        /// </summary>
        /// <returns>The and aki voice asset name.</returns>
        /// <param name="name">Name.</param>
        public static string ConvertYugoAndAkiraVoiceAssetName(string name)
        {
            if (name.Contains("voice_battle"))
            {
                return name;
            }

            return ConvertYugoAndAkiraAssetName(name);
        }

        /// <summary>
        /// キャラクターアセット名化　優吾→沙紀、沙紀→優吾対応
        /// </summary>
        /// <returns>The and aki asset name.</returns>
        /// <param name="name">Name.</param>
        public static string ConvertYugoAndAkiraAssetName(string name)
        {

            if (name.Contains("cha_103_055"))
            {
                name = name.Replace("cha_103_055", "sty_001_068");
            }

            if (name.Contains("cha_103_058"))
            {
                name = name.Replace("cha_103_058", "sty_001_069");
            }
            return name;
        }

        /// <summary>
        /// キャラボイスアセットバンドル名を取得
        /// </summary>
        /// <returns>The asset bundle name of chara home voice.</returns>
        /// <param name="name">Name.</param>
        public static string GetAssetBundleNameOfCharaHomeVoice(string name)
        {
            name = ConvertYugoAndAkiraVoiceAssetName(name);
            return GetAssetBundleName(name, false, true, false);
        }

        /// <summary>
        /// Forces the battle-voice branch, with no id substitution.
        /// </summary>
        public static string GetAssetBundleNameOfCharaBattleVoice(string name)
        {
            return GetAssetBundleName(name, false, false, true);
        }

        /// <summary>
        /// Builds "sounds/" + a name part + ".unity3d". BGM keeps the whole name, and character
        /// voices use their 11-character id with a home_ or battle_ prefix. Other sounds group by
        /// their first two segments, with finer groups for battle skill, special, scene and bos
        /// sounds.
        /// </summary>
        public static string GetAssetBundleName(
            string name,
            bool isBGM,
            bool isCharacterHomeVoice, // キャラがしゃべるボイスか
            bool isCharacterBattleVoice // キャラスタイル用
		)
		{
			string specialName = name; 
			// 特例
			if (!isBGM)
			{
				if (isCharacterHomeVoice || isCharacterBattleVoice)
				{
					// The id starts at the first "cha" when the name contains "cha_", else at the
					// first "sty". If neither is found the index is -1 and specialName stays the
					// full name.
					int characterIndex = 0;
					if (name.Contains("cha_")) {
						characterIndex = name.IndexOf ("cha");
					} else {
						characterIndex = name.IndexOf ("sty");
					}
					// Takes 11 characters such as "cha_103_055" only when the name continues past
					// them; "voice_home_cha_103_055_01" has length 25 and index 11, and 25 > 22
					// passes.
					if (characterIndex >= 0 && name.Length > characterIndex + 11)
                    {
						specialName = name.Substring(characterIndex, 11);
					}

                    // For ids that CharacterModel.IsGeneralBoss accepts, the first five characters
                    // plus "00" are kept, so an accepted "cha_103_055" would become "cha_100".
                    if (CharacterModel.IsGeneralBoss(specialName))
                    {
                        specialName = specialName.Substring(0, 5) + "00";
                    }

                    // Home wins if both flags are set; the final name is e.g.
                    // "sounds/home_cha_103_055.unity3d".
                    if (isCharacterHomeVoice)
                    {
						specialName = "home_" + specialName;
                    }
                    else if (isCharacterBattleVoice)
                    {
                        specialName = "battle_" + specialName;
                    }
                }
				else
				{
					string[] splitNames = name.Split('_');
					// Names with fewer than three segments are logged and bundled under their
					// whole name, e.g. "se_ok" gives "sounds/se_ok.unity3d".
					if (splitNames.Length <= 2)
					{
						Debug.LogError("Cannot parse sound asset name. " + name);
						specialName = name;
					}
					else {
						if (splitNames[1] == BATTLE_ASSET_PREFIX)
						{
							// skillとspecial
							if (splitNames.Length >= 5 &&
								(splitNames[3] == "skill" || 
								 splitNames[3] == "special"))
							{
								if (splitNames[3] == "skill")
								{
									specialName = splitNames[0] + "/" + splitNames[1] + "/" + splitNames[3] + "_" + splitNames[4].Substring(0, splitNames[4].Length-1);
								}
								else {
									specialName = splitNames[0] + "/" + splitNames[1] + "/" + splitNames[3] + "_" + splitNames[4].Substring(0, splitNames[4].Length-2);
								}
							}
							else {
								switch (splitNames[2])
								{
								// Scene and bos names keep their extra segments as in GetPath,
								// e.g. "se_battle_bos_012_x" gives "se/battle/bos_012"; names that
								// are too short use the whole name.
								case "scene":
									if (splitNames.Length < 5)
									{
										specialName = name;
									}
									else {
										specialName = splitNames[0] + "/" + splitNames[1] + "/" + splitNames[2] + "_" + splitNames[3] + "_" + splitNames[4];
									}
									break;
								case "bos":
									if (splitNames.Length < 4)
									{
										specialName = name;
									}
									else {
										specialName = splitNames[0] + "/" + splitNames[1] + "/" + splitNames[2] + "_" + splitNames[3];
									}
									break;
								// Other battle names, such as soldier or weapon sounds, share the
								// "se/battle" bundle, or "voice/battle" for voices.
								default:
									specialName = splitNames[0] + "/" + splitNames[1];
									break;
								}
							}
						}
						else {
							// Non-battle names group by kind and context, e.g. "se_common_ok"
							// gives "sounds/se/common.unity3d".
							specialName = splitNames[0] + "/" + splitNames[1];                            
						}
					}
				}
			}
            return BUNDLE_NAME_PREFIX + specialName + ".unity3d";
        }

        /// <summary>
        /// Plays soldier voices whose names come from AssetInfoMaster's playSoldierSoundList, keyed
        /// by owner name; a missing list, owner or entry plays nothing.
        /// </summary>
        public class SoldierSound {
            /// <summary>
            /// Damage chance in percent, shared by all soldiers and changed through
            /// ChangeDamagePercent.
            /// </summary>
            private static int playDamagePercentage = 10;

            public static void ChangeDamagePercent(int percent) {
                playDamagePercentage = percent;
            }

            public static void PlayAttack(string ownerName) {
                Jalsato.Service.Noraneco.Map.SoldierSoundList.SoldierSoundNames sounds;
                if (AssetInfoMaster.SharedInstance().playSoldierSoundList != null &&
                    AssetInfoMaster.SharedInstance().playSoldierSoundList.TryGetValue(ownerName, out sounds) &&
                    !string.IsNullOrEmpty(sounds.Attack)) {
                    // Attack has no random chance; it plays whenever an attack name is listed.
                    NoranecoSoundEngine.GetInstance().Play(sounds.Attack, false, 0.5f);
                }
            }

            public static void PlayDamage(string ownerName, int overwritePercent = -1) {
                // Picks index 0, 1 or 2, since Random.Range with ints excludes the upper bound.
                PlayDamage(UnityEngine.Random.Range(0,3), ownerName, overwritePercent);
            }

            public static void PlayDamage(int index, string ownerName, int overwritePercent = -1) {
                // A negative override, including the default -1, falls back to the shared
                // percentage.
                int percent = overwritePercent < 0 ? playDamagePercentage : overwritePercent;

                // r runs from 0 to 99, so r < percent plays with that chance. A percent of 10
                // passes for 10 of 100 values, 0 never passes and 100 or more always passes.
                int r = UnityEngine.Random.Range(0, 100);
                Jalsato.Service.Noraneco.Map.SoldierSoundList.SoldierSoundNames sounds;
                // The roll is checked first, so a failed roll skips the list lookup; an index past
                // the end of the Damage list plays nothing.
                if (r < percent &&
                    AssetInfoMaster.SharedInstance().playSoldierSoundList != null &&
                    AssetInfoMaster.SharedInstance().playSoldierSoundList.TryGetValue(ownerName, out sounds) &&
                    sounds.Damage != null &&
                    sounds.Damage.Count > index &&
                    !string.IsNullOrEmpty(sounds.Damage[index])) {

                    NoranecoSoundEngine.GetInstance().Play(sounds.Damage[index], false, 0.5f);
                }
            }

            public static void PlayDead(string ownerName) {
                // Random index 0 to 2 as for damage; with fewer than three Dead entries, some
                // picks play nothing.
                PlayDead(UnityEngine.Random.Range(0,3), ownerName);
            }

            /// <summary>
            /// Unlike damage there is no percentage roll; a listed, non-empty death voice always
            /// plays.
            /// </summary>
            public static void PlayDead(int index, string ownerName) {
                Jalsato.Service.Noraneco.Map.SoldierSoundList.SoldierSoundNames sounds;
                if (AssetInfoMaster.SharedInstance().playSoldierSoundList != null &&
                    AssetInfoMaster.SharedInstance().playSoldierSoundList.TryGetValue(ownerName, out sounds) &&
                    sounds.Dead != null &&
                    sounds.Dead.Count > index &&
                    !string.IsNullOrEmpty(sounds.Dead[index])) {

                    NoranecoSoundEngine.GetInstance().Play(sounds.Dead[index], false, 0.5f);
                }
            }
        }

        /// <summary>
        /// Only stores a damage voice percentage (default 10), which other code reads through
        /// GetDamagePercent; nothing here plays sound.
        /// </summary>
        public class StrongEnemySound {
            private static int playDamagePercentage = 10;

            public static void ChangeDamagePercent(int percent) {
                playDamagePercentage = percent;
            }

            public static int GetDamagePercent() {
                return playDamagePercentage;
            }
        }
            
        /// <summary>
        /// Same kind of holder as StrongEnemySound, with its own separate percentage.
        /// </summary>
        public class GeneralCharacterSound {
            private static int PlayDamagePercentage = 10;

            public static void ChangeDamagePercent(int percent) {
                PlayDamagePercentage = percent;
            }

            public static int GetDamagePercent() {
                return PlayDamagePercentage;
            }
        }

        /// <summary>
        /// Stores five motion-sound percentages with defaults of 50 for attack, finish attack and
        /// avoid, 25 for damage and 100 for blowing; the setters store whatever value they are
        /// given.
        /// </summary>
        public class MotionSound
        {
            private static int playAttackPercentage = 50;
            private static int playFinishAttackPercentage = 50;
            private static int playAvoidPercentage = 50;
            private static int playDamagePercentage = 25;
            private static int playBlowingPercentage = 100;

            public static void ChangeAttackPercent(int percent)
            {
                playAttackPercentage = percent;
            }
            public static void ChangeFinishAttackPercent(int percent)
            {
                playFinishAttackPercentage = percent;
            }
            public static void ChangeAvoidPercent(int percent)
            {
                playAvoidPercentage = percent;
            }
            public static void ChangeDamagePercent(int percent)
            {
                playDamagePercentage = percent;
            }
            public static void ChangeBlowingPercent(int percent)
            {
                playBlowingPercentage = percent;
            }

            public static int GetAttackPercent()
            {
                return playAttackPercentage;
            }
            public static int GetFinishAttackPercent()
            {
                return playFinishAttackPercentage;
            }
            public static int GetAvoidPercent()
            {
                return playAvoidPercentage;
            }
            public static int GetDamagePercent()
            {
                return playDamagePercentage;
            }
            public static int GetBlowingPercent()
            {
                return playBlowingPercentage;
            }


        }
    }
}
