/*
 * Command that fetches the current expedition state: timing fields, the deck's character ids, and
 * lists of characters and weapons with their stats. Only DATA_NOT_FOUND is expected, so the
 * handler must check success before reading expedition.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class ExpeditionGet :
    CommandBase<ExpeditionGet.Request, ExpeditionGet.Response>
  {
    public ExpeditionGet()
    {
      expectedErrors = new List<Error>
      {
        Error.DATA_NOT_FOUND
      };
    }

    public class Request : RequestBase<Request>
    {
    }

    public class Response : ResponseBase<Response>
    {
      public class Weapon
      {
        public int id;
        public int masterWeaponId;
        public int level;
        public int passiveSkillLevel;
        public int attack;
      }

      /// <summary>
      /// Unlike the helper and friend lists, a character here points to its weapon through weaponId
      /// instead of nesting a Weapon object. It also carries hpMax and spPercent.
      /// </summary>
      public class Character
      {
        public int id;
        public int masterObjectId;
        public int level;
        public int attack;
        public int defense;
        public int critical;
        public int hp;
        public int hpMax;
        public int spCharge;
        public int spPercent;
        public int activeSkillLevel;
        public int passiveSkillLevel;
        public List<int> masterPassiveSkillIds;
        public int weaponId;
      }

      public class Expedition
      {
        public int startedAt;
        public int battledAt;
        public int expireAt;
        public int canRestartAt;
        public List<int> deckCharacterIds;
        public List<Character> characters;
        public List<Weapon> weapons;
      }

      public Expedition expedition;
    }
  }
}
