namespace Jalsato.Service.Noraneco.ServerAPI {
	/// <summary>
	/// Server result codes, grouped by numeric range per domain: below 2000 common, 2000s battle,
	/// 4000s weapon, 5000s city, 6000s guild, 10000s items and friends, and six-digit codes for
	/// expedition, story, mission and login bonus.
	/// </summary>
	public enum Error {
		/// <summary>
		/// -1 means no response arrived; NONE (0) is success.
		/// </summary>
		NO_RESPONSE = -1,

		NONE = 0,
		/// <summary>
		/// UNDER_MAINTENANCE is 1 and IS_MAINTENANCE is 1015, two separate maintenance codes.
		/// </summary>
		UNDER_MAINTENANCE = 1,
		HTTP_AUTH_FAILED = 3, // HTTP認証に失敗
		/// <summary>
		/// Authentication failed because the client clock is not synchronized with the server.
		/// </summary>
		HTTP_AUTH_FAILED_TIME_NOT_SYNCED = 4, // HTTP認証に失敗-時刻未同期
		PLAYER_NOT_FOUND = 1002, // プレイヤーが見つからない
		INVALID_PARAMETER = 1003, // 不正なパラメータ
		DATA_NOT_FOUND = 1004, // データが見つからない
		PLAYER_CHARACTER_NOT_FOUND = 1006, // プレイヤーキャラクターが見つからない
		NAME_INVALID = 1007, // 名前が不正
		RESOURCE_INSUFFICIENT = 1008, // 資源不足-presentNum
		RESOURCE_INCONSISTENT = 1010, // 資源の整合性がとれない
		/// <summary>
		/// The client's master data hash does not match the server's.
		/// </summary>
		INCORRECT_MASTER_HASH = 1012, // マスターハッシュが一致しない
		CURRENCY_INVALID = 1013, // 通貨データが不正
		APP_VERSION_INVALID = 1014, // アプリのバージョンが不正
		IS_MAINTENANCE = 1015, // サーバーメンテナンス中
		ITEM_NOT_FOUND = 1016, // 所持していないアイテム
		EXCEEDING_LIMIT = 1017, // 上限を超えている
		INVALID_DATA = 1019, // 不正なデータ

		// ------- 1999 End of common error -------

		BATTLE_SERIALNUMBER_NOT_FOUND = 2003, // 戦闘情報がみつからない
		BATTLE_MEMBER_NOT_FOUND = 2004, // 戦闘メンバーが見つからない
		INVALID_BATTLE_MEMBER = 2005, // 不正な戦闘メンバー
		BATTLE_ALREADY_FINISHED = 2008, // 既に戦闘終了

		// ------- 2999 End of battle error -------

		WEAPON_INVALID = 4001, // 不正な武器指定
		WEAPON_NOT_FOUND = 4002, // 武器データが存在しない
		WEAPON_EQUIP_INVALID = 4003, // 不正な装着指定
		WEAPON_CATEGORY_INVALID = 4006, // 合成時の武器カテゴリーが不正
		WEAPON_PART_INVALID = 4007, // 進化時の武器パートが不正

		// ------- 4999 End of weapon error -------

		WORLD_CITY_NOT_FOUND = 5000, // 都市が見つからない
		IS_ALREADY_MOVING = 5001, // キャラクターを移動中
		IS_NOT_MOVING = 5002, // キャラクターが移動中以外
		MOVING_NOT_FINISHED = 5003, // 移動が完了していない
		IS_NOT_YOUR_COUNTRY = 5004, // 自国の都市でない
		MOVE_TIME_NOT_CORRECT = 5005, // 移動に掛かる時間がおかしい
		TARGET_CITY_UNREACHABLE = 5006, // 目的都市到達できない
		IS_YOUR_COUNTRY = 5007, // 他国の都市ではない
		COOLDOWN = 5015, // クールダウン中

		// ------- 5999 End of city error -------

		GUILD_OWNER = 6000, // ギルドオーナー
		NOT_GUILD_MEMBER = 6001, // ギルドメンバーではない
		OTHER_GUILD_MEMBER = 6002, // 他のギルドのメンバー
		GUILD_IS_FULL = 6003, // ギルド満員
		NOT_JOINED_GUILD = 6004, // ギルドに参加していない
		INVALID_GUILD_CHAT_MESSAGE_TYPE = 6005, // ギルドチャットのメッセージが不正
		GUILD_MEMBER_ROLE_NO_PERMISSION = 6006, // ギルド権限なし
		GUILD_MEMBER = 6007, // このギルドのメンバー
		OPERATION_RESTRICTED = 6008, // 操作が制限されている
		CONQUEST_NOT_REGISTERED = 6010, // 領土戦に参加していない
		GUILD_NAME_DUPLICATED = 6014, // ギルド名重複
		GUILD_LEVEL_INSUFFICIENT = 6015, // ギルドレベル不足
		GUILD_TITLE_DUPLICATED = 6016, // ギルドメンバー肩書き重複
		GUILD_CONQUEST_POSITION_NOT_EMPTY = 6020, // ギルド領土戦進軍位置既に選択済み
		GUILD_CONQUEST_POSITION_INVALID = 6021, // ギルド領土戦進軍位置不正
		GUILD_NOT_FOUND = 6023, // ギルドが見つからない
		GUILD_JOIN_REQUEST_IS_FULL = 6024, // 参加リクエスト満員
		/// <summary>
		/// The discounted item has already been bought.
		/// </summary>
		GUILD_SHOP_SOLD_OUT = 6025, // 割引対象商品が購入済み
		GUILD_BATTLE_TRANSFERRED = 6026, // ギルドバトル移管済み
		GUILD_BATTLE_IS_OUT_OF_PERIOD = 6027, // ギルドバトル期間外
		GUILD_BATTLE_IS_FULL = 6028, // ギルドバトル対戦相手満員

		// ------- 6999 End of guild error -------

		ITEM_EFFECT_DUPLICATED = 10000, // アイテム効果重複
		ITEM_QUANTITY_INVALID = 10001, // 購入、使用時のアイテム個数が不正(1以上)
		FRIEND_DUPLICATED = 10100, // 既に友達
		FRIEND_REQUEST_DUPLICATED = 10101, // 既にリクエスト送信している
		/// <summary>
		/// Both players already have requests pending to each other.
		/// </summary>
		FRIEND_REQUEST_EACH_OTHER = 10102,
		FRIEND_IS_FULL = 10103, // 友達満員
		FRIEND_REQUEST_IS_FULL = 10104, // リクエスト満員
		TARGET_FRIEND_IS_FULL = 10105, // 相手が友達満員
		TARGET_FRIEND_REQUEST_IS_FULL = 10106, // 相手のリクエスト満員

		EXPEDITION_START_DUPLICATED = 101000, // 遠征中
		EXPEDITION_NOT_STARTED = 101001, // 遠征していない
		EXPEDITION_TEAM_CHANGED = 101002, // 編成が変更された
		EXPEDITION_TEAM_MEMBER_FULL = 101003, // 選択可能人数以上
		EXPEDITION_DECK_MEMBER_FULL = 101004, // 武器所持数オーバー
		EXPEDITION_DECK_COST_OVER = 101005, // コスト以上
		EXPEDITION_PROGRESS_INVALID = 101006, // 進捗(achievement)がおかしい

		STORY_CAN_NOT_PLAY_YET = 102000, // ストーリー再生できない
		STORY_IS_OUT_OF_PERIOD = 102001, // ストーリー再生可能期間じゃない
		WEEKLY_STORY_CAN_NOT_PLAY_YET = 102006, // WeeklyStoryの曜日が違う
		STORY_TYPE_INVALID = 102007, // ストーリー種別が不正

		// ------- gameCore challenge error -------

		MISSION_NOT_ACCOMPLISHED = 103000, // 達成していないミッション
		MISSION_ALREADY_COMPLETED = 103001, // クリア済
		MISSION_IS_OUT_OF_PERIOD = 103002, // 期間外

		// player/mission/complete reports these per mission; the server answers with the mission codes above.
		PLAYER_MISSION_NOT_ACCOMPLISHED = MISSION_NOT_ACCOMPLISHED,
		PLAYER_MISSION_ALREADY_COMPLETED = MISSION_ALREADY_COMPLETED,
		PLAYER_MISSION_IS_OUT_OF_PERIOD = MISSION_IS_OUT_OF_PERIOD,

		/// <summary>
		/// Login bonus could not be granted because the clock is not synchronized.
		/// </summary>
		LOGIN_BONUS_TIME_NOT_SYNCED = 104000, // ログインボーナスの時刻未同期
	};
}
