/*
 * Holds a set of debug options as public fields and stores them in Unity PlayerPrefs under the
 * string keys declared as constants. A single instance is created on demand by the static instance
 * property and kept across scene loads. Load reads every key into its field, using a default when
 * the key is absent, and then passes two of the values on to other debug classes. Save writes the
 * fields back, and Reset deletes the keys without touching the fields. Booleans are stored as
 * integers (1 for true, 0 for false) and read back as true for any nonzero value.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// As a MonoBehaviour this class must sit on a GameObject; the instance property builds that
	/// GameObject itself when none exists, so callers reach the settings through instance rather
	/// than adding the component.
	/// </summary>
	public class DebugSettingData : MonoBehaviour
	{
		/// <summary>
		/// Key names for each stored option. Reset, Load and Save spell the same keys as string
		/// literals instead of reading these constants. A key changed here must also be changed in
		/// all three methods, or the value will be written and read under different names.
		/// </summary>
		public const string PREFS_DEBUG_HUD_CONTROL = "HudControl";

		public const string PREFS_DEBUG_SHOW_CLEARED_EPISODES = "ShowClearedEpisodes";

		public const string PREFS_DEBUG_SKIP_DIALOGUE = "SkipDialogue";

		public const string PREFS_DEBUG_SKIP_TUTORIAL = "SkipTutorial";

		public const string PREFS_DEBUG_SHOW_FRIEND_INVITE = "ShowFriendInvite";

		public const string PREFS_DEBUG_SHOW3_D_HOME = "Show3DHome";

		public const string PREFS_DEBUG_ENABLE_OPENING = "EnableOpening";

		public const string PREFS_DEBUG_DEBUG_SOUND = "DebugSound";

		public const string PREFS_DEBUG_DEBUG_SHORTCUT = "DebugShortcut";

		public const string PREFS_DEBUG_GUILD_CHAT_DEBUG_LOG_MODE = "GuildChatDebugLogMode";

		public const string PREFS_DEBUG_TUTORIAL_TEST = "TutorialTest";

		public const string PREFS_DEBUG_CONQUEST_RELOAD = "ConquestReload";

		public const string PREFS_DEBUG_SELECT_STAGE_CONTROL = "SelectStageControl";

		public const string PREFS_DEBUG_TEMPORARY_MAP = "TemporaryMap";

		public const string PREFS_DEBUG_CHANGING_STAGE_TIME = "ChangingStageTime";

		public const string PREFS_DEBUG_CHANGING_STAGE_WEATHER = "ChangingStageWeather";

		public const string PREFS_DEBUG_CHANGING_STAGE_HEAT_HAZE = "ChangingStageHeatHaze";

		public const string PREFS_DEBUG_SELECT_CHARA = "SelectChara";

		public const string PREFS_DEBUG_SELECT_MASTER_CHARA = "SelectMasterChara";

		public const string PREFS_DEBUG_BATTLE_SHORTCUT = "BattleShortcut";

		public const string PREFS_DEBUG_SKIP_PERFORMANCE = "SkipPerformance";

		public const string PREFS_DEBUG_BATTLE_SKIP = "BattleSkip";

		public const string PREFS_DEBUG_BATTLE_TIME_ENABLED = "BattleTimeEnabled";

		public const string PREFS_DEBUG_BATTLE_RESULT = "BattleResult";

		public const string PREFS_DEBUG_BATTLE_DEBUG_MENU = "BattleDebugMenu";

		public const string PREFS_DEBUG_SHOW_LOADING_TIME = "ShowLoadingTime";

		public const string PREFS_DEBUG_SHOW_DEEP_LOADING_TIME = "ShowDeepLoadingTime";

		public const string PREFS_DEBUG_SHOW_S_P_GAUGE = "ShowSPGauge";

		public const string PREFS_DEBUG_SKIP_BATTLE_PERFORMANCE = "SkipBattlePerformance";

		public const string PREFS_DEBUG_SHOW_DEBUG_MESSAGE = "ShowDebugMessage";

		public const string PREFS_DEBUG_SKIP_STORYBOARD = "SkipStoryboard";

		public const string PREFS_DEBUG_MULTI_BATTLE_MODE = "MultiBattleMode";

		public const string PREFS_DEBUG_USE_CHARACTER_ELEMENT = "UseCharacterElement";

		public const string PREFS_DEBUG_SUPPRESS_WEAPON_ELEMENT = "SuppressWeaponElement";

		public const string PREFS_DEBUG_INVISIBLE_CONTROLLER = "InvisibleController";

		public const string PREFS_DEBUG_ASYNC_RES_LOAD = "AsyncResLoad";

		public const string PREFS_DEBUG_U_I_D_OVERRIDE = "UIDOverride";

		public const string PREFS_DEBUG_REVIEW_REMINDER = "ReviewReminder";

		/// <summary>
		/// The four-slot groups that follow are numbered 1 to 4. Each slot has one key for each of
		/// these: master character id, character name, weapon name, skill name, SpAttack name,
		/// motion level and weapon element.
		/// </summary>
		public const string PREFS_DEBUGSELECT_MASTER_CHARA_ID1 = "selectMasterCharaId1";

		public const string PREFS_DEBUGSELECT_MASTER_CHARA_ID2 = "selectMasterCharaId2";

		public const string PREFS_DEBUGSELECT_MASTER_CHARA_ID3 = "selectMasterCharaId3";

		public const string PREFS_DEBUGSELECT_MASTER_CHARA_ID4 = "selectMasterCharaId4";

		public const string PREFS_DEBUG_SELECT_CHARA_NAME1 = "SelectCharaName1";

		public const string PREFS_DEBUG_SELECT_CHARA_NAME2 = "SelectCharaName2";

		public const string PREFS_DEBUG_SELECT_CHARA_NAME3 = "SelectCharaName3";

		public const string PREFS_DEBUG_SELECT_CHARA_NAME4 = "SelectCharaName4";

		public const string PREFS_DEBUG_SELECT_WEAPON_NAME1 = "SelectWeaponName1";

		public const string PREFS_DEBUG_SELECT_WEAPON_NAME2 = "SelectWeaponName2";

		public const string PREFS_DEBUG_SELECT_WEAPON_NAME3 = "SelectWeaponName3";

		public const string PREFS_DEBUG_SELECT_WEAPON_NAME4 = "SelectWeaponName4";

		public const string PREFS_DEBUG_SELECT_SKILL_NAME1 = "SelectSkillName1";

		public const string PREFS_DEBUG_SELECT_SKILL_NAME2 = "SelectSkillName2";

		public const string PREFS_DEBUG_SELECT_SKILL_NAME3 = "SelectSkillName3";

		public const string PREFS_DEBUG_SELECT_SKILL_NAME4 = "SelectSkillName4";

		public const string PREFS_DEBUG_SELECT_SP_ATTACK_NAME1 = "SelectSpAttackName1";

		public const string PREFS_DEBUG_SELECT_SP_ATTACK_NAME2 = "SelectSpAttackName2";

		public const string PREFS_DEBUG_SELECT_SP_ATTACK_NAME3 = "SelectSpAttackName3";

		public const string PREFS_DEBUG_SELECT_SP_ATTACK_NAME4 = "SelectSpAttackName4";

		public const string PREFS_DEBUG_SELECT_MOTION_LV1 = "SelectMotionLv1";

		public const string PREFS_DEBUG_SELECT_MOTION_LV2 = "SelectMotionLv2";

		public const string PREFS_DEBUG_SELECT_MOTION_LV3 = "SelectMotionLv3";

		public const string PREFS_DEBUG_SELECT_MOTION_LV4 = "SelectMotionLv4";

		public const string PREFS_DEBUG_SELECT_WEAPON_ELEMENT1 = "SelectWeaponElement1";

		public const string PREFS_DEBUG_SELECT_WEAPON_ELEMENT2 = "SelectWeaponElement2";

		public const string PREFS_DEBUG_SELECT_WEAPON_ELEMENT3 = "SelectWeaponElement3";

		public const string PREFS_DEBUG_SELECT_WEAPON_ELEMENT4 = "SelectWeaponElement4";

		/// <summary>
		/// Current option values, one field per key. They change only through direct assignment or
		/// when Load overwrites them from PlayerPrefs; Reset leaves them as they are. This flag is
		/// one of two that ApplySettings acts on: on Load, true creates the debug HUD and false
		/// closes it.
		/// </summary>
		public bool hudControl;

		public bool showClearedEpisodes;

		public bool skipDialogue;

		public bool skipTutorial;

		public bool showFriendInvite;

		public bool show3DHome;

		public bool enableOpening;

		/// <summary>
		/// Stored as a string, not as a 0/1 flag; Load sets it to the text "0" when the key is
		/// missing.
		/// </summary>
		public string debugSound;

		/// <summary>
		/// Unlike the other flags, Load defaults this one to true, so a device that has never saved
		/// settings starts with it on.
		/// </summary>
		public bool debugShortcut;

		public bool guildChatDebugLogMode;

		/// <summary>
		/// Also stored as a string, with a default of the text "0" when the key is absent.
		/// </summary>
		public string tutorialTest;

		public bool conquestReload;

		public bool selectStageControl;

		public bool temporaryMap;

		/// <summary>
		/// The three stage fields are free-form strings that Load sets to an empty string when
		/// their keys are missing.
		/// </summary>
		public string changingStageTime;

		public string changingStageWeather;

		public string changingStageHeatHaze;

		/// <summary>
		/// Load copies this flag into DebugSelectCharacterData.CharacterSelectModeEnable through
		/// ApplySettings.
		/// </summary>
		public bool selectChara;

		public bool selectMasterChara;

		public bool battleShortcut;

		public bool skipPerformance;

		public bool battleSkip;

		public bool battleTimeEnabled;

		public bool battleResult;

		public bool battleDebugMenu;

		public bool showLoadingTime;

		public bool showDeepLoadingTime;

		public bool showSPGauge;

		public bool skipBattlePerformance;

		public bool showDebugMessage;

		public bool skipStoryboard;

		public bool multiBattleMode;

		public bool useCharacterElement;

		public bool suppressWeaponElement;

		public bool invisibleController;

		public bool asyncResLoad;

		/// <summary>
		/// A plain integer stored as is, not a flag; it reads as 0 when the key is missing.
		/// </summary>
		public int uIDOverride;

		public bool reviewReminder;

		/// <summary>
		/// Slot integers such as these ids, motion levels and weapon elements read as 0 when their
		/// keys are absent.
		/// </summary>
		public int selectMasterCharaId1;

		public int selectMasterCharaId2;

		public int selectMasterCharaId3;

		public int selectMasterCharaId4;

		/// <summary>
		/// Slot strings read as an empty string when their keys are absent.
		/// </summary>
		public string selectCharaName1;

		public string selectCharaName2;

		public string selectCharaName3;

		public string selectCharaName4;

		public string selectWeaponName1;

		public string selectWeaponName2;

		public string selectWeaponName3;

		public string selectWeaponName4;

		public string selectSkillName1;

		public string selectSkillName2;

		public string selectSkillName3;

		public string selectSkillName4;

		public string selectSpAttackName1;

		public string selectSpAttackName2;

		public string selectSpAttackName3;

		public string selectSpAttackName4;

		public int selectMotionLv1;

		public int selectMotionLv2;

		public int selectMotionLv3;

		public int selectMotionLv4;

		public int selectWeaponElement1;

		public int selectWeaponElement2;

		public int selectWeaponElement3;

		public int selectWeaponElement4;

		private const int BATTLE_TIME_IN_SECONDS_DEFAULT = 90;

		/// <summary>
		/// Backing field for the singleton. It can still hold a reference whose GameObject Unity
		/// has destroyed; the getter treats that case as null.
		/// </summary>
		private static DebugSettingData instance_;

		/// <summary>
		/// Set by OnApplicationQuit and never cleared in this class. Once true, the getter stops
		/// creating new instances for the rest of the run.
		/// </summary>
		private static bool onApplicationQuit_;

		public static DebugSettingData instance
		{
			get
			{
				// The casts to UnityEngine.Object make the comparison use Unity's overloaded
				// equality, so a destroyed component counts as null and gets replaced. After quit
				// begins, the stored value is returned as is, and it may be null.
				if ((Object)instance_ == (Object)null && !onApplicationQuit_)
				{
					// A fresh instance keeps C# defaults (false, 0 and null strings) because the
					// getter never calls Load. Callers must call Load to get the stored values.
					GameObject gameObject = new GameObject("DebugSettingData");
					instance_ = gameObject.AddComponent<DebugSettingData>();
					// Marking the GameObject to survive scene loads means the same instance is
					// returned after a scene change instead of a new one with default values.
					Object.DontDestroyOnLoad(gameObject);
				}
				return instance_;
			}
		}

		/// <summary>
		/// Unity sends this message when the application begins to quit. Setting the flag here
		/// stops any code that reaches instance during teardown from creating a new GameObject.
		/// </summary>
		private void OnApplicationQuit()
		{
			onApplicationQuit_ = true;
		}

		/// <summary>
		/// Deletes every stored key. Field values and the HUD state stay as they are until the next
		/// Load, which then sees only defaults. For example, after Reset followed by Load,
		/// hudControl becomes false and debugShortcut becomes true.
		/// </summary>
		public void Reset()
		{
			PlayerPrefs.DeleteKey("HudControl");
			PlayerPrefs.DeleteKey("ShowClearedEpisodes");
			PlayerPrefs.DeleteKey("SkipDialogue");
			PlayerPrefs.DeleteKey("SkipTutorial");
			PlayerPrefs.DeleteKey("ShowFriendInvite");
			PlayerPrefs.DeleteKey("Show3DHome");
			PlayerPrefs.DeleteKey("EnableOpening");
			PlayerPrefs.DeleteKey("DebugSound");
			PlayerPrefs.DeleteKey("DebugShortcut");
			PlayerPrefs.DeleteKey("GuildChatDebugLogMode");
			PlayerPrefs.DeleteKey("TutorialTest");
			PlayerPrefs.DeleteKey("ConquestReload");
			PlayerPrefs.DeleteKey("SelectStageControl");
			PlayerPrefs.DeleteKey("TemporaryMap");
			PlayerPrefs.DeleteKey("ChangingStageTime");
			PlayerPrefs.DeleteKey("ChangingStageWeather");
			PlayerPrefs.DeleteKey("ChangingStageHeatHaze");
			PlayerPrefs.DeleteKey("SelectChara");
			PlayerPrefs.DeleteKey("SelectMasterChara");
			PlayerPrefs.DeleteKey("BattleShortcut");
			PlayerPrefs.DeleteKey("SkipPerformance");
			PlayerPrefs.DeleteKey("BattleSkip");
			PlayerPrefs.DeleteKey("BattleTimeEnabled");
			PlayerPrefs.DeleteKey("BattleResult");
			PlayerPrefs.DeleteKey("BattleDebugMenu");
			PlayerPrefs.DeleteKey("ShowLoadingTime");
			PlayerPrefs.DeleteKey("ShowDeepLoadingTime");
			PlayerPrefs.DeleteKey("ShowSPGauge");
			PlayerPrefs.DeleteKey("SkipBattlePerformance");
			PlayerPrefs.DeleteKey("ShowDebugMessage");
			PlayerPrefs.DeleteKey("SkipStoryboard");
			PlayerPrefs.DeleteKey("MultiBattleMode");
			PlayerPrefs.DeleteKey("UseCharacterElement");
			PlayerPrefs.DeleteKey("SuppressWeaponElement");
			PlayerPrefs.DeleteKey("InvisibleController");
			PlayerPrefs.DeleteKey("AsyncResLoad");
			PlayerPrefs.DeleteKey("UIDOverride");
			PlayerPrefs.DeleteKey("ReviewReminder");
			PlayerPrefs.DeleteKey("selectMasterCharaId1");
			PlayerPrefs.DeleteKey("selectMasterCharaId2");
			PlayerPrefs.DeleteKey("selectMasterCharaId3");
			PlayerPrefs.DeleteKey("selectMasterCharaId4");
			PlayerPrefs.DeleteKey("SelectCharaName1");
			PlayerPrefs.DeleteKey("SelectCharaName2");
			PlayerPrefs.DeleteKey("SelectCharaName3");
			PlayerPrefs.DeleteKey("SelectCharaName4");
			PlayerPrefs.DeleteKey("SelectWeaponName1");
			PlayerPrefs.DeleteKey("SelectWeaponName2");
			PlayerPrefs.DeleteKey("SelectWeaponName3");
			PlayerPrefs.DeleteKey("SelectWeaponName4");
			PlayerPrefs.DeleteKey("SelectSkillName1");
			PlayerPrefs.DeleteKey("SelectSkillName2");
			PlayerPrefs.DeleteKey("SelectSkillName3");
			PlayerPrefs.DeleteKey("SelectSkillName4");
			PlayerPrefs.DeleteKey("SelectSpAttackName1");
			PlayerPrefs.DeleteKey("SelectSpAttackName2");
			PlayerPrefs.DeleteKey("SelectSpAttackName3");
			PlayerPrefs.DeleteKey("SelectSpAttackName4");
			PlayerPrefs.DeleteKey("SelectMotionLv1");
			PlayerPrefs.DeleteKey("SelectMotionLv2");
			PlayerPrefs.DeleteKey("SelectMotionLv3");
			PlayerPrefs.DeleteKey("SelectMotionLv4");
			PlayerPrefs.DeleteKey("SelectWeaponElement1");
			PlayerPrefs.DeleteKey("SelectWeaponElement2");
			PlayerPrefs.DeleteKey("SelectWeaponElement3");
			PlayerPrefs.DeleteKey("SelectWeaponElement4");
		}

		/// <summary>
		/// Replaces every field with its stored value or the default given in each call. Any edits
		/// made to the fields since the last Save are lost, so a caller that wants its edits kept
		/// and applied must call Save first and then Load.
		/// </summary>
		public void Load()
		{
			// Booleans are decoded as "not zero". A stored 1 gives true, a missing key falls back
			// to 0 and gives false, and any other stored integer, such as 5, also gives true.
			hudControl = (PlayerPrefs.GetInt("HudControl", 0) != 0);
			showClearedEpisodes = (PlayerPrefs.GetInt("ShowClearedEpisodes", 0) != 0);
			skipDialogue = (PlayerPrefs.GetInt("SkipDialogue", 0) != 0);
			skipTutorial = (PlayerPrefs.GetInt("SkipTutorial", 0) != 0);
			showFriendInvite = (PlayerPrefs.GetInt("ShowFriendInvite", 0) != 0);
			show3DHome = (PlayerPrefs.GetInt("Show3DHome", 0) != 0);
			enableOpening = (PlayerPrefs.GetInt("EnableOpening", 0) != 0);
			// String options use a second argument as the fallback, so a missing key gives the
			// text "0" here rather than null.
			debugSound = PlayerPrefs.GetString("DebugSound", "0");
			debugShortcut = (PlayerPrefs.GetInt("DebugShortcut", 1) != 0);
			guildChatDebugLogMode = (PlayerPrefs.GetInt("GuildChatDebugLogMode", 0) != 0);
			tutorialTest = PlayerPrefs.GetString("TutorialTest", "0");
			conquestReload = (PlayerPrefs.GetInt("ConquestReload", 0) != 0);
			selectStageControl = (PlayerPrefs.GetInt("SelectStageControl", 0) != 0);
			temporaryMap = (PlayerPrefs.GetInt("TemporaryMap", 0) != 0);
			// The stage strings fall back to string.Empty, so after Load these fields are never
			// null even when nothing was ever saved.
			changingStageTime = PlayerPrefs.GetString("ChangingStageTime", string.Empty);
			changingStageWeather = PlayerPrefs.GetString("ChangingStageWeather", string.Empty);
			changingStageHeatHaze = PlayerPrefs.GetString("ChangingStageHeatHaze", string.Empty);
			selectChara = (PlayerPrefs.GetInt("SelectChara", 0) != 0);
			selectMasterChara = (PlayerPrefs.GetInt("SelectMasterChara", 0) != 0);
			battleShortcut = (PlayerPrefs.GetInt("BattleShortcut", 0) != 0);
			skipPerformance = (PlayerPrefs.GetInt("SkipPerformance", 0) != 0);
			battleSkip = (PlayerPrefs.GetInt("BattleSkip", 0) != 0);
			battleTimeEnabled = (PlayerPrefs.GetInt("BattleTimeEnabled", 0) != 0);
			battleResult = (PlayerPrefs.GetInt("BattleResult", 0) != 0);
			battleDebugMenu = (PlayerPrefs.GetInt("BattleDebugMenu", 0) != 0);
			showLoadingTime = (PlayerPrefs.GetInt("ShowLoadingTime", 0) != 0);
			showDeepLoadingTime = (PlayerPrefs.GetInt("ShowDeepLoadingTime", 0) != 0);
			showSPGauge = (PlayerPrefs.GetInt("ShowSPGauge", 0) != 0);
			skipBattlePerformance = (PlayerPrefs.GetInt("SkipBattlePerformance", 0) != 0);
			showDebugMessage = (PlayerPrefs.GetInt("ShowDebugMessage", 0) != 0);
			skipStoryboard = (PlayerPrefs.GetInt("SkipStoryboard", 0) != 0);
			multiBattleMode = (PlayerPrefs.GetInt("MultiBattleMode", 0) != 0);
			useCharacterElement = (PlayerPrefs.GetInt("UseCharacterElement", 0) != 0);
			suppressWeaponElement = (PlayerPrefs.GetInt("SuppressWeaponElement", 0) != 0);
			invisibleController = (PlayerPrefs.GetInt("InvisibleController", 0) != 0);
			asyncResLoad = (PlayerPrefs.GetInt("AsyncResLoad", 0) != 0);
			// This integer is passed through without conversion, and 0 is the value when the key
			// is missing.
			uIDOverride = PlayerPrefs.GetInt("UIDOverride", 0);
			reviewReminder = (PlayerPrefs.GetInt("ReviewReminder", 0) != 0);
			// These four keys start with a lowercase letter, unlike their neighbours. Save and
			// Reset use the same spelling, and all three places must keep matching.
			selectMasterCharaId1 = PlayerPrefs.GetInt("selectMasterCharaId1", 0);
			selectMasterCharaId2 = PlayerPrefs.GetInt("selectMasterCharaId2", 0);
			selectMasterCharaId3 = PlayerPrefs.GetInt("selectMasterCharaId3", 0);
			selectMasterCharaId4 = PlayerPrefs.GetInt("selectMasterCharaId4", 0);
			selectCharaName1 = PlayerPrefs.GetString("SelectCharaName1", string.Empty);
			selectCharaName2 = PlayerPrefs.GetString("SelectCharaName2", string.Empty);
			selectCharaName3 = PlayerPrefs.GetString("SelectCharaName3", string.Empty);
			selectCharaName4 = PlayerPrefs.GetString("SelectCharaName4", string.Empty);
			selectWeaponName1 = PlayerPrefs.GetString("SelectWeaponName1", string.Empty);
			selectWeaponName2 = PlayerPrefs.GetString("SelectWeaponName2", string.Empty);
			selectWeaponName3 = PlayerPrefs.GetString("SelectWeaponName3", string.Empty);
			selectWeaponName4 = PlayerPrefs.GetString("SelectWeaponName4", string.Empty);
			selectSkillName1 = PlayerPrefs.GetString("SelectSkillName1", string.Empty);
			selectSkillName2 = PlayerPrefs.GetString("SelectSkillName2", string.Empty);
			selectSkillName3 = PlayerPrefs.GetString("SelectSkillName3", string.Empty);
			selectSkillName4 = PlayerPrefs.GetString("SelectSkillName4", string.Empty);
			selectSpAttackName1 = PlayerPrefs.GetString("SelectSpAttackName1", string.Empty);
			selectSpAttackName2 = PlayerPrefs.GetString("SelectSpAttackName2", string.Empty);
			selectSpAttackName3 = PlayerPrefs.GetString("SelectSpAttackName3", string.Empty);
			selectSpAttackName4 = PlayerPrefs.GetString("SelectSpAttackName4", string.Empty);
			selectMotionLv1 = PlayerPrefs.GetInt("SelectMotionLv1", 0);
			selectMotionLv2 = PlayerPrefs.GetInt("SelectMotionLv2", 0);
			selectMotionLv3 = PlayerPrefs.GetInt("SelectMotionLv3", 0);
			selectMotionLv4 = PlayerPrefs.GetInt("SelectMotionLv4", 0);
			selectWeaponElement1 = PlayerPrefs.GetInt("SelectWeaponElement1", 0);
			selectWeaponElement2 = PlayerPrefs.GetInt("SelectWeaponElement2", 0);
			selectWeaponElement3 = PlayerPrefs.GetInt("SelectWeaponElement3", 0);
			selectWeaponElement4 = PlayerPrefs.GetInt("SelectWeaponElement4", 0);
			// Runs after every field has been read, so the HUD and character-select mode follow
			// the freshly loaded hudControl and selectChara values.
			ApplySettings();
		}

		/// <summary>
		/// Writes every field back under its key. It does not call ApplySettings, so a changed
		/// hudControl or selectChara has no effect on the HUD or character-select mode until Load
		/// runs.
		/// </summary>
		public void Save()
		{
			// Flags are encoded as 1 or 0, which Load turns back into the same boolean through its
			// nonzero test.
			PlayerPrefs.SetInt("HudControl", hudControl ? 1 : 0);
			PlayerPrefs.SetInt("ShowClearedEpisodes", showClearedEpisodes ? 1 : 0);
			PlayerPrefs.SetInt("SkipDialogue", skipDialogue ? 1 : 0);
			PlayerPrefs.SetInt("SkipTutorial", skipTutorial ? 1 : 0);
			PlayerPrefs.SetInt("ShowFriendInvite", showFriendInvite ? 1 : 0);
			PlayerPrefs.SetInt("Show3DHome", show3DHome ? 1 : 0);
			PlayerPrefs.SetInt("EnableOpening", enableOpening ? 1 : 0);
			// String fields are written as they stand. After Load they hold the fallback text, and
			// before any Load they hold whatever the caller assigned.
			PlayerPrefs.SetString("DebugSound", debugSound);
			PlayerPrefs.SetInt("DebugShortcut", debugShortcut ? 1 : 0);
			PlayerPrefs.SetInt("GuildChatDebugLogMode", guildChatDebugLogMode ? 1 : 0);
			PlayerPrefs.SetString("TutorialTest", tutorialTest);
			PlayerPrefs.SetInt("ConquestReload", conquestReload ? 1 : 0);
			PlayerPrefs.SetInt("SelectStageControl", selectStageControl ? 1 : 0);
			PlayerPrefs.SetInt("TemporaryMap", temporaryMap ? 1 : 0);
			PlayerPrefs.SetString("ChangingStageTime", changingStageTime);
			PlayerPrefs.SetString("ChangingStageWeather", changingStageWeather);
			PlayerPrefs.SetString("ChangingStageHeatHaze", changingStageHeatHaze);
			PlayerPrefs.SetInt("SelectChara", selectChara ? 1 : 0);
			PlayerPrefs.SetInt("SelectMasterChara", selectMasterChara ? 1 : 0);
			PlayerPrefs.SetInt("BattleShortcut", battleShortcut ? 1 : 0);
			PlayerPrefs.SetInt("SkipPerformance", skipPerformance ? 1 : 0);
			PlayerPrefs.SetInt("BattleSkip", battleSkip ? 1 : 0);
			PlayerPrefs.SetInt("BattleTimeEnabled", battleTimeEnabled ? 1 : 0);
			PlayerPrefs.SetInt("BattleResult", battleResult ? 1 : 0);
			PlayerPrefs.SetInt("BattleDebugMenu", battleDebugMenu ? 1 : 0);
			PlayerPrefs.SetInt("ShowLoadingTime", showLoadingTime ? 1 : 0);
			PlayerPrefs.SetInt("ShowDeepLoadingTime", showDeepLoadingTime ? 1 : 0);
			PlayerPrefs.SetInt("ShowSPGauge", showSPGauge ? 1 : 0);
			PlayerPrefs.SetInt("SkipBattlePerformance", skipBattlePerformance ? 1 : 0);
			PlayerPrefs.SetInt("ShowDebugMessage", showDebugMessage ? 1 : 0);
			PlayerPrefs.SetInt("SkipStoryboard", skipStoryboard ? 1 : 0);
			PlayerPrefs.SetInt("MultiBattleMode", multiBattleMode ? 1 : 0);
			PlayerPrefs.SetInt("UseCharacterElement", useCharacterElement ? 1 : 0);
			PlayerPrefs.SetInt("SuppressWeaponElement", suppressWeaponElement ? 1 : 0);
			PlayerPrefs.SetInt("InvisibleController", invisibleController ? 1 : 0);
			PlayerPrefs.SetInt("AsyncResLoad", asyncResLoad ? 1 : 0);
			// The integer fields, this one and the slot values below, round-trip unchanged through
			// SetInt and GetInt.
			PlayerPrefs.SetInt("UIDOverride", uIDOverride);
			PlayerPrefs.SetInt("ReviewReminder", reviewReminder ? 1 : 0);
			PlayerPrefs.SetInt("selectMasterCharaId1", selectMasterCharaId1);
			PlayerPrefs.SetInt("selectMasterCharaId2", selectMasterCharaId2);
			PlayerPrefs.SetInt("selectMasterCharaId3", selectMasterCharaId3);
			PlayerPrefs.SetInt("selectMasterCharaId4", selectMasterCharaId4);
			PlayerPrefs.SetString("SelectCharaName1", selectCharaName1);
			PlayerPrefs.SetString("SelectCharaName2", selectCharaName2);
			PlayerPrefs.SetString("SelectCharaName3", selectCharaName3);
			PlayerPrefs.SetString("SelectCharaName4", selectCharaName4);
			PlayerPrefs.SetString("SelectWeaponName1", selectWeaponName1);
			PlayerPrefs.SetString("SelectWeaponName2", selectWeaponName2);
			PlayerPrefs.SetString("SelectWeaponName3", selectWeaponName3);
			PlayerPrefs.SetString("SelectWeaponName4", selectWeaponName4);
			PlayerPrefs.SetString("SelectSkillName1", selectSkillName1);
			PlayerPrefs.SetString("SelectSkillName2", selectSkillName2);
			PlayerPrefs.SetString("SelectSkillName3", selectSkillName3);
			PlayerPrefs.SetString("SelectSkillName4", selectSkillName4);
			PlayerPrefs.SetString("SelectSpAttackName1", selectSpAttackName1);
			PlayerPrefs.SetString("SelectSpAttackName2", selectSpAttackName2);
			PlayerPrefs.SetString("SelectSpAttackName3", selectSpAttackName3);
			PlayerPrefs.SetString("SelectSpAttackName4", selectSpAttackName4);
			PlayerPrefs.SetInt("SelectMotionLv1", selectMotionLv1);
			PlayerPrefs.SetInt("SelectMotionLv2", selectMotionLv2);
			PlayerPrefs.SetInt("SelectMotionLv3", selectMotionLv3);
			PlayerPrefs.SetInt("SelectMotionLv4", selectMotionLv4);
			PlayerPrefs.SetInt("SelectWeaponElement1", selectWeaponElement1);
			PlayerPrefs.SetInt("SelectWeaponElement2", selectWeaponElement2);
			PlayerPrefs.SetInt("SelectWeaponElement3", selectWeaponElement3);
			PlayerPrefs.SetInt("SelectWeaponElement4", selectWeaponElement4);
		}

		/// <summary>
		/// Pushes the loaded values out to other debug classes. Load is the only caller here, so
		/// these classes track the fields only at the moment of each Load.
		/// </summary>
		private void ApplySettings()
		{
			// Each Load takes one of these two branches: true asks DebugHud to create itself if it
			// is not already present, and false asks it to close.
			if (hudControl)
			{
				DebugHud.CreateUnlessExists();
			}
			else
			{
				DebugHud.Close();
			}
			// A one-way copy of the flag. Later assignments to selectChara do not reach
			// DebugSelectCharacterData until the next Load.
			DebugSelectCharacterData.CharacterSelectModeEnable = selectChara;
		}
	}
}
