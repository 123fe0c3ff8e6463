/*
 * Runs a gacha draw on ConsumeCommandBase and ConsumeRequestBase rather than the plain bases,
 * sending gachaSpecId and masterItemId. The Response echoes a gachaSpecId and lists Items.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class GachaLot :
        ConsumeCommandBase<GachaLot.Request, GachaLot.Response> {

        public GachaLot() {

        }

        public class Request :
            ConsumeRequestBase<Request> {

            public int gachaSpecId;
            public int masterItemId;

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            /// <summary>
            /// Each entry carries character, object, weapon, item and present ids side by side,
            /// plus an isNew flag.
            /// </summary>
            public class Item {
                public int characterId;
                public int masterObjectId;
                public int weaponId;
                public int masterWeaponId;
                public int masterItemId;
                public int presentId;
                public bool isNew;
            }

            public int gachaSpecId;
            public List<Item> items;

            public Response() {

            }
        }
    }
}
