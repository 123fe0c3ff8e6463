/*
 * Lists the results that the game-side checks and operations report, with Ok at zero for success
 * and Unknown and Other as the last two codes.
 */
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco.GameData
{
	public enum ErrorCode {
		/// <summary>
		/// Zero is the default for any unset ErrorCode field or variable, so an unassigned result
		/// reads as Ok.
		/// </summary>
		Ok = 0,
		InvalidData = 1,
		InvalidParameter = 2,
		ExceedLimit = 3,
		NotFound = 4,
		NotOwn = 5,
		ResourceInconsistent = 6,
		ResourceInsufficient = 7,
		/// <summary>
		/// These four shortage codes each name one resource and are kept apart from the general
		/// ResourceInsufficient.
		/// </summary>
		HcShortage = 8,
		ScShortage = 9,
		GcShortage = 10,
		ApShortage = 11,
		MaterialShortage = 12,
		LevelShortage = 13,
		InvalidOperation = 14,
		NoPermission = 15,
		OutOfRange = 16,
		CostOverrun = 17,
		InvalidQuantity = 18,
		ItemEffectDuplicated = 19,
		WeaponCategory = 20,
		WeaponPart = 21,
		Equipping = 22,
		StoryEpisodeNotCleared = 23,
		FriendDuplicated = 24,
		FriendRequestDuplicated = 25,
		FriendRequestEachOther = 26,
		FriendIsFull = 27,
		FriendRequestIsFull = 28,
		TargetFriendIsFull = 29,
		TargetFriendRequestIsFull = 30,
		MissionNotAccomplished = 31,
		MissionAlreadyCompleted = 32,
		MissionIsOutOfPeriod = 33,
		GuildOwner = 34,
		InvalidGuildName = 35,
		GuildNameDuplicated = 36,
		GuildTitleDuplicated = 37,
		GuildLevelInsufficient = 38,
		InvalidGuildProfile = 39,
		GuildMember = 40,
		NotGuildMember = 41,
		OtherGuildMember = 42,
		GuildIsFull = 43,
		GuildRoleIsFull = 44,
		GuildNotFound = 45,
		GuildRequestNotFound = 46,
		GuildJoinRequestIsFull = 47,
		GuildShopSoldOut = 48,
		Unknown = 49,
		Other = 50,
	};
}
