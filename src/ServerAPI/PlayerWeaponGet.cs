/*
 * Declares a command that lists weapons with their level, exp, skill level, skill exp, and
 * creation and update times.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerWeaponGet : CommandBase<PlayerWeaponGet.Request, PlayerWeaponGet.Response>
	{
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
				public int exp;
				public int skillLevel;
				public int skillExp;
				public int createdAt;
				public int updatedAt;
			}

			/// <summary>
			/// The field name is singular, but it holds a list of every returned weapon.
			/// </summary>
			public List<Weapon> weapon;
		}

	}
}
