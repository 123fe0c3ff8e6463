/*
 * Declares a command that fetches another player's profile by targetPlayerId, listing
 * player-not-found and data-not-found as expected errors. The reply nests a Player, that player's
 * single Character, and that character's Weapon, each with its own levels and figures.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerProfileGet : CommandBase<PlayerProfileGet.Request, PlayerProfileGet.Response>
	{
		public PlayerProfileGet()
		{
			expectedErrors = new List<Error>() { Error.PLAYER_NOT_FOUND, Error.DATA_NOT_FOUND };
		}

		public class Request : RequestBase<Request>
		{
			public int targetPlayerId;
		}

		public class Response : ResponseBase<Response>
		{
			public class Weapon
			{
				public int masterWeaponId;
				public int level;
				public int passiveSkillLevel;
			}

			/// <summary>
			/// The stat fields here are named hp, attack and so on, while PlayerCharacterLevelUp
			/// sends fields ending in Level.
			/// </summary>
			public class Character
			{
				public int masterObjectId;
				public int level;
				public int activeSkillLevel;
				public int passiveSkillLevel;
				public int hp;
				public int spCharge;
				public int attack;
				public int defense;
				public int critical;
				/// <summary>
				/// There is one Weapon per character, holding only a master id, a level and a
				/// passive skill level.
				/// </summary>
				public Weapon weapon;
			}

			public class Player
			{
				public int playerId;
				public string name;
				public string comment;
				public int rank;
				public int lastAccessedAt;
				public Character character;
				/// <summary>
				/// basicTutorial is an int here, while PlayerTutorialProgress sends its value as a
				/// ulong.
				/// </summary>
				public int basicTutorial;
			}

			public Player player;
		}
	}
}
