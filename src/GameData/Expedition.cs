/*
 * Tracks one expedition's characters, weapons, parts and timing, with id lookups built beside the
 * lists. The constructor runs Restart, which replaces every collection with a new empty one and
 * resets the times, so no collection starts null. GetWeapons, IsActive and CanRestart compare the
 * stored times with ServerTime.now or with each other.
 */
namespace Jalsato.Service.Noraneco.GameData
{
	using Service.Noraneco.Master;

	using System.Collections.Generic;

	public class Expedition
	{
		public const int BATTLE_RESULT_STATE_WIN	= 2;
		public const int BATTLE_RESULT_STATE_LOSE	= 3;

		public List<Character>				teamCharacters		{ get; private set; }
		public Dictionary<int, Character>	characterDictionary	{ get; private set; }
		public List<Character>				deckCharacters		{ get; private set; }
		private List<Weapon>				weapons;
		private Dictionary<int, Weapon>		weaponDictionary;
		public Dictionary<int, Player.Part>	parts				{ get; private set; }
		public int							startedAt			{ get; private set; }
		public int							battledAt			{ get; private set; }
		public int							expireAt			{ get; set; }
		public int							canRestartAt		{ get; private set; }

		public Expedition()
		{
			Restart();
		}

		public void Restart()
		{
			teamCharacters			= new List<Character>();
			deckCharacters			= new List<Character>();
			characterDictionary		= new Dictionary<int, Character>();
			weapons					= new List<Weapon>();
			weaponDictionary		= new Dictionary<int, Weapon>();
			parts					= new Dictionary<int, Player.Part>();
			startedAt				= 0;
			battledAt				= 0;
			// Runs for the master parameter's time from now; when the parameter is missing it falls
			// back to 0, which makes the expedition inactive at once.
			expireAt				= ServerTime.now + GetAvailableTime();
			// CanRestart compares this value directly with ServerTime.now, so it is an absolute
			// time; any server time at or past it passes.
			canRestartAt			= 86400;
		}

		/// <summary>
		/// Adds to characterDictionary without clearing it, so entries from an earlier call stay
		/// until Restart; a repeated id keeps the last character.
		/// </summary>
		public void SetTeamCharacters( List<Character> characters )
		{
			this.teamCharacters = characters;
			for ( var i = 0; i < characters.Count; ++i ) {
				characterDictionary[ characters[ i ].id ] = characters[ i ];
			}
		}

		public void SetDeckCharacters( List<Character> characters )
		{
			this.deckCharacters = characters;
		}

		/// <summary>
		/// Same merge as SetTeamCharacters, into weaponDictionary; the list is kept by reference.
		/// </summary>
		public void SetWeapons( List<Weapon> weapons )
		{
			this.weapons = weapons;
			for ( var i = 0; i < weapons.Count; ++i ) {
				weaponDictionary[ weapons[ i ].id ] = weapons[ i ];
			}
		}

		public void SetParts( Dictionary<int, Player.Part> parts )
		{
			this.parts = parts;
		}

		public void SetStartedAt( int startedAt )
		{
			this.startedAt = startedAt;
		}

		public void SetBattledAt( int battledAt )
		{
			this.battledAt = battledAt;
		}

		public void SetExpireAt( int expireAt )
		{
			this.expireAt = expireAt;
		}

		public void SetCanRestartAt( int canRestartAt )
		{
			this.canRestartAt = canRestartAt;
		}

		/// <summary>
		/// When startedAt &lt; battledAt, it returns the stored list itself, so changes to that
		/// list change this expedition. Otherwise it returns a copy with a new Weapon added for
		/// each player weapon whose master part is Whole: 3 stored weapons and 2 such player
		/// weapons give 5.
		/// </summary>
		public List<Weapon> GetWeapons( Player player )
		{
			if ( startedAt < battledAt ) {
				return weapons;
			}
			var newWeapons = new List<Weapon>( weapons );
			foreach ( IWeapon item in player.weaponCollection ) {
				if ( item.masterWeapon.part == Master.Weapon.Part.Whole ) {
					var weapon = new Weapon();
					weapon.SetId( item.id );
					weapon.SetMasterWeaponId( item.masterWeapon.id );
					weapon.SetLevel( item.level );
					weapon.SetSkillLevel( item.skillLevel );
					newWeapons.Add( weapon );
				}
			}
			return newWeapons;
		}


		/// <summary>
		/// This and GetTeamMemberMax fall back to 0 when the parameter is missing.
		/// </summary>
		public static int GetAvailableTime()
		{
			return MasterParameter.GetValue<int>( "expedition_available_time", 0 );
		}
		
		public static int GetTeamMemberMax()
		{
			return MasterParameter.GetValue<int>( "expedition_team_member_max", 0 );
		}

		/// <summary>
		/// Requires expireAt to be strictly later than now, so at expireAt itself the expedition is
		/// no longer active.
		/// </summary>
		public bool IsActive()
		{
			return expireAt > ServerTime.now;
		}

		public bool CanRestart()
		{
			return ServerTime.now >= canRestartAt;
		}
	}
}
