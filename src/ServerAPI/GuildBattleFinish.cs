/*
 * Ends a guild battle by sending its outcome as one string in result, and gets back an empty
 * Response.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildBattleFinish :
        CommandBase<GuildBattleFinish.Request, GuildBattleFinish.Response> {

        public GuildBattleFinish() {
            // This list mixes parameter and data checks with battle-state codes: a missing serial
            // number or member, an already finished battle, out of period, and full.
            this.expectedErrors = new List<Error> {
Error.INVALID_PARAMETER,
Error.INVALID_DATA,
Error.BATTLE_SERIALNUMBER_NOT_FOUND,
Error.BATTLE_MEMBER_NOT_FOUND,
Error.INVALID_BATTLE_MEMBER,
Error.BATTLE_ALREADY_FINISHED,
Error.GUILD_BATTLE_IS_OUT_OF_PERIOD,
Error.GUILD_BATTLE_IS_FULL
            };
        }

        public class Request :
            RequestBase<Request> {

            public string result;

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
