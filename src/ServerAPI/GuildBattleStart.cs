/*
 * Starts a guild battle from a stage, a story episode, a deck and a quest level, and gets back an
 * empty Response.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildBattleStart :
        CommandBase<GuildBattleStart.Request, GuildBattleStart.Response> {

        public GuildBattleStart() {
            // Besides data checks, this lists a transferred-battle code, the out-of-period and
            // full codes shared with GuildBattleFinish, and an invalid story type.
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND,
Error.INVALID_DATA,
Error.GUILD_BATTLE_TRANSFERRED,
Error.GUILD_BATTLE_IS_OUT_OF_PERIOD,
Error.GUILD_BATTLE_IS_FULL,
Error.STORY_TYPE_INVALID
            };
        }

        public class Request :
            RequestBase<Request> {

            public int stageId;
            public int masterStoryEpisodeId;
            public int deckId;
            public int questLevel;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public Response() {

            }
        }
    }
}
