/*
 * Searches for players: the Request carries both a targetPlayerId and a name, and the Response
 * returns a list of Friend records. The nested types repeat FriendList's shape, except that Friend
 * omits createdAt. Code that reads createdAt from a FriendList entry therefore cannot be reused on
 * these entries.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class FriendSearch :
        CommandBase<FriendSearch.Request, FriendSearch.Response> {

        public FriendSearch() {
            this.expectedErrors = new List<Error> {
Error.PLAYER_NOT_FOUND,
Error.DATA_NOT_FOUND,
Error.PLAYER_CHARACTER_NOT_FOUND
            };
        }

        public class Request :
            RequestBase<Request> {

            /// <summary>
            /// An int and a string that start as 0 and null on a new Request. Nothing in this class
            /// checks which of the two is filled or whether both are.
            /// </summary>
            public int targetPlayerId;
            public string name;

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
                public List<int> masterPassiveSkillIds;
                public Weapon weapon;
            }

            public class Guild {
                public int id;
                public string name;
            }

            /// <summary>
            /// Same fields as FriendList.Response.Friend, minus createdAt.
            /// </summary>
            public class Friend {
                public int playerId;
                public int rank;
                public string name;
                public string comment;
                public int lastAccessedAt;
                public Character character;
                public Guild guild;
            }

            public List<Friend> list;

            public Response() {

            }
        }
    }
}
