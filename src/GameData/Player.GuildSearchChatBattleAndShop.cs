/*
 * Guild features of the player are handled here: leaving a guild, expelling a member, loading,
 * recommending and searching guilds, posting and loading guild chat, guild battle info, rankings
 * and results, and the guild shop. Nearly every method follows one pattern. It builds a ServerAPI
 * command, fills its request, and attaches an onReceiveResponse lambda that turns the server Error
 * into an ErrorCode and converts response data into GameData objects. It then queues the command
 * with CommunicationEngine.GetInstance().AddCommand. Results reach callers only through the
 * onFinish callback. Some responses also update shared player state: playerGuild, guild, the
 * guildBattle property, playerGuildShop and gc.
 */
using System.Collections.Generic;
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{
		/// <summary>
		/// ギルドから脱退する。
		/// </summary>
		/// <param name="onFinish">Callback that called on finished</param>
		public void LeaveGuild(Action<ErrorCode> onFinish)
		{
			// The response handler is attached to the command before the command is handed to the
			// engine at the end of the method.
			GuildLeave command = new GuildLeave();
			command.onReceiveResponse = (response) =>
			{
				// errorCode starts as Ok, so an Error value not named in the switch also reports
				// Ok to the caller, and local state stays as it was.
				ErrorCode errorCode = ErrorCode.Ok;

				switch (response.error) {
					case Error.NONE:
						// Only on success is local membership reset, using guild id 0 with
						// Role.None, and the cached guild data cleared.
						playerGuild.Update (0, Guild.Member.Role.None);
						guild.Clear ();
						break;
					case Error.NOT_GUILD_MEMBER:
						errorCode = ErrorCode.NotGuildMember;
						break;
					// When the server answers GUILD_OWNER, the error is passed to the caller and
					// local membership is left untouched.
					case Error.GUILD_OWNER:
						errorCode = ErrorCode.GuildOwner;
						break;
				}

				// onFinish is invoked without a null check, so callers of this method must pass a
				// callback.
				onFinish (errorCode);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドメンバーを追放する。
		/// </summary>
		/// <param name="expelleePlayerId">refulee member's playerId</param>
		/// <param name="onFinish">Callback that called on finished</param>
		public void ExpelGuildMember(
			int expelleePlayerId,
			Action<ErrorCode> onFinish)
		{
			GuildExpel command = new GuildExpel();
			// Only the target's player id is sent; the server decides whether the caller has the
			// right to expel.
			command.request.expelleePlayerId = expelleePlayerId;
			command.onReceiveResponse = (response) =>
			{
				ErrorCode errorCode = ErrorCode.Ok;

				switch (response.error) {
					case Error.NONE:
						// The success response may carry the caller's own guild id and role. When
						// present, playerGuild is refreshed from it, casting the wire role to
						// Guild.Member.Role. The cached member list is not edited here.
						if(response.guild != null) {
							playerGuild.Update (response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						break;
					case Error.NOT_GUILD_MEMBER:
						errorCode = ErrorCode.NotGuildMember;
						break;
					// A caller whose role does not allow expelling gets NoPermission.
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						errorCode = ErrorCode.NoPermission;
						break;
				}

				// The callback always runs once, with Ok for success and for any unmapped error.
				onFinish (errorCode);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドの情報を取得する。
		/// </summary>
		/// <param name="guildId">Guild id</param>
		/// <param name="onFinish">Callback that called on finished</param>
		public void GetGuildInfo(int guildId, Action<ErrorCode, Guild> onFinish)
		{
			GuildInfo command = new GuildInfo();

			// The guild to load is chosen only by this id.
			command.request.guildId = guildId;

			command.onReceiveResponse = (response) =>
			{
				// The result stays null on every path except a successful response with guild
				// data, so callers must null-check it whenever errorCode is not Ok.
				Guild infoForGuildInfo = null;
				ErrorCode errorCode = ErrorCode.Ok;

				switch (response.error) {
				case Error.NONE:
					// A NONE response without guild data is reported as GuildNotFound, the same
					// code DATA_NOT_FOUND gets below.
					if(response.guild == null) {
						errorCode = ErrorCode.GuildNotFound;
					}
					else {
						// The owner is optional. When the response has no owner, SetOwner later
						// receives null rather than an empty member.
						Guild.Member member = null;
						if(response.guild.owner != null) {
							member = new Guild.Member();
							member.SetPlayerId(response.guild.owner.playerId);
							// The owner's guild id is taken from the enclosing guild, not from the
							// owner record.
							member.SetGuildId(response.guild.id);
							member.SetName(response.guild.owner.name);
							member.SetComment(response.guild.owner.comment);
							member.SetRank(response.guild.owner.rank);
							member.SetRole(response.guild.owner.role);
							member.SetLastAccessedAt(response.guild.owner.lastAccessedAt);
							member.SetMasterObjectId(response.guild.owner.masterObjectId);
							member.SetMasterWeaponId(response.guild.owner.masterWeaponId);
							member.SetGuildBattleScore(response.guild.owner.guildBattleScore);
							member.SetGuildBattleLevel(response.guild.owner.guildBattleLevel);
							member.SetFriendStatus((FriendStatus)response.guild.owner.friendStatus);
						}

						infoForGuildInfo = new Guild();
						infoForGuildInfo.SetId(response.guild.id);
						infoForGuildInfo.SetName(response.guild.name);
						infoForGuildInfo.SetComment(response.guild.comment);
						infoForGuildInfo.SetPlayStyle(response.guild.playStyle);
						infoForGuildInfo.SetJoinApproval((Guild.JoinApproval)response.guild.joinApproval);
						infoForGuildInfo.SetMemberCount(response.guild.memberCount);
						infoForGuildInfo.SetGuildBattleScore (response.guild.guildBattleScore);
						infoForGuildInfo.SetGuildBattleRanking (response.guild.guildBattleRanking);
						infoForGuildInfo.SetLastWeekRanking (response.guild.lastWeekRanking);
						infoForGuildInfo.SetOwner(member);

						// response.guild.members is indexed without a null check, so a successful
						// response with guild data is expected to include a members list, possibly
						// empty.
						for(int index = 0; index < response.guild.members.Count; index++) {
							Guild.Member infoForMember = new Guild.Member();
							infoForMember.SetPlayerId(response.guild.members[index].playerId);
							// Like the owner, each member gets the enclosing guild's id.
							infoForMember.SetGuildId(response.guild.id);
							infoForMember.SetName(response.guild.members[index].name);
							infoForMember.SetComment(response.guild.members[index].comment);
							infoForMember.SetRank(response.guild.members[index].rank);
							infoForMember.SetRole((Guild.Member.Role)response.guild.members[index].role);
							infoForMember.SetLastAccessedAt(response.guild.members[index].lastAccessedAt);
							infoForMember.SetMasterObjectId(response.guild.members[index].masterObjectId);
							infoForMember.SetMasterWeaponId(response.guild.members[index].masterWeaponId);
							infoForMember.SetGuildBattleScore(response.guild.members[index].guildBattleScore);
							infoForMember.SetGuildBattleLevel(response.guild.members[index].guildBattleLevel);
							infoForMember.SetFriendStatus((FriendStatus)response.guild.members[index].friendStatus);

							// Members are appended in the order the server sent them.
							infoForGuildInfo.members.Add(infoForMember);
						}
					}
					break;
				case Error.DATA_NOT_FOUND:
					errorCode = ErrorCode.GuildNotFound;
					break;
				}

				// Both the error code and the possibly null guild go to the callback in a single
				// call.
				onFinish(errorCode, infoForGuildInfo);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}
		
		/// <summary>
		/// おすすめのギルドを返す。
		/// </summary>
		/// <param name="onFinish">Callback that called on finished</param>
		public void RecommendGuilds(Action<ErrorCode, IList<Guild>> onFinish)
		{
			GuildRecommend command = new GuildRecommend();

			command.onReceiveResponse = (response) =>
			{
				// The list is always created, so the callback gets a non-null list, empty on
				// error.
				List<Guild> guilds = new List<Guild>();
				ErrorCode errorCode = ErrorCode.Ok;

				switch (response.error) {
					case Error.NONE:
						// A missing recommendation list on success yields Ok with an empty list.
						if(response.recommend != null) {
							for (int index = 0; index < response.recommend.Count; index++) {
								Guild.Member member = null;
								if(response.recommend[index].owner != null) {
									member = new Guild.Member();
									member.SetPlayerId(response.recommend[index].owner.playerId);
									// The owner's guild id comes from the recommended guild entry
									// it belongs to.
									member.SetGuildId(response.recommend[index].id);
									member.SetName(response.recommend[index].owner.name);
									member.SetComment(response.recommend[index].owner.comment);
									member.SetRank(response.recommend[index].owner.rank);
									member.SetRole((Guild.Member.Role)response.recommend[index].owner.role);
									member.SetLastAccessedAt(response.recommend[index].owner.lastAccessedAt);
									member.SetMasterObjectId(response.recommend[index].owner.masterObjectId);
									member.SetMasterWeaponId(response.recommend[index].owner.masterWeaponId);
									member.SetGuildBattleScore(response.recommend[index].owner.guildBattleScore);
									member.SetGuildBattleLevel(response.recommend[index].owner.guildBattleLevel);
									member.SetFriendStatus((FriendStatus)response.recommend[index].owner.friendStatus);
								}

								Guild guild = new Guild();

								guild.SetId(response.recommend[index].id);
								guild.SetName(response.recommend[index].name);
								guild.SetComment(response.recommend[index].comment);
								guild.SetPlayStyle(response.recommend[index].playStyle);
								guild.SetJoinApproval((Guild.JoinApproval)response.recommend[index].joinApproval);
								guild.SetMemberCount(response.recommend[index].memberCount);
								guild.SetGuildBattleScore (response.recommend[index].guildBattleScore);
								guild.SetGuildBattleRanking (response.recommend[index].guildBattleRanking);
								guild.SetLastWeekRanking (response.recommend[index].lastWeekRanking);
								guild.SetOwner(member);

								// Guilds keep the server's order.
								guilds.Add(guild);
							}
						}
						break;
					// Recommendations use NotFound here, while GetGuildInfo reports GuildNotFound
					// for the same server error.
					case Error.DATA_NOT_FOUND:
						errorCode = ErrorCode.NotFound;
						break;
				}

				onFinish(errorCode, guilds);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドを検索する。
		/// </summary>
		/// <param name="guild">guild infomation for search</param>
		/// <param name="includeFull">bool is flag for include guild</param>
		/// <param name="onFinish">Callback that called on finished</param>
		public void SearchGuilds(Guild guild, bool includeFull, Action<ErrorCode, IList<Guild>> onFinish)
		{
			// This overload always starts from cursor 0 and drops the returned cursor, so it only
			// ever yields the first page.
			SearchGuilds (guild, includeFull, 0, (errorCode, guilds, cursor) => {
				onFinish(errorCode, guilds);
			});
		}

		/// <summary>
		/// Paged search. The cursor passed in is sent as is. On success the callback gets the
		/// server's next cursor; on any error it gets the cursor it was called with. For example,
		/// calling with 0 and receiving 20 means the next page is requested by passing 20.
		/// </summary>
		public void SearchGuilds(Guild guild, bool includeFull, int cursor, Action<ErrorCode, IList<Guild>, int> onFinish)
		{
			GuildSearch command = new GuildSearch();

			// Filter values are read from the guild argument, so it must not be null.
			command.request.guildId = guild.id;
			command.request.name = guild.name;
			command.request.playStyle = guild.playStyle;
			command.request.joinApproval = (int)guild.joinApproval;
			// The boolean flag travels as 1 or 0.
			command.request.includeFull = includeFull ? 1 : 0;
			command.request.cursor = cursor;

			command.onReceiveResponse = (response) =>
			{
				List<Guild> guilds = new List<Guild>();
				ErrorCode errorCode = ErrorCode.Ok;

				switch (response.error) {
					case Error.NONE:
						if(response.guild != null) {
							// A search response may also carry the caller's own guild id and role,
							// and playerGuild is refreshed from it when present.
							playerGuild.Update (response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						if(response.guilds != null) {
							for (int index = 0; index < response.guilds.Count; index++) {
								Guild.Member member = null;
								if(response.guilds[index].owner != null) {
									member = new Guild.Member();
									member.SetPlayerId(response.guilds[index].owner.playerId);
									member.SetGuildId(response.guilds[index].id);
									member.SetName(response.guilds[index].owner.name);
									member.SetComment(response.guilds[index].owner.comment);
									member.SetRank(response.guilds[index].owner.rank);
									member.SetRole(response.guilds[index].owner.role);
									member.SetLastAccessedAt(response.guilds[index].owner.lastAccessedAt);
									member.SetMasterObjectId(response.guilds[index].owner.masterObjectId);
									member.SetMasterWeaponId(response.guilds[index].owner.masterWeaponId);
									member.SetGuildBattleScore(response.guilds[index].owner.guildBattleScore);
									member.SetGuildBattleLevel(response.guilds[index].owner.guildBattleLevel);
									member.SetFriendStatus((FriendStatus)response.guilds[index].owner.friendStatus);
								}

								// The guild parameter is reused as the loop variable. By now the
								// request has already been filled from it, and reassigning a
								// parameter does not change the caller's object.
								guild = new Guild();
								guild.SetId(response.guilds[index].id);
								guild.SetName(response.guilds[index].name);
								guild.SetComment(response.guilds[index].comment);
								guild.SetPlayStyle(response.guilds[index].playStyle);
								guild.SetJoinApproval((Guild.JoinApproval)response.guilds[index].joinApproval);
								guild.SetMemberCount(response.guilds[index].memberCount);
								guild.SetGuildBattleScore (response.guilds[index].guildBattleScore);
								guild.SetGuildBattleRanking (response.guilds[index].guildBattleRanking);
								guild.SetLastWeekRanking (response.guilds[index].lastWeekRanking);
								guild.SetOwner(member);

								guilds.Add(guild);
							}
						}
						// The captured cursor variable is overwritten only on success, which is
						// why errors echo the caller's cursor back.
						cursor = response.cursor;
						break;
					// DATA_NOT_FOUND becomes NotFound with an empty list and the unchanged cursor.
					case Error.DATA_NOT_FOUND:
						errorCode = ErrorCode.NotFound;
						break;
				}

				onFinish(errorCode, guilds, cursor);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドチャットを投稿する
		/// </summary>
		/// <param name="type">MessageType</param>
		/// <param name="message">Message</param>
		/// <param name="onFinish">Callback that called on finished</param>
		public void PostGuildChat(GuildChat.MessageType type, string message, Action<ErrorCode> onFinish)
		{
			GuildChatPost command = new GuildChatPost();
			// The chat message type goes to the server as its integer value.
			command.request.type = (int)type;
			command.request.message = message;
			
			command.onReceiveResponse = (response) =>
			{
				// Unlike the guild methods above, this one checks response.success first. Any
				// failure defaults to Unknown, and only two errors are narrowed further.
				ErrorCode errorCode;

				if (response.success) {
					errorCode = ErrorCode.Ok;
				}
				else {
					errorCode = ErrorCode.Unknown;
					switch ( response.error ) {
						case Error.NOT_JOINED_GUILD:
							errorCode = ErrorCode.NotGuildMember;
							break;
						case Error.INVALID_GUILD_CHAT_MESSAGE_TYPE:
							// An invalid message type is also logged with the raw error value
							// before being reported as InvalidOperation.
							Debug.LogError("invalid guild chat message type : " + response.error);
							errorCode = ErrorCode.InvalidOperation;
							break;
					}
				}

				// onFinish is optional here and is skipped when null.
				if(onFinish != null) {
					onFinish(errorCode);
				}
			};
			
			CommunicationEngine.GetInstance().AddCommand(command);
		}
		
		/// <summary>
		/// ギルドチャットを取得する
		/// </summary>
		/// <param name="fromTime">from time</param>
		/// <param name="toTime">to time</param>
		/// <param name="onFinish">Callback that called on finished</param>
		public void LoadGuildChat(double fromTime, double toTime, Action<ErrorCode, List<GuildChat>> onFinish)
		{
			GuildChatGet command = new GuildChatGet();
			// The time window bounds are sent as doubles and are not checked locally.
			command.request.fromTime = fromTime;
			command.request.toTime = toTime;
			
			command.onReceiveResponse = (response) =>
			{
				ErrorCode errorCode;
				// The list is created up front, so a failed call still hands the callback an empty
				// list.
				List<GuildChat> list = new List<GuildChat>();

				if (response.success) {
					errorCode = ErrorCode.Ok;
					// response.log is indexed without a null check whenever success is true.
					for (int index = 0; index < response.log.Count; index++) {
						GuildChat guildChat = new GuildChat();
						// An entry with eventType 0 is an ordinary conversation message. Any other
						// value is a guild event that is turned into a system-log line.
						if (response.log[index].eventType == 0) {
							guildChat.SetTime(response.log[index].time);
							guildChat.SetCategory(GuildChat.Category.Conversation);
							guildChat.SetMessageType((GuildChat.MessageType)response.log[index].type);
							guildChat.SetMessage(response.log[index].message);
							guildChat.SetName(response.log[index].name);
							guildChat.SetPlayerId(response.log[index].playerId);
							guildChat.SetMasterObjectId(response.log[index].masterObjectId);
						} else {
							// A GuildEvent is filled with all the actor, authorizer, role and
							// expellee fields of the entry, and its GetMessage result becomes the
							// chat text.
							GuildEvent guildEvent = new GuildEvent();
							guildEvent.SetType(response.log[index].eventType);
							guildEvent.SetTime(response.log[index].eventTime);
							guildEvent.SetPlayerId(response.log[index].playerId);
							guildEvent.SetPlayerName(response.log[index].playerName);
							guildEvent.SetAuthorizedPlayerId(response.log[index].authorizedPlayerId);
							guildEvent.SetAuthorizedPlayerName(response.log[index].authorizedPlayerName);
							guildEvent.SetRole(response.log[index].role);
							guildEvent.SetExpelleePlayerId(response.log[index].expelleePlayerId);
							guildEvent.SetExpelleePlayerName(response.log[index].expelleePlayerName);

							// System entries use eventTime rather than time. They carry no name,
							// player id 0 and master object id 0, so they are not tied to any
							// player.
							guildChat.SetTime(response.log[index].eventTime);
							guildChat.SetCategory(GuildChat.Category.Systemlog);
							guildChat.SetMessageType(GuildChat.MessageType.Systemlog);
							guildChat.SetMessage(guildEvent.GetMessage());
							guildChat.SetName(null);
							guildChat.SetPlayerId(0);
							guildChat.SetMasterObjectId(0);
						}
						list.Add(guildChat);
					}
				}
				else {
					// Every failure is reported as NotGuildMember, whatever error the server gave.
					errorCode = ErrorCode.NotGuildMember;
				}
				
				if(onFinish != null) {
					onFinish(errorCode, list);
				}
			};
			
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドバトルの情報
		/// </summary>
		/// <returns>The guild battle info.</returns>
		public GuildBattle guildBattle { get; private set; }

		/// <summary>
		/// ギルドバトルの情報を更新。
		/// </summary>
		/// <param name="onFinish">On finish.</param>
		public void GetGuildBattleInfo(Action<ErrorCode, GuildBattle> onFinish)
		{
			GuildBattleGet command = new GuildBattleGet();

			command.onReceiveResponse = (response) =>
			{
				// NotFound is the default for any unsuccessful response, and only success switches
				// it to Ok.
				ErrorCode errorCode = ErrorCode.NotFound;
				// This local shadows the guildBattle property, which is why the assignment below
				// uses this.
				GuildBattle guildBattle = null;

				if (response.success) {
					errorCode = ErrorCode.Ok;
					guildBattle = new GuildBattle();
					guildBattle.SetMasterGuildBattleTermId (response.masterGuildBattleTermId);
					guildBattle.SetLastWeekMasterGuildBattleTermId (response.lastWeekMasterGuildBattleTermId);
					guildBattle.SetLastWeekMasterGuildBattleRewardId (response.lastWeekMasterGuildBattleRewardId);
					guildBattle.SetOpenAt (response.openAt);
					guildBattle.SetCloseAt (response.closeAt);
					guildBattle.SetBattleCloseAt (response.battleCloseAt);
					guildBattle.SetMasterStoryEpisodeId (response.masterStoryEpisodeId);
					guildBattle.SetGuildId (response.guildId);
				}

				// The cached guildBattle property is overwritten on every response, so a failed
				// call leaves it null rather than keeping older data.
				this.guildBattle = guildBattle;

				if (onFinish != null) {
					onFinish (errorCode, guildBattle);
				}
			};

			CommunicationEngine.GetInstance ().AddCommand (command);
		}

		/// <summary>
		/// ギルドバトルのランキング（参加ギルド固定）データを取得。
		/// </summary>
		/// <param name="onFinish">Callback that called on finished</param>
		public void GetGuildBattleRankingAround(Action<ErrorCode, IList<Guild>> onFinish)
		{
			// Current week, with start and end rank both 0. That zero range is the only thing that
			// sets this request apart from the top-ranking query.
			GetGuildBattleRanking (0, 0, 0, onFinish);
		}

		/// <summary>
		/// ギルドバトルのランキング（上位50ギルド）データを取得。
		/// </summary>
		/// <param name="onFinish">Callback that called on finished</param>
		public void GetGuildBattleRankingTop(Action<ErrorCode, IList<Guild>> onFinish)
		{
			// Current week, ranks 1 through 50.
			GetGuildBattleRanking (0, 1, 50, onFinish);
		}

		/// <summary>
		/// 先週のギルドバトルのランキング（参加ギルド固定）データを取得。
		/// </summary>
		/// <param name="onFinish">Callback that called on finished</param>
		public void GetGuildBattleRankingLastWeekAround(Action<ErrorCode, IList<Guild>> onFinish)
		{
			// weekAgo 1 selects the previous week, with the same zero rank range as the
			// current-week around query.
			GetGuildBattleRanking (1, 0, 0, onFinish);
		}

		/// <summary>
		/// 先週のギルドバトルのランキング（上位50ギルド）データを取得。
		/// </summary>
		/// <param name="onFinish">Callback that called on finished</param>
		public void GetGuildBattleRankingLastWeekTop(Action<ErrorCode, IList<Guild>> onFinish)
		{
			// Previous week, ranks 1 through 50.
			GetGuildBattleRanking (1, 1, 50, onFinish);
		}

		/// <summary>
		/// ギルドバトルのランキングデータを取得。
		/// </summary>
		/// <param name="weekAgo">week ago</param>
		/// <param name="startRank">start rank</param>
		/// <param name="endRank">end rank</param>
		/// <param name="onFinish">Callback that called on finished</param>
		public void GetGuildBattleRanking(int weekAgo, int startRank, int endRank, Action<ErrorCode, IList<Guild>> onFinish)
		{
			// All four ranking helpers come here. The week offset and rank range are sent
			// unchanged and are not checked locally.
			GuildBattleRanking command = new GuildBattleRanking();
			command.request.weekAgo = weekAgo;
			command.request.startRank = startRank;
			command.request.endRank = endRank;

			command.onReceiveResponse = (response) =>
			{
				List<Guild> guilds = new List<Guild>();
				ErrorCode errorCode = ErrorCode.Ok;

				switch (response.error) {
					case Error.NONE:
						// A missing ranking list on success gives Ok with an empty list.
						if(response.ranking != null) {
							for (int index = 0; index < response.ranking.Count; index++) {
								Guild.Member member = null;
								if(response.ranking[index].owner != null) {
									member = new Guild.Member();
									member.SetPlayerId(response.ranking[index].owner.playerId);
									member.SetGuildId(response.ranking[index].id);
									member.SetName(response.ranking[index].owner.name);
									member.SetComment(response.ranking[index].owner.comment);
									member.SetRank(response.ranking[index].owner.rank);
									member.SetRole((Guild.Member.Role)response.ranking[index].owner.role);
									member.SetLastAccessedAt(response.ranking[index].owner.lastAccessedAt);
									member.SetMasterObjectId(response.ranking[index].owner.masterObjectId);
									member.SetMasterWeaponId(response.ranking[index].owner.masterWeaponId);
									member.SetGuildBattleScore(response.ranking[index].owner.guildBattleScore);
									member.SetGuildBattleLevel(response.ranking[index].owner.guildBattleLevel);
									member.SetFriendStatus((FriendStatus)response.ranking[index].owner.friendStatus);
								}

								Guild guild = new Guild();

								guild.SetId(response.ranking[index].id);
								guild.SetName(response.ranking[index].name);
								guild.SetComment(response.ranking[index].comment);
								guild.SetPlayStyle(response.ranking[index].playStyle);
								guild.SetJoinApproval((Guild.JoinApproval)response.ranking[index].joinApproval);
								guild.SetMemberCount(response.ranking[index].memberCount);
								guild.SetGuildBattleScore (response.ranking[index].guildBattleScore);
								guild.SetGuildBattleRanking (response.ranking[index].guildBattleRanking);
								guild.SetLastWeekRanking (response.ranking[index].lastWeekRanking);
								guild.SetOwner(member);

								// Guilds are added in the order the server ranked them.
								guilds.Add(guild);
							}
						}
						break;
					case Error.DATA_NOT_FOUND:
						errorCode = ErrorCode.NotFound;
						break;
				}

				// onFinish is called without a null check, so a callback is required.
				onFinish(errorCode, guilds);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドのメンバーランキングデータ（＋ギルドの情報）を取得。
		/// </summary>
		/// <param name="guildId">Guild identifier.</param>
		/// <param name="weekAgo">Week ago.</param>
		/// <param name="onFinish">On finish.</param>
		public void GetInGuildRanking(int guildId, int weekAgo, Action<ErrorCode, Guild, IList<Guild.Member>> onFinish)
		{
			// The server returns a guild header together with that guild's member ranking for the
			// given week offset.
			GuildBattleInRanking command = new GuildBattleInRanking();
			command.request.guildId = guildId;
			command.request.weekAgo = weekAgo;

			command.onReceiveResponse = (response) => {
				// guildInfo remains null whenever the response has no guild, even on Ok. Despite
				// its name, the guilds list holds members.
				Guild guildInfo = null;
				List<Guild.Member> guilds = new List<Guild.Member>();
				ErrorCode errorCode = ErrorCode.Ok;
				
				switch (response.error) {
				case Error.NONE:
					if(response.guild != null) {
						Guild.Member member = null;
						if(response.guild.owner != null) {
							member = new Guild.Member();
							member.SetPlayerId(response.guild.owner.playerId);
							// The owner gets the header's guild id.
							member.SetGuildId(response.guild.id);
							member.SetName(response.guild.owner.name);
							member.SetComment(response.guild.owner.comment);
							member.SetRank(response.guild.owner.rank);
							member.SetRole(response.guild.owner.role);
							member.SetLastAccessedAt(response.guild.owner.lastAccessedAt);
							member.SetMasterObjectId(response.guild.owner.masterObjectId);
							member.SetMasterWeaponId(response.guild.owner.masterWeaponId);
							member.SetGuildBattleScore(response.guild.owner.guildBattleScore);
							member.SetGuildBattleLevel(response.guild.owner.guildBattleLevel);
							member.SetFriendStatus((FriendStatus)response.guild.owner.friendStatus);
						}	

						guildInfo = new Guild();

						guildInfo.SetId(response.guild.id);
						guildInfo.SetName(response.guild.name);
						guildInfo.SetComment(response.guild.comment);
						guildInfo.SetPlayStyle(response.guild.playStyle);
						guildInfo.SetJoinApproval((Guild.JoinApproval)response.guild.joinApproval);
						guildInfo.SetMemberCount(response.guild.memberCount);
						guildInfo.SetGuildBattleScore (response.guild.guildBattleScore);
						guildInfo.SetGuildBattleRanking (response.guild.guildBattleRanking);
						guildInfo.SetLastWeekRanking (response.guild.lastWeekRanking);
						guildInfo.SetOwner(member);
					}
					// The header and the ranking list are read independently, so either can be
					// present without the other.
					if(response.ranking != null) {
						for (int index = 0; index < response.ranking.Count; index++) {
							Guild.Member member = new Guild.Member();

							member.SetPlayerId(response.ranking[index].playerId);
							// Ranked members take their guild id from their own entry, not from
							// the header.
							member.SetGuildId(response.ranking[index].guildId);
							member.SetName(response.ranking[index].name);
							member.SetComment(response.ranking[index].comment);
							member.SetRank(response.ranking[index].rank);
							member.SetRole(response.ranking[index].role);
							member.SetLastAccessedAt(response.ranking[index].lastAccessedAt);
							member.SetMasterObjectId(response.ranking[index].masterObjectId);
							member.SetMasterWeaponId(response.ranking[index].masterWeaponId);
							member.SetGuildBattleScore (response.ranking[index].guildBattleScore);
							member.SetGuildBattleLevel (response.ranking[index].guildBattleLevel);
							member.SetFriendStatus((FriendStatus)response.ranking[index].friendStatus);

							guilds.Add(member);
						}
					}
					break;
				case Error.DATA_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}
				
				// The callback receives the possibly null header and a non-null member list.
				onFinish(errorCode, guildInfo, guilds);
			};
			
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドバトルの結果データを取得。
		/// </summary>
		/// <param name="onFinish">On finish.</param>
		public void GetGuildBattleResult(Action<ErrorCode, GuildBattleResult> onFinish)
		{
			// The ServerAPI prefix is required because GuildBattleResult, used unqualified below,
			// resolves to the GameData result type.
			ServerAPI.GuildBattleResult command = new ServerAPI.GuildBattleResult();

			command.onReceiveResponse = (response) => {
				// NotFound with a null result is the default for failures. Unlike
				// GetGuildBattleInfo, the result is not stored on the player.
				ErrorCode errorCode = ErrorCode.NotFound;
				GuildBattleResult guildBattleResult = null;

				if (response.success) {
					errorCode = ErrorCode.Ok;

					guildBattleResult = new GuildBattleResult();
					guildBattleResult.SetMasterGuildBattleTermId (response.masterGuildBattleTermId);
					guildBattleResult.SetLastWeekMasterGuildBattleTermId (response.lastWeekMasterGuildBattleTermId);
					guildBattleResult.SetGuildId (response.guildId);
					guildBattleResult.SetGuildName (response.guildName);
					guildBattleResult.SetGuildRanking (response.guildRanking);
					guildBattleResult.SetLastWeekGuildRanking (response.lastWeekGuildRanking);
					guildBattleResult.SetRankingOpenAt (response.rankingOpenAt);
					guildBattleResult.SetRankingCloseAt (response.rankingCloseAt);
					guildBattleResult.SetMasterGuildBattleRewardId (response.masterGuildBattleRewardId);
				}

				if (onFinish != null) {
					onFinish (errorCode, guildBattleResult);
				}
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドショップの情報を更新。
		/// </summary>
		/// <param name="onFinish">On finish.</param>
		public void GetGuildShopInfo(Action<ErrorCode, PlayerGuildShop> onFinish) 
		{
			GuildShop command = new GuildShop();

			command.onReceiveResponse = (response) => {
				// Unknown is the default, so errors other than DATA_NOT_FOUND are reported as
				// Unknown rather than Ok.
				ErrorCode errorCode = ErrorCode.Unknown ;
				
				switch (response.error) {
				case Error.NONE:
					// Success writes the lineup id, the bought slots and the expiry into the
					// shared playerGuildShop.
					playerGuildShop.SetMasterGuildShopLineupId (response.masterGuildShopLineupId);
					playerGuildShop.SetBoughtItemIndices (response.boughtItemIndices);
					playerGuildShop.SetExpireAt (response.expireAt);
					errorCode = ErrorCode.Ok;
					break;
				case Error.DATA_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				}

				// The same playerGuildShop instance is passed back on every outcome. After an
				// error it still holds whatever it held before.
				onFinish(errorCode, playerGuildShop);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// ギルドショップのサーぺジお購入する。
		/// </summary>
		/// <param name="itemIndex">Item index.</param>
		/// <param name="onFinish">On finish.</param>
		public void BuyGuildShopItemByIndex(int itemIndex , Action<ErrorCode> onFinish)
		{
			// Item indices are 1-based. The first check rejects any index CanBuyByIndex refuses,
			// and the second rejects a slot already recorded as bought. Both answer synchronously
			// without contacting the server.
			if (!playerGuildShop.CanBuyByIndex (itemIndex))
			{
				onFinish (ErrorCode.InvalidParameter);
				return;
			}

			if (playerGuildShop.boughtItemIndices.Contains(itemIndex))
			{
				onFinish (ErrorCode.GuildShopSoldOut);
				return;
			}

			// The 1-based index is turned into a list position, so itemIndex 3 reads
			// GetShopItems()[2].
			GuildShopItem.Element shopItem = playerGuildShop.GetShopItems () [itemIndex - 1];
			BuyGuildShopItem (shopItem.id, itemIndex, shopItem, onFinish);
		}

		/// <summary>
		/// ギルドショップのサーぺジお購入する。
		/// </summary>
		/// <param name="masterGuildShopItemId">Master guild shop item id.</param>
		/// <param name="onFinish">On finish.</param>
		public void BuyGuildShopItem(int masterGuildShopItemId , Action<ErrorCode> onFinish)
		{
			// The lineup is scanned for the first slot whose id matches and whose 1-based index is
			// not yet bought. For example, if the id sits at positions 0 and 2 and slot 1 is
			// bought, itemIndex becomes 3.
			int itemIndex = 0;
			GuildShopItem.Element shopItem = null;
			List<GuildShopItem.Element> shopItems = playerGuildShop.GetShopItems ();

			for (int i = 0; i < shopItems.Count; ++i)
			{
				if (shopItems [i].id == masterGuildShopItemId && !playerGuildShop.boughtItemIndices.Contains (i + 1))
				{
					itemIndex = i + 1;
					shopItem = shopItems [i];
					break;
				}
			}

			// No free matching slot, including an id absent from the lineup, is reported as
			// GuildShopSoldOut.
			if (shopItem == null) 
			{
				onFinish (ErrorCode.GuildShopSoldOut);
				return;
			}

			BuyGuildShopItem (masterGuildShopItemId, itemIndex, shopItem, onFinish);
		}

		/// <summary>
		/// Both public purchase paths end here with a resolved 1-based index and lineup element.
		/// </summary>
		void BuyGuildShopItem(int masterGuildShopItemId , int itemIndex , GuildShopItem.Element shopItem , Action<ErrorCode> onFinish)
		{
			// GCを消費する。
			if (this.gc.amount < shopItem.buyGc) 
			{
				// A shortage of GC is caught locally, and no request is sent.
				onFinish (ErrorCode.GcShortage);
				return;
			}

			GuildShopBuy command = new GuildShopBuy ();

			// The slot is marked bought and the price is taken from gc before the server answers.
			// The response handler below leaves these local changes in place whatever error comes
			// back.
			playerGuildShop.boughtItemIndices.Add (itemIndex);
			this.gc.Subtract(shopItem.buyGc);
			command.UpdateAfter ();

			// The server receives only the 1-based slot index.
			command.request.itemIndex = itemIndex;

			command.onReceiveResponse = (response) => {
				// Unknown is the default, so server errors not listed below reach the caller as
				// Unknown.
				ErrorCode errorCode = ErrorCode.Unknown ;

				switch (response.error) {
				case Error.NONE:
					errorCode = ErrorCode.Ok;
					break;
				case Error.DATA_NOT_FOUND:
					errorCode = ErrorCode.NotFound;
					break;
				case Error.RESOURCE_INCONSISTENT:
					errorCode = ErrorCode.ResourceInconsistent;
					break;
				// A server-side resource shortage is reported with the same GcShortage code as the
				// local check above.
				case Error.RESOURCE_INSUFFICIENT:
					errorCode = ErrorCode.GcShortage;
					break;
				case Error.INVALID_DATA:
					errorCode = ErrorCode.InvalidData;
					break;
				case Error.GUILD_SHOP_SOLD_OUT:
					errorCode = ErrorCode.GuildShopSoldOut;
					break;
				}

				// The callback runs once per server response; the local-check paths above called
				// it already without sending anything.
				onFinish(errorCode);
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}
	}
}
