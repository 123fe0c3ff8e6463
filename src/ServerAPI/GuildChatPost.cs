/*
 * Posts to guild chat with an int type and a message string, and gets back an empty Response.
 * INVALID_GUILD_CHAT_MESSAGE_TYPE is listed as expected alongside NOT_JOINED_GUILD.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildChatPost :
        CommandBase<GuildChatPost.Request, GuildChatPost.Response> {

        public GuildChatPost() {
            this.expectedErrors = new List<Error> {
Error.NOT_JOINED_GUILD,
Error.INVALID_GUILD_CHAT_MESSAGE_TYPE
            };
        }

        public class Request :
            RequestBase<Request> {

            public int type;
            public string message;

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
