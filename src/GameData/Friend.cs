/*
 * Holds another player's public profile as filled in by its setters. The constructor creates an
 * empty Character and Guild, so character and guild are never null right after construction.
 * Neither has a setter here, so callers fill them through their own Set methods, and the Character
 * has no master data until SetMasterObjectId runs on it.
 */
namespace Jalsato.Service.Noraneco.GameData
{
	public class Friend
	{
		public int	playerId				{ get; private set; }
		public int	rank					{ get; private set; }
		public string	name				{ get; private set; }
		public string	comment				{ get; private set; }
		public int	lastAccessedAt			{ get; private set; }
		public int	createdAt				{ get; private set; }
		public Character	character		{ get; private set; }
		public Friend.Guild	guild			{ get; private set; }

		public Friend()
		{
			this.character = new Jalsato.Service.Noraneco.GameData.Character();
			this.guild = new Friend.Guild();
		}

		public void SetPlayerId( int playerId )
		{
			this.playerId = playerId;
		}

		public void SetRank( int rank )
		{
			this.rank = rank;
		}

		public void SetName( string name )
		{
			this.name = name;
		}

		public void SetComment( string comment )
		{
			this.comment = comment;
		}

		public void SetLastAccessedAt( int lastAccessedAt )
		{
			this.lastAccessedAt = lastAccessedAt;
		}

		public void SetCreatedAt( int unixtime )
		{
			this.createdAt = unixtime;
		}

		public class Guild
		{
			public int		id		{ get; private set; }
			public string	name	{ get; private set; }

			public Guild()
			{
			}

			public void SetId( int id )
			{
				this.id = id;
			}

			public void SetName( string name )
			{
				this.name = name;
			}
		}
	}
}
