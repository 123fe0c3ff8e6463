/*
 * Reads the guild shop: a field-less Request, and a Response with the current lineup id, the
 * indices already bought as a list of ints, and expireAt held as an int.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildShop :
        CommandBase<GuildShop.Request, GuildShop.Response> {

        public GuildShop() {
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

            public int masterGuildShopLineupId;
            public List<int> boughtItemIndices;
            public int expireAt;

            public Response() {

            }
        }
    }
}
