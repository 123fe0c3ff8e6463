/*
 * Fetches guild battle rankings over a rank window: the Request carries weekAgo, startRank and
 * endRank. The Response returns Guild entries, each with score, ranking, last-week ranking and an
 * owner Member. Nothing here orders or bounds startRank against endRank, so a reversed window is
 * sent as set.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildBattleRanking :
        CommandBase<GuildBattleRanking.Request, GuildBattleRanking.Response> {

        public GuildBattleRanking() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public int weekAgo;
            public int startRank;
            public int endRank;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            /// <summary>
            /// Same fields as the Member types in GuildInfo, GuildRecommend, GuildSearch and
            /// GuildCreate, but declared separately, so instances do not convert between them.
            /// </summary>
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

            public List<Guild> ranking;

            public Response() {

            }
        }
    }
}
