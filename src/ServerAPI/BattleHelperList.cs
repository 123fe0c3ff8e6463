/*
 * Server command that lists helper players offered for a battle. Each helper has a rank, profile
 * text, a friend flag, an optional guild, and one character with its equipped weapon. The request
 * adds no fields of its own. PLAYER_NOT_FOUND and INVALID_PARAMETER reach the response handler as
 * ordinary replies instead of causing a retry or an exception in CommandBase.
 */
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class BattleHelperList :
    CommandBase<BattleHelperList.Request, BattleHelperList.Response>
  {
    public BattleHelperList()
    {
      expectedErrors = new List<Error>
      {
        Error.PLAYER_NOT_FOUND,
        Error.INVALID_PARAMETER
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
        public int playerObjectId;
        public int masterObjectId;
        public Weapon weapon;
        public int level;
        public int hp;
        public int spCharge;
        public int attack;
        public int defense;
        public int critical;
        public List<int> masterPassiveSkillIds;
        public int passiveSkillLevel;
        public int activeSkillLevel;
      }

      public class Guild
      {
        public int id;
        public String name;
      }

      public class Helper
      {
        public int playerId;
        public int rank;
        public string name;
        public string comment;
        public int lastAccessedAt;
        public bool friend;
        public Character character;
        public Guild guild;
      }

      /// <summary>
      /// LitJson fills these classes by member name, so each field name must match its response key
      /// exactly.
      /// </summary>
      public Helper[] helpers;
    }
  }
}
