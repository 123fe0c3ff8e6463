/*
 * Edits a guild using the same four Request fields as GuildCreate, but the Response carries only a
 * Guild with id and role.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildEdit :
        CommandBase<GuildEdit.Request, GuildEdit.Response> {

        public GuildEdit() {
            this.expectedErrors = new List<Error> {
Error.NAME_INVALID,
Error.GUILD_MEMBER_ROLE_NO_PERMISSION,
Error.GUILD_NAME_DUPLICATED
            };
        }

        public class Request :
            RequestBase<Request> {

            public string name;
            public string comment;
            public int playStyle;
            public int joinApproval;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            /// <summary>
            /// The same two-field id and role shape recurs in the GuildExpel, GuildJoin* and
            /// GuildRoleAppoint responses, each declared as its own type.
            /// </summary>
            public class Guild {
                public int id;
                public int role;
            }

            public Guild guild;

            public Response() {

            }
        }
    }
}
