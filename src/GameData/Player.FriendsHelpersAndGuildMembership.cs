/*
 * Runs the player's friend, battle-helper and guild server calls. Each public method builds a
 * ServerAPI command, attaches an onReceiveResponse handler and queues it on the
 * CommunicationEngine singleton, so results reach the caller later through onFinish rather than as
 * return values. The handlers map the server's Error values to client ErrorCode values and copy
 * response fields into client objects such as Friend, Helper, Guild and GuildJoinRequest. Every
 * guild command handler passes any returned guild id and role to playerGuild.Update. Profile,
 * detail, create and edit handlers also write into the shared guild property in place, so that
 * property must be non-null before their responses arrive.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;
using LitJson;
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{

		/// <summary>
		/// Fetches the player's friends and hands onFinish an ErrorCode plus a list of Friend
		/// objects rebuilt from the response, newest friendship first.
		/// </summary>
		public void GetFriendList(Action<ErrorCode, List<Friend>> onFinish)
		{
			var command = new FriendList();
			command.onReceiveResponse = (response) =>
			{
				// Starts as Unknown, so a server error not listed in the switch reaches the
				// callback as Unknown. The list stays empty on every error path, so the callback
				// never gets a null list.
				ErrorCode errorCode = ErrorCode.Unknown;
				List<Friend> friendList = new List<Friend>();

				switch (response.error)
				{
					case Error.NONE:

						// 友達リストを作る
						if (response.list != null)
						{
							// Each entry's character, character.weapon and guild sub-objects are
							// read with no null checks, so the response has to carry all of them
							// for every friend.
							foreach (var res in response.list)
							{
								// 武器
								var weapon = new Weapon();
								// The weapon is built before the friend because
								// friend.character.SetWeapon takes the finished object.
								weapon.SetMasterWeaponId(res.character.weapon.masterWeaponId);
								weapon.SetLevel(res.character.weapon.level);
								weapon.SetSkillLevel(res.character.weapon.passiveSkillLevel);

								// フレンドリストに追加
								var friend = new Friend();
								friend.SetPlayerId(res.playerId);
								friend.SetRank(res.rank);
								friend.SetName(res.name);
								friend.SetComment(res.comment);
								friend.SetLastAccessedAt(res.lastAccessedAt);
								friend.SetCreatedAt(res.createdAt);
								friend.character.SetMasterObjectId(res.character.masterObjectId);
								friend.character.SetLevel(res.character.level);
								friend.character.SetAttack(res.character.attack);
								friend.character.SetDefense(res.character.defense);
								friend.character.SetHp(res.character.hp);
								friend.character.SetSpCharge(res.character.spCharge);
								friend.character.SetCritical(res.character.critical);
								friend.character.SetActiveSkillLevel(res.character.activeSkillLevel);
								friend.character.SetPassiveSkillLevel(res.character.passiveSkillLevel);
								friend.character.SetMasterPassiveSkillIds(res.character.masterPassiveSkillIds);
								friend.character.SetWeapon(weapon);
								friend.guild.SetId(res.guild.id);
								friend.guild.SetName(res.guild.name);
								friendList.Add(friend);
							}

							// 作成日降順
							friendList.Sort((a, b) => b.createdAt - a.createdAt);
						}

						errorCode = ErrorCode.Ok;
						break;
					// Three different not-found errors from the server are folded into one
					// NotFound code for the caller.
					case Error.DATA_NOT_FOUND:
					case Error.PLAYER_NOT_FOUND:
					case Error.PLAYER_CHARACTER_NOT_FOUND:
						errorCode = ErrorCode.NotFound;
						break;
				}

				// Unlike the guild methods further down, these friend and helper handlers tolerate
				// a null onFinish and then just drop the result.
				if (onFinish != null)
				{
					onFinish(errorCode, friendList);
				}
			};

			// The handler above runs only when the engine processes this command's response, not
			// during this call.
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Asks the server to end the friendship with targetPlayerId. No local friend data is
		/// changed, so callers that hold a list must refetch or edit it themselves.
		/// </summary>
		public void BreakFriend(int targetPlayerId, Action<ErrorCode> onFinish)
		{
			var command = new FriendBreak();
			command.request.targetPlayerId = targetPlayerId;

			command.onReceiveResponse = (response) =>
			{
				ErrorCode errorCode = ErrorCode.Unknown;

				switch (response.error)
				{
					case Error.NONE:
						errorCode = ErrorCode.Ok;
						break;
					case Error.DATA_NOT_FOUND:
					case Error.PLAYER_NOT_FOUND:
					case Error.PLAYER_CHARACTER_NOT_FOUND:
						errorCode = ErrorCode.NotFound;
						break;
				}

				if (onFinish != null)
				{
					onFinish(errorCode);
				}
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Fetches candidate battle helpers and converts each entry into a Helper with its
		/// character, weapon and guild filled in.
		/// </summary>
		public void GetHelperList(Action<ErrorCode, List<Helper>> onFinish)
		{
			var command = new BattleHelperList();
			command.onReceiveResponse = (response) =>
			{
				// response.error is never read here, so the callback always gets Ok. On a failed
				// call it gets whatever helpers the response held, or an empty list.
				ErrorCode errorCode = ErrorCode.Ok;

				List<Helper> helperList = new List<Helper>();

				if (response.helpers != null)
				{
					foreach (var res in response.helpers)
					{
						// 武器
						var weapon = new Weapon();
						weapon.SetMasterWeaponId(res.character.weapon.masterWeaponId);
						weapon.SetLevel(res.character.weapon.level);
						weapon.SetSkillLevel(res.character.weapon.passiveSkillLevel);

						var helper = new Helper();
						helper.SetPlayerId(res.playerId);
						helper.SetRank(res.rank);
						helper.SetName(res.name);
						helper.SetComment(res.comment);
						helper.SetLastAccessedAt(res.lastAccessedAt);
						// The server's friend flag is kept on the helper, so the caller can tell
						// friends from strangers in the same list.
						helper.SetIsFriend(res.friend);
						// Unlike Friend, a Helper's character also records playerObjectId.
						helper.character.SetPlayerObjectId(res.character.playerObjectId);
						helper.character.SetMasterObjectId(res.character.masterObjectId);
						helper.character.SetLevel(res.character.level);
						helper.character.SetHp(res.character.hp);
						helper.character.SetSpCharge(res.character.spCharge);
						helper.character.SetAttack(res.character.attack);
						helper.character.SetDefense(res.character.defense);
						helper.character.SetCritical(res.character.critical);
						helper.character.SetMasterPassiveSkillIds(res.character.masterPassiveSkillIds);
						helper.character.SetPassiveSkillLevel(res.character.passiveSkillLevel);
						helper.character.SetActiveSkillLevel(res.character.activeSkillLevel);
						helper.character.SetWeapon(weapon);
						helper.guild.SetId(res.guild.id);
						helper.guild.SetName(res.guild.name);
						helperList.Add(helper);
					}
				}

				if (onFinish != null)
				{
					onFinish(errorCode, helperList);
				}
			};

			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// The player's own guild. Only this class can replace it. The server handlers below mutate
		/// the existing instance in place, so other code holding a reference sees the updates.
		/// </summary>
		public Guild guild { get; private set; }

		/// <summary>
		/// Builds a new Guild from a JSON object using the Utils.TryGet helpers, one per field. It
		/// does not touch the player's own guild property.
		/// </summary>
		private static Guild LoadGuild(JsonData data)
		{
			var guild = new Guild();
			guild.SetId(Utils.TryGetInt(data, "id"));
			guild.SetName(Utils.TryGetString(data, "name"));
			guild.SetComment(Utils.TryGetString(data, "comment"));
			guild.SetPlayStyle(Utils.TryGetInt(data, "playStyle"));
			// The raw int is cast straight to the enum. C# allows casts to values with no matching
			// member, so whatever number the data holds is stored.
			guild.SetJoinApproval((Guild.JoinApproval)Utils.TryGetInt(data, "joinApproval"));
			guild.SetMemberCount(Utils.TryGetInt(data, "memberCount"));
			return guild;
		}

		public event Action<int, Guild.Member.Role> onGuildChange;

		public event Action<Guild.Member.Role> onGuildRoleChange;

		/// <summary>
		/// A guild object with id 0 counts as no guild, so both a null guild and a zero id mean
		/// "not a member".
		/// </summary>
		public bool IsMemberOfGuild()
		{
			return this.guild != null && this.guild.id != 0;
		}

		public bool IsOwnerOfGuild()
		{
			if (!IsMemberOfGuild())
			{
				return false;
			}
			// Ownership is decided by comparing the cached owner's playerId with this player's id,
			// so it is only as current as the last response that set the owner.
			return this.guild.GetOwner().playerId == GetId();
		}

		/// <summary>
		/// Fetches the player's guild summary and copies it into the guild property, with owner
		/// details but without the member list.
		/// </summary>
		public void GetPlayerGuildProfile(Action<ErrorCode, Guild> onFinish)
		{
			var command = new PlayerGuildProfile();
			command.onReceiveResponse = (response) =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						// A success response with no guild maps to GuildNotFound and leaves the
						// guild property as it was.
						if (response.guild == null)
						{
							error = ErrorCode.GuildNotFound;
						}
						else
						{
							// playerGuild is updated with the guild id and role before the guild
							// fields are copied.
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);

							// If the response has no owner, owner stays null and SetOwner(null)
							// below replaces any previously cached owner.
							Guild.Member owner = null;
							if (response.guild.owner != null)
							{
								owner = new Guild.Member();
								owner.SetPlayerId(response.guild.owner.playerId);
								owner.SetGuildId(response.guild.id);
								owner.SetName(response.guild.owner.name);
								owner.SetComment(response.guild.owner.comment);
								owner.SetRank(response.guild.owner.rank);
								owner.SetRole(response.guild.owner.role);
								owner.SetLastAccessedAt(response.guild.owner.lastAccessedAt);
								owner.SetMasterObjectId(response.guild.owner.masterObjectId);
								owner.SetMasterWeaponId(response.guild.owner.masterWeaponId);
								owner.SetGuildBattleScore(response.guild.owner.guildBattleScore);
								owner.SetGuildBattleLevel(response.guild.owner.guildBattleLevel);
								owner.SetFriendStatus((FriendStatus)response.guild.owner.friendStatus);
							}

							this.guild.SetId(response.guild.id);
							this.guild.SetName(response.guild.name);
							this.guild.SetComment(response.guild.comment);
							this.guild.SetPlayStyle(response.guild.playStyle);
							this.guild.SetJoinApproval((Guild.JoinApproval)response.guild.joinApproval);
							this.guild.SetMemberCount(response.guild.memberCount);
							this.guild.SetGuildBattleScore(response.guild.guildBattleScore);
							this.guild.SetGuildBattleRanking(response.guild.guildBattleRanking);
							this.guild.SetLastWeekRanking(response.guild.lastWeekRanking);
							this.guild.SetOwner(owner);
						}
						break;
					case Error.DATA_NOT_FOUND:
						error = ErrorCode.NotFound;
						break;
				}
				// onFinish is called without a null check, so callers must supply one. It receives
				// the guild property even on error, which may then hold earlier data.
				onFinish(error, this.guild);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Like GetPlayerGuildProfile, but it also rebuilds the guild's member list from the
		/// response.
		/// </summary>
		public void GetPlayerGuildDetail(int playerId, Action<ErrorCode, Guild> onFinish)
		{
			var command = new PlayerGuildDetail();
			command.onReceiveResponse = (response) =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild == null)
						{
							error = ErrorCode.GuildNotFound;
						}
						else
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);

							Guild.Member owner = null;
							if (response.guild.owner != null)
							{
								owner = new Guild.Member();
								owner.SetPlayerId(response.guild.owner.playerId);
								owner.SetGuildId(response.guild.id);
								owner.SetName(response.guild.owner.name);
								owner.SetComment(response.guild.owner.comment);
								owner.SetRank(response.guild.owner.rank);
								owner.SetRole(response.guild.owner.role);
								owner.SetLastAccessedAt(response.guild.owner.lastAccessedAt);
								owner.SetMasterObjectId(response.guild.owner.masterObjectId);
								owner.SetMasterWeaponId(response.guild.owner.masterWeaponId);
								owner.SetGuildBattleScore(response.guild.owner.guildBattleScore);
								owner.SetGuildBattleLevel(response.guild.owner.guildBattleLevel);
								owner.SetFriendStatus((FriendStatus)response.guild.owner.friendStatus);
							}

							this.guild.SetId(response.guild.id);
							this.guild.SetName(response.guild.name);
							this.guild.SetComment(response.guild.comment);
							this.guild.SetPlayStyle(response.guild.playStyle);
							this.guild.SetJoinApproval((Guild.JoinApproval)response.guild.joinApproval);
							this.guild.SetMemberCount(response.guild.memberCount);
							this.guild.SetGuildBattleScore(response.guild.guildBattleScore);
							this.guild.SetGuildBattleRanking(response.guild.guildBattleRanking);
							this.guild.SetLastWeekRanking(response.guild.lastWeekRanking);
							this.guild.SetOwner(owner);

							// Members are cleared before rebuilding so that players who left do
							// not linger. If the response carries no members array, the list ends
							// up empty.
							this.guild.members.Clear();

							if (response.guild.members != null)
							{
								for (int i = 0; i < response.guild.members.Count; i++)
								{
									var member = new Guild.Member();
									member.SetPlayerId(response.guild.members[i].playerId);
									member.SetGuildId(response.guild.id);
									member.SetName(response.guild.members[i].name);
									member.SetComment(response.guild.members[i].comment);
									member.SetRank(response.guild.members[i].rank);
									// Member roles arrive as ints and are cast to
									// Guild.Member.Role.
									member.SetRole((Guild.Member.Role)response.guild.members[i].role);
									member.SetLastAccessedAt(response.guild.members[i].lastAccessedAt);
									member.SetMasterObjectId(response.guild.members[i].masterObjectId);
									member.SetMasterWeaponId(response.guild.members[i].masterWeaponId);
									member.SetGuildBattleScore(response.guild.members[i].guildBattleScore);
									member.SetGuildBattleLevel(response.guild.members[i].guildBattleLevel);
									member.SetFriendStatus((FriendStatus)response.guild.members[i].friendStatus);
									this.guild.members.Add(member);
								}
							}

						}
						break;
					case Error.DATA_NOT_FOUND:
						error = ErrorCode.NotFound;
						break;
				}
				onFinish(error, this.guild);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Validates and sends a new guild's settings, then on success fills the player's guild
		/// property from the server's reply. The guild argument is only the source of the requested
		/// settings, but it is modified when its name or comment is null.
		/// </summary>
		public void CreateGuild(Guild guild, Action<ErrorCode> onFinish)
		{
			// Both length limits come from the Parameter master table on each call. This assumes
			// master data is already loaded.
			int maxNameLength = MasterWrapperBase<Parameter, Parameter.Element, string>.Get("guild_name_length_max").GetValue<int>();
			int maxCommentLength = MasterWrapperBase<Parameter, Parameter.Element, string>.Get("guild_comment_length_max").GetValue<int>();

			// 引数が null の場合はチェックを通過させたいので "" に変換しておく。
			guild.SetName(guild.name ?? string.Empty);
			guild.SetComment(guild.comment ?? string.Empty);

			// Example with a name limit of 10: "" gives length 0 and InvalidGuildName, an
			// 11-character name is rejected, and a 10-character name passes. These early exits
			// call onFinish right away and send nothing.
			if (guild.name.Length <= 0 || maxNameLength < guild.name.Length)
			{
				onFinish(ErrorCode.InvalidGuildName);
				return;
			}

			// An empty comment is allowed; only exceeding the limit is rejected.
			if (guild.comment.Length > maxCommentLength)
			{
				onFinish(ErrorCode.InvalidGuildProfile);
				return;
			}

			// Only name, comment, playStyle and joinApproval are sent; any id already on the
			// argument is ignored.
			var command = new GuildCreate();
			command.request.name = guild.name;
			command.request.comment = guild.comment;
			command.request.playStyle = guild.playStyle;
			command.request.joinApproval = (int)guild.joinApproval;
			command.onReceiveResponse = (response) =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						// A success response without a guild, or with guild id 0, is treated as
						// GuildNotFound, since id 0 means "no guild" to IsMemberOfGuild.
						if (response.guild == null || response.guild.id == 0)
						{
							error = ErrorCode.GuildNotFound;
						}
						else
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);

							Guild.Member owner = null;
							if (response.guild.owner != null)
							{
								owner = new Guild.Member();
								owner.SetPlayerId(response.guild.owner.playerId);
								owner.SetGuildId(response.guild.id);
								owner.SetName(response.guild.owner.name);
								owner.SetComment(response.guild.owner.comment);
								owner.SetRank(response.guild.owner.rank);
								owner.SetRole(response.guild.owner.role);
								owner.SetLastAccessedAt(response.guild.owner.lastAccessedAt);
								owner.SetMasterObjectId(response.guild.owner.masterObjectId);
								owner.SetMasterWeaponId(response.guild.owner.masterWeaponId);
								owner.SetGuildBattleScore(response.guild.owner.guildBattleScore);
								owner.SetGuildBattleLevel(response.guild.owner.guildBattleLevel);
								owner.SetFriendStatus((FriendStatus)response.guild.owner.friendStatus);
							}

							this.guild.SetId(response.guild.id);
							this.guild.SetName(response.guild.name);
							this.guild.SetComment(response.guild.comment);
							this.guild.SetPlayStyle(response.guild.playStyle);
							this.guild.SetJoinApproval((Guild.JoinApproval)response.guild.joinApproval);
							this.guild.SetMemberCount(response.guild.memberCount);
							// The reply's battle fields are not read for a new guild. Score and
							// rankings are set to zero here.
							this.guild.SetGuildBattleScore(0);
							this.guild.SetGuildBattleRanking(0);
							this.guild.SetLastWeekRanking(0);
							this.guild.SetOwner(owner);
						}
						break;
					case Error.NAME_INVALID:
						error = ErrorCode.InvalidGuildName;
						break;
					case Error.OTHER_GUILD_MEMBER:
						error = ErrorCode.OtherGuildMember;
						break;
					case Error.GUILD_NAME_DUPLICATED:
						error = ErrorCode.GuildNameDuplicated;
						break;
				}
				onFinish(error);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Applies the same local validation as CreateGuild, then sends the edited settings. On
		/// success it copies them into the player's guild.
		/// </summary>
		public void EditGuild(Guild guild, Action<ErrorCode> onFinish)
		{
			int maxNameLength = MasterWrapperBase<Parameter, Parameter.Element, string>.Get("guild_name_length_max").GetValue<int>();
			int maxCommentLength = MasterWrapperBase<Parameter, Parameter.Element, string>.Get("guild_comment_length_max").GetValue<int>();

			// 引数が null の場合はチェックを通過させたいので "" に変換しておく。
			guild.SetName(guild.name ?? string.Empty);
			guild.SetComment(guild.comment ?? string.Empty);

			if (guild.name.Length <= 0 || maxNameLength < guild.name.Length)
			{
				onFinish(ErrorCode.InvalidGuildName);
				return;
			}

			if (guild.comment.Length > maxCommentLength)
			{
				onFinish(ErrorCode.InvalidGuildProfile);
				return;
			}

			var command = new GuildEdit();
			command.request.name = guild.name;
			command.request.comment = guild.comment;
			command.request.playStyle = guild.playStyle;
			command.request.joinApproval = (int)guild.joinApproval;
			command.onReceiveResponse = (response) =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						// The reply's guild is only used to refresh playerGuild. The guild
						// property's fields below come from the caller's argument, not from the
						// response.
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						// Inside this handler the bare name guild is the method parameter, already
						// normalized to non-null strings, while this.guild is the player's cached
						// guild.
						this.guild.SetName(guild.name);
						this.guild.SetComment(guild.comment);
						this.guild.SetPlayStyle(guild.playStyle);
						this.guild.SetJoinApproval(guild.joinApproval);
						break;
					case Error.NAME_INVALID:
						error = ErrorCode.InvalidGuildName;
						break;
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						error = ErrorCode.NoPermission;
						break;
					case Error.GUILD_NAME_DUPLICATED:
						error = ErrorCode.GuildNameDuplicated;
						break;
				}
				onFinish(error);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}
		
		/// <summary>
		/// Asks the server to give the player with playerId the given role. The role enum is sent
		/// as its int value. No member entry in the cached guild is changed here.
		/// </summary>
		public void AppointGuildMemberRole(int playerId, Guild.Member.Role role, Action<ErrorCode> onFinish)
		{
			var command = new GuildRoleAppoint();
			command.request.appointeePlayerId = playerId;
			command.request.role = (int)role;
			command.onReceiveResponse = (response) =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						break;
					// When the server reports the guild full for this call, the caller gets
					// GuildRoleIsFull rather than GuildIsFull.
					case Error.GUILD_IS_FULL:
						error = ErrorCode.GuildRoleIsFull;
						break;
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						error = ErrorCode.NoPermission;
						break;
					case Error.NOT_GUILD_MEMBER:
						error = ErrorCode.NotGuildMember;
						break;
				}
				onFinish(error);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}
		
		/// <summary>
		/// Sends a join request for request.guildId. Only that field of the request object is used.
		/// </summary>
		public void RequestJoinGuild(GuildJoinRequest request, Action<ErrorCode, int> onFinish)
		{
			var command = new ServerAPI.GuildJoinRequest();
			command.request.guildId = request.guildId;
			command.onReceiveResponse = response =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						break;
					case Error.GUILD_IS_FULL:
						error = ErrorCode.GuildIsFull;
						break;
					case Error.GUILD_MEMBER:
						error = ErrorCode.GuildMember;
						break;
					case Error.GUILD_NOT_FOUND:
						error = ErrorCode.GuildNotFound;
						break;
					case Error.GUILD_JOIN_REQUEST_IS_FULL:
						error = ErrorCode.GuildJoinRequestIsFull;
						break;
				}
				// The reply's guild id is passed on whether or not the call failed, and is 0 when
				// the reply has no guild.
				int guildId = 0;
				if (response.guild != null)
				{
					guildId = response.guild.id;
				}
				onFinish(error, guildId);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		//リクエストをキャンセルする
		public void CancelRequestJoinGuild(GuildJoinRequest request, Action<ErrorCode> onFinish)
		{
			// The request is cancelled by its own id. This needs a GuildJoinRequest whose id was
			// filled by the server, such as one from GetGuildJoinRequestListFromPlayer.
			var command = new GuildJoinRequestCancel();
			command.request.requestId = request.id;
			command.onReceiveResponse = response =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						break;
					case Error.DATA_NOT_FOUND:
						error = ErrorCode.NotFound;
						break;
				}

				onFinish(error);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}
		
		//リクエストを承諾する
		public void ApproveJoinGuild(GuildJoinRequest request, Action<ErrorCode> onFinish)
		{
			// Approval names the applicant by request.playerId, so the object should come from
			// GetJoinRequestListToPlayerGuild, which fills that field.
			var command = new GuildJoinApprove();
			command.request.approveePlayerId = request.playerId;
			command.onReceiveResponse = response =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						break;
					case Error.GUILD_OWNER:
						error = ErrorCode.GuildOwner;
						break;
					case Error.GUILD_IS_FULL:
						error = ErrorCode.GuildIsFull;
						break;
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						error = ErrorCode.NoPermission;
						break;
					case Error.GUILD_MEMBER:
						error = ErrorCode.GuildMember;
						break;
				}
				onFinish(error);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		//リクエストを拒否する
		public void RejectJoinGuild(GuildJoinRequest request, Action<ErrorCode> onFinish)
		{
			// Rejection also identifies the applicant by playerId, sent as requesterPlayerId.
			var command = new GuildJoinReject();
			command.request.requesterPlayerId = request.playerId;
			command.onReceiveResponse = response =>
			{
				var error = ErrorCode.Ok;
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						break;
					case Error.DATA_NOT_FOUND:
						error = ErrorCode.NotFound;
						break;
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						error = ErrorCode.NoPermission;
						break;
				}
				onFinish(error);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Lists join requests the player has sent to guilds. Each entry carries only id, target
		/// guildId and createdAt.
		/// </summary>
		public void GetGuildJoinRequestListFromPlayer(Action<ErrorCode, List<GuildJoinRequest>> onFinish)
		{
			var command = new GuildJoinRequestListFrom();
			command.onReceiveResponse = response =>
			{
				var error = ErrorCode.Ok;
				var list = new List<GuildJoinRequest>();
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						// A missing array maps to Unknown, and an empty array maps to
						// GuildRequestNotFound. In both cases the list passed on stays empty.
						if (response.request == null)
						{
							error = ErrorCode.Unknown;
						}
						else if (response.request.Count == 0)
						{
							error = ErrorCode.GuildRequestNotFound;
						}
						else
						{
							for (int i = 0; i < response.request.Count; i++)
							{
								var guildJoinRequest = new GuildJoinRequest();
								guildJoinRequest.SetId(response.request[i].id);
								guildJoinRequest.SetGuildId(response.request[i].guildId);
								guildJoinRequest.SetCreatedAt(response.request[i].createdAt);
								list.Add(guildJoinRequest);
							}
						}
						break;
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						error = ErrorCode.NoPermission;
						break;
				}
				// The list is stored on the player on every path, so an error or an empty reply
				// replaces any previously cached requests with an empty list.
				this.guildJoinRequestList = list;
				onFinish(error, list);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}

		/// <summary>
		/// Lists requests from other players to join the player's guild, filling each applicant's
		/// profile fields for display and for approve or reject.
		/// </summary>
		public void GetJoinRequestListToPlayerGuild(Action<ErrorCode, List<GuildJoinRequest>> onFinish)
		{
			var command = new GuildJoinRequestListTo();
			command.onReceiveResponse = response =>
			{
				var error = ErrorCode.Ok;
				var list = new List<GuildJoinRequest>();
				switch (response.error)
				{
					case Error.NONE:
						if (response.guild != null)
						{
							playerGuild.Update(response.guild.id, (Guild.Member.Role)response.guild.role);
						}
						if (response.request == null)
						{
							error = ErrorCode.Unknown;
						}
						else if (response.request.Count == 0)
						{
							error = ErrorCode.GuildRequestNotFound;
						}
						else
						{
							for (int i = 0; i < response.request.Count; i++)
							{
								var guildJoinRequest = new GuildJoinRequest();
								guildJoinRequest.SetId(response.request[i].id);
								guildJoinRequest.SetPlayerId(response.request[i].playerId);
								guildJoinRequest.SetName(response.request[i].name);
								guildJoinRequest.SetComment(response.request[i].comment);
								guildJoinRequest.SetRank(response.request[i].rank);
								guildJoinRequest.SetLastAccessedAt(response.request[i].lastAccessedAt);
								guildJoinRequest.SetMasterObjectId(response.request[i].masterObjectId);
								guildJoinRequest.SetMasterWeaponId(response.request[i].masterWeaponId);
								guildJoinRequest.SetFriendStatus((FriendStatus)response.request[i].friendStatus);
								guildJoinRequest.SetCreatedAt(response.request[i].createdAt);
								list.Add(guildJoinRequest);
							}
						}
						break;
					case Error.NOT_GUILD_MEMBER:
						error = ErrorCode.NotGuildMember;
						break;
					case Error.GUILD_MEMBER_ROLE_NO_PERMISSION:
						error = ErrorCode.NoPermission;
						break;
				}
				// Unlike the outgoing-request list, this result is only passed to onFinish and is
				// not cached on the player.
				onFinish(error, list);
			};
			CommunicationEngine.GetInstance().AddCommand(command);
		}
	}
}
