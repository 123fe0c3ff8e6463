/*
 * Creates a guild: the Request carries name, comment and the int settings playStyle and
 * joinApproval. The Response returns a Guild with an owner Member and a role. Unlike the Guild in
 * GuildInfo or GuildSearch, this one has a rank field and no guildBattleScore, guildBattleRanking
 * or lastWeekRanking.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildCreate :
        CommandBase<GuildCreate.Request, GuildCreate.Response> {

        public GuildCreate() {
            // The listed errors are an invalid name, membership in another guild and a duplicate
            // name. GuildEdit shares the name codes but swaps the membership code for a role
            // permission code.
            this.expectedErrors = new List<Error> {
Error.NAME_INVALID,
Error.OTHER_GUILD_MEMBER,
Error.GUILD_NAME_DUPLICATED
            };
        }

        public class Request :
            RequestBase<Request> {

            public string name;
            public string comment;
            public int playStyle;
            public int joinApproval;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Member {
                public int playerId;
                public string name;
                public string comment;
                public int rank;
                public int role;
                public int lastAccessedAt;
                public int masterObjectId;
                public int masterWeaponId;
                public int guildBattleScore;
                public int guildBattleLevel;
                public int friendStatus;
            }

            public class Guild {
                public int id;
                public string name;
                public string comment;
                public int playStyle;
                public int joinApproval;
                public int rank;
                public int memberCount;
                public Member owner;
                public int role;
            }

            public Guild guild;

            public Response() {

            }
        }
    }
}
