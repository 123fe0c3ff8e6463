/*
 * Holds a player's id, name, comment, rank, last access time and character, each exposed through a
 * public getter and changed by a matching Set method that stores the value without checks.
 */
namespace Jalsato.Service.Noraneco.GameData
{
	public class PlayerInfo
	{
		public PlayerInfo()
		{
		}

		/// <summary>
		/// Private setters mean these values change only through the Set methods below.
		/// </summary>
		public int playerId { get; private set; }
		public string name { get; private set; }
		public string comment { get; private set; }
		public int rank { get; private set; }
		public int lastAccessedAt { get; private set; }
		public Character character { get; private set; }

		public void SetPlayerId(int playerId)
		{
			this.playerId = playerId;
		}

		public void SetName(string name)
		{
			this.name = name;
		}

		public void SetComment(string comment)
		{
			this.comment = comment;
		}

		public void SetRank(int rank)
		{
			this.rank = rank;
		}

		public void SetLastAccessedAt(int lastAccessedAt)
		{
			this.lastAccessedAt = lastAccessedAt;
		}

		public void SetCharacter(Character character){
			this.character = character;
		}
	}
}
