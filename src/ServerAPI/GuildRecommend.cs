/*
 * Returns recommended guilds in recommend, each with settings, member count, battle score,
 * rankings and an owner Member. The Guild fields match those in GuildBattleInRanking and
 * GuildBattleRanking. GuildSearch's Guild adds role and GuildInfo's adds members. All of these are
 * separate types, so a change to one shape must be repeated in the others.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildRecommend :
        CommandBase<GuildRecommend.Request, GuildRecommend.Response> {

        public GuildRecommend() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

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
                public int memberCount;
                public int guildBattleScore;
                public int guildBattleRanking;
                public int lastWeekRanking;
                public Member owner;
            }

            /// <summary>
            /// Nothing in this class caps or orders the entries.
            /// </summary>
            public List<Guild> recommend;

            public Response() {

            }
        }
    }
}
