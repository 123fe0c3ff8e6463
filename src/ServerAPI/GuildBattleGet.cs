/*
 * Reads the guild battle state: a field-less Request, and a Response with current and last-week
 * term ids, last week's reward id, an episode id and a guildId.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildBattleGet :
        CommandBase<GuildBattleGet.Request, GuildBattleGet.Response> {

        public GuildBattleGet() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND,
Error.INVALID_DATA
            };
        }

        public class Request :
            RequestBase<Request> {

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public int masterGuildBattleTermId;
            public int lastWeekMasterGuildBattleTermId;
            public int lastWeekMasterGuildBattleRewardId;
            /// <summary>
            /// openAt, closeAt and battleCloseAt are plain 32-bit ints like the id fields, so any
            /// arithmetic on them stays in int range.
            /// </summary>
            public int openAt;
            public int closeAt;
            public int battleCloseAt;
            public int masterStoryEpisodeId;
            public int guildId;

            public Response() {

            }
        }
    }
}
