/*
 * Buys from the guild shop on ConsumeCommandBase and ConsumeRequestBase, like GachaLot, picking an
 * item by itemIndex. The expected errors include resource and sold-out codes.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GuildShopBuy :
        ConsumeCommandBase<GuildShopBuy.Request, GuildShopBuy.Response> {

        public GuildShopBuy() {
            this.expectedErrors = new List<Error> {
Error.DATA_NOT_FOUND,
Error.RESOURCE_INSUFFICIENT,
Error.RESOURCE_INCONSISTENT,
Error.INVALID_DATA,
Error.GUILD_SHOP_SOLD_OUT
            };
        }

        public class Request :
            ConsumeRequestBase<Request> {

            public int itemIndex;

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
