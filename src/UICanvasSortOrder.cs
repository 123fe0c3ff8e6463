/*
 * Gives each screen and overlay a numeric sort order, from WorldMap at zero up to TapEffect at
 * 30000. Values fall into rough bands, but they are not declared in numeric order, and many names
 * share one value.
 */
namespace Jalsato.Service.Noraneco
{
	public enum UICanvasSortOrder
	{
		WorldMap = 0,
		WorldMapBlackCorner = 90,

		TemporaryBackground = 100,
		HomeBg = 101,
		HomeEffect = 102,
		HomeBgShade = 103,
		Home = 104,
		/// <summary>
		/// GuildHome equals Home at 104; when two names share a value, casting that number back to
		/// the enum or calling ToString may give either name, so compare values, not names.
		/// </summary>
		GuildHome = 104,
		GuildShop = 110,
		GuildRanking = 120,
		GuildProfile = 200,
		/// <summary>
		/// ConquestPortal at 100 sits below the guild screens declared before it and shares
		/// TemporaryBackground's value.
		/// </summary>
		ConquestPortal = 100,
		ConquestGuildMiniChat = 101,

		Battle = 300,
		BattleSerif = 301,
		BattleMissionBg = 302,
		BattleResult = 303,
		BattleMissionPerformance = 304,
		BattlePerformerSkip = 400,
		ConquestCityInfo = 400,
		ConquestNationInfo = 401,
		ConquestCityBattleFront = 410,
		CityDominion = 500,

		CityMove = 500,
		CityMoveConfirm = 501,
		CityMoveShorten = 502,
		/// <summary>
		/// CityAttackConfirm at 302 lies in the battle band, equal to BattleMissionBg, not among
		/// the city move values around it.
		/// </summary>
		CityAttackConfirm = 302,
		EventQuestBg = 600,
		EventQuest = 601,
		UpgradeWeaponBg = 600,
		UpgradeWeapon = 601,
		UpgradeWeaponMaterialSelect = 602,
		UpgradeWeaponMaterialList = 603,
		UpgradeWeaponEffect = 604,
		UpgradeWeaponResult = 605,
		CharaDeckBg = 600,
		CharaDeck = 601,
		ConquestDeck = 601,
		BattleDeckSelectBg = 600,
		BattleDeckSelect = 601,
		BattleHelperList = 610,

		CharaDeckList = 602,
		ChangeEquipmentList = 603,

		CharaUpgradeCharaEffect = 602,
		CharaUpgrade = 603,
		CharaEvolution = 604,

		CharaDetail = 606,
		WeaponDetail = 607,
		CityMoveComplete = 1000,
		CharaSkillList = 1108,
		WeaponPassiveSkill = 1109,
		HomeSideMenu = 1200,
		GeneralPopup = 1300,
		OverGeneralPopup = 1300,
		QuestMap = 1500,
		QuestMapHelperListBg = 1501,
		QuestMapHelperList = 1502,
		QuestMapBattleDeckSelect = 1503,

		ExpeditionMap = 1501,
		ExpeditionDeckList = 1502,
		ExpeditionWeaponList = 1503,
		ExpeditionTeamList = 1504,
		ExpeditionTeamEdit = 1505,
		ExpeditionBattleDeckSelect = 1506,
		GuildBattleHome = 1501,

		/// <summary>
		/// GachaList at 200 equals GuildProfile, though it is declared after the 1500 band.
		/// </summary>
		GachaList = 200,
		ItemShop = 1000,
		TutorialNavi = 4000,
		CommonFrame = 9000,
		LoginBonus = 9001,
		GuildRankigResult = 9001,
		OpenTreasureBox = 9002,
		EventMask = 9009,
		UnderModalWindow = 9010,
		ModalWindow = 9011,
		OverModalWindow = 9012,
		TopModalWindow = 9013,
		GuildChat = 9101,
		StoryBoard = 9102,
		QuestMapCapterBg = 9001,
		TutorialFrame = 9100,
		Tips = 9101,
		UnderCommunication = 13900,
		NowLoading = 14000,

		CommonLoading = 14100,
		InputGuard = 15102,
		PlayerNameEditor = 15200,
		DebugSettingWindow = 19000,
		BattleDebugWindow = 19000,
		DebugLauncher = 19000,
		DebugStageSelect = 19000,
		DebugBattleCharaSelect = 19000,
		Movie = 19999,
		WebView = 20000,

		ErrorPopup = 21001,
		TapEffect = 30000
	}
}
