/*
 * Declares a command that claims several presents by id in one request, listing DATA_NOT_FOUND as
 * its one expected error. Each returned Present reports its own errorCode and isNew flag, and
 * lists characters, materials and weapon ids.
 */
using LitJson;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public class PlayerPresentReceive : CommandBase<PlayerPresentReceive.Request, PlayerPresentReceive.Response>
	{
		public PlayerPresentReceive()
		{
			expectedErrors = new List<Error>() { Error.DATA_NOT_FOUND };
		}

		public class Request : RequestBase<Request>
		{
			public List<int> presentIds;
		}

		public class Response : ResponseBase<Response>
		{
			public class Character
			{
				public int id;
				public int weaponId;
			}

			public class Material
			{
				public int masterItemId;
				public int quantity;
			}

			public class Present
			{
				public int id;
				/// <summary>
				/// Each item carries its own int code, separate from the Error value on the
				/// response itself, so one batch can report different outcomes for different items.
				/// </summary>
				public int errorCode;
				public bool isNew;
				public List<Character> characters;
				public List<Material> materials;
				public List<int> weaponIds;
			}

			public List<Present> presents;
		}
	}
}
