/*
 * Queries gacha info: the Request sends an array of master gacha spec ids, and the Response
 * returns Item entries pairing a masterGachaSpecId with a count. The constructor leaves
 * expectedErrors unset, unlike every friend and guild command.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GachaInfo :
        CommandBase<GachaInfo.Request, GachaInfo.Response> {

        public GachaInfo() {

        }

        public class Request :
            RequestBase<Request> {

            public int[] masterGachaSpecIds;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Item {
                public int masterGachaSpecId;
                public int count;
            }

            public List<Item> items;

            public Response() {

            }
        }
    }
}
