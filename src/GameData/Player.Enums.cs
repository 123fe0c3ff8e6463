using System;

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{
		/// <summary>
		/// The numeric values start at 1.
		/// </summary>
		public enum SortOrder
		{
			OldestFirst   = 1,
			NewestFirst   = 2,
		}

		public enum CharacterParameter
		{
			Attack		= 1,
			Defense		= 2,
			Critical	= 3,
			Hp			= 4,
			SpCharge	= 5,
		}

		/// <summary>
		/// フュージョンの成功度
		/// </summary>
		public enum DegreeOfSuccess
		{
			/// <summary>
			/// 成功ではない時を表す（成功時には絶対返されない）
			/// </summary>
			None           = 0,
			/// <summary>
			/// 通常成功
			/// </summary>
			NormalSuccess  = 1,
			/// <summary>
			/// 大成功
			/// </summary>
			GreatSuccess   = 2,
			/// <summary>
			/// 特大成功
			/// </summary>
			SuperGreatSuccess   = 3,
		}
	}
}
