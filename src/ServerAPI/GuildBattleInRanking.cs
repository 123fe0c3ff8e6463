/*
 * Ranks the members of one guild: the Request names a guildId and a weekAgo offset. The Response
 * returns a ranking list of Member entries plus a Guild summary whose owner is also a Member. This
 * Member has a guildId field that GuildBattleRanking's Member lacks, so the two Member types are
 * not interchangeable.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildBattleInRanking :
        CommandBase<GuildBattleInRanking.Request, GuildBattleInRanking.Response> {

        public GuildBattleInRanking() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public int guildId;
            /// <summary>
            /// A plain int. Nothing in this class bounds it, so 0, negative or large values are
            /// sent as set.
            /// </summary>
            public int weekAgo;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Member {
                public int playerId;
                public int guildId;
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
            /// Despite the shared name, this is a list of Member, not a list of Guild as in
            /// GuildBattleRanking.
            /// </summary>
            public List<Member> ranking;
            public Guild guild;

            public Response() {

            }
        }
    }
}
