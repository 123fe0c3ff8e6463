/*
 * Reports a guild battle result: a field-less Request, and a Response with current and last-week
 * term ids, the guild's id and name, and this week's and last week's ranking. It also returns a
 * ranking open/close pair held as ints and a reward id.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildBattleResult :
        CommandBase<GuildBattleResult.Request, GuildBattleResult.Response> {

        public GuildBattleResult() {
            // Lists STORY_IS_OUT_OF_PERIOD rather than the GUILD_BATTLE_IS_OUT_OF_PERIOD code used
            // by GuildBattleStart and GuildBattleFinish.
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND,
Error.STORY_IS_OUT_OF_PERIOD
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
            public int guildId;
            public string guildName;
            public int guildRanking;
            public int lastWeekGuildRanking;
            public int rankingOpenAt;
            public int rankingCloseAt;
            public int masterGuildBattleRewardId;

            public Response() {

            }
        }
    }
}
