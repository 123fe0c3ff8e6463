/*
 * Command that equips a weapon on a character for the expedition. Seven errors are expected,
 * mostly weapon validity checks plus a missing character or an unstarted expedition, and they
 * reach the handler as ordinary replies.
 */
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class ExpeditionWeaponEquip :
    CommandBase<ExpeditionWeaponEquip.Request, ExpeditionWeaponEquip.Response>
  {
    public ExpeditionWeaponEquip()
    {
      expectedErrors = new List<Error>
      {
        Error.PLAYER_CHARACTER_NOT_FOUND,
        Error.WEAPON_NOT_FOUND,
        Error.WEAPON_INVALID,
        Error.WEAPON_EQUIP_INVALID,
        Error.WEAPON_CATEGORY_INVALID,
        Error.WEAPON_PART_INVALID,
        Error.EXPEDITION_NOT_STARTED
      };
    }

    public class Request : RequestBase<Request>
    {
      public int characterId;
      public int weaponId;
    }

    public class Response : ResponseBase<Response>
    {
    }
  }
}
