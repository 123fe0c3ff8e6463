/*
 * Models the friend-list command: an empty Request, and a Response holding a list of Friend
 * records. Each Friend nests a Character, which nests a Weapon, plus a Guild. The command class
 * only seeds expectedErrors. Sending, parsing and error handling belong to CommandBase,
 * RequestBase and ResponseBase.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class FriendList :
        CommandBase<FriendList.Request, FriendList.Response> {

        public FriendList() {
            // These are the same three error codes as in FriendReject, FriendRequestCancel,
            // FriendRequestList and FriendSearch. FriendRequest lists these three plus duplicate
            // and limit codes.
            this.expectedErrors = new List<Error> {
Error.PLAYER_NOT_FOUND,
Error.DATA_NOT_FOUND,
Error.PLAYER_CHARACTER_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Weapon {
                public int masterWeaponId;
                public int level;
                public int passiveSkillLevel;
            }

            public class Character {
                public int masterObjectId;
                public int level;
                public int attack;
                public int defense;
                public int hp;
                public int spCharge;
                public int critical;
                public int activeSkillLevel;
                public int passiveSkillLevel;
                /// <summary>
                /// A list of ids, separate from the single passiveSkillLevel above, so one
                /// character can report several passive skill ids.
                /// </summary>
                public List<int> masterPassiveSkillIds;
                public Weapon weapon;
            }

            public class Guild {
                public int id;
                public string name;
            }

            public class Friend {
                public int playerId;
                public int rank;
                public string name;
                public string comment;
                public int lastAccessedAt;
                public int createdAt;
                public Character character;
                public Guild guild;
            }

            public List<Friend> list;

            public Response() {

            }
        }
    }
}
