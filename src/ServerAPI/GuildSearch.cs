/*
 * Searches guilds: the Request filters by guildId, name, playStyle, joinApproval and an int
 * includeFull, and carries an int cursor. The Response returns a single guild, a guilds list and a
 * cursor. Its Guild type adds role to the shape GuildRecommend uses.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildSearch :
        CommandBase<GuildSearch.Request, GuildSearch.Response> {

        public GuildSearch() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public int guildId;
            public string name;
            public int playStyle;
            public int joinApproval;
            /// <summary>
            /// An int, not a bool, so it goes out as a number and defaults to 0.
            /// </summary>
            public int includeFull;
            public int cursor;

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
                public int role;
            }

            /// <summary>
            /// A single Guild alongside the guilds list; nothing in this class relates the two.
            /// </summary>
            public Guild guild;
            public List<Guild> guilds;
            /// <summary>
            /// Same int type as Request.cursor, so the value can be copied into a new Request
            /// without conversion.
            /// </summary>
            public int cursor;

            public Response() {

            }
        }
    }
}
