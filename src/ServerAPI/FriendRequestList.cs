/*
 * Lists friend requests: the Request has no fields, and the Response returns Friend records in the
 * same nested shape FriendList uses. The nested Weapon, Character, Guild and Friend types are
 * declared separately from FriendList's. So the two responses are distinct C# types even though
 * their fields match, and a field change in one must be copied to the other by hand.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class FriendRequestList :
        CommandBase<FriendRequestList.Request, FriendRequestList.Response> {

        public FriendRequestList() {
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
                /// <summary>
                /// Present here as in FriendList. FriendSearch's Friend has no createdAt.
                /// </summary>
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
