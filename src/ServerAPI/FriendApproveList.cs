/*
 * Command that lists players whose friend requests are waiting for approval. Each entry has
 * profile fields, a creation time, an optional guild, and a character with its weapon. The
 * character shape is close to the helper list's but has no playerObjectId. Three lookup errors are
 * expected and reach the handler as ordinary replies.
 */
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class FriendApproveList :
    CommandBase<FriendApproveList.Request, FriendApproveList.Response>
  {
    public FriendApproveList()
    {
      expectedErrors = new List<Error>
      {
        Error.PLAYER_NOT_FOUND,
        Error.DATA_NOT_FOUND,
        Error.PLAYER_CHARACTER_NOT_FOUND,
      };
    }

    public class Request : RequestBase<Request>
    {
    }

    public class Response : ResponseBase<Response>
    {
      public class Weapon
      {
        public int masterWeaponId;
        public int level;
        public int passiveSkillLevel;
      }

      public class Character
      {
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

      public class Guild
      {
        public int id;
        public String name;
      }

      public class Friend
      {
        public int playerId;
        public int rank;
        public string name;
        public string comment;
        public int lastAccessedAt;
        public int createdAt;
        public Character character;
        public Guild guild;
      }

      /// <summary>
      /// This is a List where the helper list uses an array, and LitJson fills either from a JSON
      /// array.
      /// </summary>
      public List<Friend> list;
    }
  }
}
