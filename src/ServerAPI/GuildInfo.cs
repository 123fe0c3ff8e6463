/*
 * Fetches one guild by guildId. The Response returns a Guild with settings, member count, battle
 * score and rankings, an owner Member and the full members list. It is the only Guild type among
 * these responses with a members list; GuildSearch and GuildRecommend carry the owner alone.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildInfo :
        CommandBase<GuildInfo.Request, GuildInfo.Response> {

        public GuildInfo() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public int guildId;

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
                /// <summary>
                /// An int on each member. Every guild Member type here has it, and the Friend types
                /// in the friend commands do not.
                /// </summary>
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
                public List<Member> members;
            }

            public Guild guild;

            public Response() {

            }
        }
    }
}
