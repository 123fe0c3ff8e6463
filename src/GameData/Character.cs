/*
 * Holds one character's stats and levels, plus its master object and enhancement entries, and
 * keeps the derived values in step with the levels. SetMasterObjectId has to run first. Each of
 * the five level setters then clamps its level between the enhancement's init value and its
 * awakened maximum, stores it, recomputes the matching stat through a Get...AtLevel curve, and
 * rebuilds level as the sum of the five levels. Awakening counts must be set before those setters,
 * because every level maximum grows with them. The plain stat setters store values without checks,
 * so a stat set directly is not tied to its level.
 */
namespace Jalsato.Service.Noraneco.GameData
{
	using System;
	using System.Collections.Generic;

	using Service.Noraneco.Master;


	/// <summary>
	/// IsMy is a runtime type test, so the answer depends on whether the concrete object also
	/// implements IMyCharacter.
	/// </summary>
	public class Character : ICharacter, IKey<int>
	{
		public bool IsMy()
		{
			return this is IMyCharacter;
		}

		/// <summary>
		/// Throws NoranecoException carrying the id instead of returning null, so check IsMy first
		/// when the object may not be IMyCharacter.
		/// </summary>
		public IMyCharacter my
		{
			get
			{
				if ( IsMy() ) return this as IMyCharacter;
				throw new NoranecoException( string.Format( "Not IMyCharacter: id={0}", id ) );
			}
		}

		public Character self
		{
			get { return this; }
		}

		public int	masterObjectId		{ get; private set; }
		public Master.Object.Element				masterObject		{ get; private set; }
		public Master.CharacterEnhancement.Element	masterEnhancement	{ get; private set; }
		public int	id					{ get; private set; }
		public int	playerObjectId		{ get; private set; }
		public int	level				{ get; private set; }
		/// <summary>
		/// Sums the current stat values, not the levels. hp counts at a tenth with integer
		/// division, so hp 1234 adds 123. When weapon returns null, reading this throws
		/// NullReferenceException.
		/// </summary>
		public int	total				=> hp / 10 + spCharge + attack + defense + critical + weapon.total;
		public int	attack				{ get; private set; }
		public int	defense				{ get; private set; }
		public int	hp					{ get; private set; }
		public int	hpMax				{ get; private set; }
		public int	spCharge			{ get; private set; }
		public int	spPercent			{ get; private set; }
		public int	critical			{ get; private set; }
		public int	attackLevel			{ get; private set; }
		public int	defenseLevel		{ get; private set; }
		public int	hpLevel				{ get; private set; }
		public int	spChargeLevel		{ get; private set; }
		public int	criticalLevel		{ get; private set; }
		public int	passiveSkillLevel	{ get; private set; }
		public int	activeSkillLevel	{ get; private set; }
		public List<int>	masterPassiveSkillIds { get; private set; }
		public int	createdAt			{ get; private set; }
		public int	updatedAt			{ get; private set; }

		/// <summary>
		/// Virtual, so a subclass can supply the weapon another way; SetWeapon writes only the
		/// value behind this base property.
		/// </summary>
		public virtual IWeapon	weapon { get; private set; }

		/// <summary>
		/// Calls the curve with the level shifted by one and with attackLevelMax + 1 as the curve
		/// end, truncates the result to int, then adds attackLimitBreak for each level past
		/// attackLevelMax. With attackLevelMax 10, attackLimitBreak 5 and attackLevel 13, the curve
		/// gets 14 and 11 and the bonus is 5 * 3 = 15. At or below the cap the bonus is 0. Needs
		/// both master entries set, or it throws NullReferenceException.
		/// </summary>
		public int GetAttackAtLevel( int attackLevel )
		{
			return (int)Utils.CalculateLevelParameter( attackLevel + 1, masterEnhancement.attackLevelMax + 1,
				masterObject.attackMin, masterObject.attackMax, masterObject.attackExponent ) +
				masterEnhancement.attackLimitBreak * Math.Max( 0, attackLevel - masterEnhancement.attackLevelMax );
		}

		/// <summary>
		/// Same scheme as GetAttackAtLevel, using the defense fields of both master entries.
		/// </summary>
		public int GetDefenseAtLevel( int defenseLevel )
		{
			return (int)Utils.CalculateLevelParameter( defenseLevel + 1, masterEnhancement.defenseLevelMax + 1,
				masterObject.defenseMin, masterObject.defenseMax, masterObject.defenseExponent ) +
				masterEnhancement.defenseLimitBreak * Math.Max( 0, defenseLevel - masterEnhancement.defenseLevelMax );
		}

		/// <summary>
		/// Same scheme as GetAttackAtLevel, using the hp fields; SetHpLevel writes its result into
		/// hp.
		/// </summary>
		public int GetHpAtLevel( int hpLevel )
		{
			return (int)Utils.CalculateLevelParameter( hpLevel + 1, masterEnhancement.hpLevelMax + 1,
				masterObject.hpMin, masterObject.hpMax, masterObject.hpExponent ) +
				masterEnhancement.hpLimitBreak * Math.Max( 0, hpLevel - masterEnhancement.hpLevelMax );
		}

		/// <summary>
		/// Same scheme as GetAttackAtLevel, using the spCharge fields.
		/// </summary>
		public int GetSpChargeAtLevel( int spChargeLevel )
		{
			return (int)Utils.CalculateLevelParameter( spChargeLevel + 1, masterEnhancement.spChargeLevelMax + 1,
				masterObject.spChargeMin, masterObject.spChargeMax, masterObject.spChargeExponent ) +
				masterEnhancement.spChargeLimitBreak * Math.Max( 0, spChargeLevel - masterEnhancement.spChargeLevelMax );
		}

		/// <summary>
		/// Same scheme as GetAttackAtLevel, using the critical fields.
		/// </summary>
		public int GetCriticalAtLevel( int criticalLevel )
		{
			return (int)Utils.CalculateLevelParameter( criticalLevel + 1, masterEnhancement.criticalLevelMax + 1,
				masterObject.criticalMin, masterObject.criticalMax, masterObject.criticalExponent ) +
				masterEnhancement.criticalLimitBreak * Math.Max( 0, criticalLevel - masterEnhancement.criticalLevelMax );
		}

		/// <summary>
		/// Awakening counts; each one raises the matching level cap by GetAwakeCountMax() levels.
		/// </summary>
		public int	attackAwakeningUnlocked		{ get; private set; }
		public int	defenseAwakeningUnlocked	{ get; private set; }
		public int	criticalAwakeningUnlocked	{ get; private set; }
		public int	hpAwakeningUnlocked			{ get; private set; }
		public int	spChargeAwakeningUnlocked	{ get; private set; }


		/// <summary>
		/// Base cap plus unlocked count times the per-awakening amount: attackLevelMax 40,
		/// attackAwakeningUnlocked 2 and GetAwakeCountMax() 5 give 50. Levels above attackLevelMax
		/// earn the limit-break bonus in GetAttackAtLevel.
		/// </summary>
		public int GetAttackLevelMax()
		{
			return masterEnhancement.attackLevelMax + attackAwakeningUnlocked * masterEnhancement.GetAwakeCountMax();
		}

		public int GetDefenseLevelMax()
		{
			return masterEnhancement.defenseLevelMax + defenseAwakeningUnlocked * masterEnhancement.GetAwakeCountMax();
		}

		public int GetCriticalLevelMax()
		{
			return masterEnhancement.criticalLevelMax + criticalAwakeningUnlocked * masterEnhancement.GetAwakeCountMax();
		}

		public int GetHpLevelMax()
		{
			return masterEnhancement.hpLevelMax + hpAwakeningUnlocked * masterEnhancement.GetAwakeCountMax();
		}

		public int GetSpChargeLevelMax()
		{
			return masterEnhancement.spChargeLevelMax + spChargeAwakeningUnlocked * masterEnhancement.GetAwakeCountMax();
		}

		/// <summary>
		/// Sum of the five caps, which is the highest value the level sum kept by the level setters
		/// can reach.
		/// </summary>
		public int GetLevelMax()
		{
			return GetAttackLevelMax() + GetDefenseLevelMax() + GetCriticalLevelMax() + GetHpLevelMax() + GetSpChargeLevelMax();
		}

		/// <summary>
		/// Returns id, so the key is 0 until SetId runs.
		/// </summary>
		public int GetKey()
		{
			return this.id;
		}

		public Character()
		{
		}

		/// <summary>
		/// Both master entries are looked up by the same id. The level setters and the
		/// Get...AtLevel curves read them, so call this before any of those.
		/// </summary>
		public void SetMasterObjectId( int masterObjectId )
		{
			this.masterObjectId = masterObjectId;
			this.masterObject = Master.Object.Get( masterObjectId );
			this.masterEnhancement = Master.CharacterEnhancement.Get( masterObjectId );
		}

		public void SetPlayerObjectId( int playerObjectId )
		{
			this.playerObjectId = playerObjectId;
		}

		public void SetId( int id )
		{
			this.id = id;
		}

		public void SetLevel( int level )
		{
			this.level = level;
		}

		/// <summary>
		/// Clamps below to hpLevelInit and above to GetHpLevelMax(), logging a warning in either
		/// case, then stores the level, sets hp and recomputes level. With init 1 and cap 50, an
		/// input of 60 stores 50. Without masterEnhancement it logs and returns, leaving hpLevel,
		/// hp and level unchanged. hpMax is not touched.
		/// </summary>
		public void SetHpLevel( int hpLevel )
		{
			if ( masterEnhancement == null ) {
				Debug.LogWarning( "Character has no masterEnhancement: id={0}, masterObjectId={1}", new object[] { id, masterObjectId } );
				return;
			}
			if ( hpLevel < masterEnhancement.hpLevelInit ) {
				Debug.LogWarning( "Character hpLevel less than init: id={0}, hpLevel={1}, masterObjectId={2}, init={3}",
					new object[] { id, hpLevel, masterObjectId, masterEnhancement.hpLevelInit } );
				hpLevel = masterEnhancement.hpLevelInit;
			} else if ( hpLevel > GetHpLevelMax() ) {
				Debug.LogWarning( "Character hpLevel greater than max: id={0}, hpLevel={1}, masterObjectId={2}, max={3}, awaken={4}",
					new object[] { id, hpLevel, masterObjectId, masterEnhancement.hpLevelMax, hpAwakeningUnlocked } );
				hpLevel = GetHpLevelMax();
			}
			this.hpLevel = hpLevel;
			// Overwrites hp with the full value for this level, discarding any earlier SetHp
			// value.
			SetHp( GetHpAtLevel( hpLevel ) );
			// The parameter already holds the clamped value, so the sum uses the new hpLevel and
			// the four stored levels.
			SetLevel( attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel );
		}

		/// <summary>
		/// Same clamp, store, derive and sum steps as SetHpLevel, against spChargeLevelInit and
		/// GetSpChargeLevelMax(), writing spCharge.
		/// </summary>
		public void SetSpChargeLevel( int spChargeLevel )
		{
			if ( masterEnhancement == null ) {
				Debug.LogWarning( "Character has no masterEnhancement: id={0}, masterObjectId={1}", new object[] { id, masterObjectId } );
				return;
			}
			if ( spChargeLevel < masterEnhancement.spChargeLevelInit ) {
				Debug.LogWarning( "Character spChargeLevel less than init: id={0}, spChargeLevel={1}, masterObjectId={2}, init={3}",
					new object[] { id, spChargeLevel, masterObjectId, masterEnhancement.spChargeLevelInit } );
				spChargeLevel = masterEnhancement.spChargeLevelInit;
			} else if ( spChargeLevel > GetSpChargeLevelMax() ) {
				Debug.LogWarning( "Character spChargeLevel greater than max: id={0}, spChargeLevel={1}, masterObjectId={2}, max={3}, awaken={4}",
					new object[] { id, spChargeLevel, masterObjectId, masterEnhancement.spChargeLevelMax, spChargeAwakeningUnlocked } );
				spChargeLevel = GetSpChargeLevelMax();
			}
			this.spChargeLevel = spChargeLevel;
			SetSpCharge( GetSpChargeAtLevel( spChargeLevel ) );
			SetLevel( attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel );
		}

		/// <summary>
		/// Same steps as SetHpLevel, against attackLevelInit and GetAttackLevelMax(), writing
		/// attack.
		/// </summary>
		public void SetAttackLevel( int attackLevel )
		{
			if ( masterEnhancement == null ) {
				Debug.LogWarning( "Character has no masterEnhancement: id={0}, masterObjectId={1}", new object[] { id, masterObjectId } );
				return;
			}
			if ( attackLevel < masterEnhancement.attackLevelInit ) {
				Debug.LogWarning( "Character attackLevel less than init: id={0}, attackLevel={1}, masterObjectId={2}, init={3}",
					new object[] { id, attackLevel, masterObjectId, masterEnhancement.attackLevelInit } );
				attackLevel = masterEnhancement.attackLevelInit;
			} else if ( attackLevel > GetAttackLevelMax() ) {
				Debug.LogWarning( "Character attackLevel greater than max: id={0}, attackLevel={1}, masterObjectId={2}, max={3}, awaken={4}",
					new object[] { id, attackLevel, masterObjectId, masterEnhancement.attackLevelMax, attackAwakeningUnlocked } );
				attackLevel = GetAttackLevelMax();
			}
			this.attackLevel = attackLevel;
			SetAttack( GetAttackAtLevel( attackLevel ) );
			SetLevel( attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel );
		}

		/// <summary>
		/// Same steps as SetHpLevel, against defenseLevelInit and GetDefenseLevelMax(), writing
		/// defense.
		/// </summary>
		public void SetDefenseLevel( int defenseLevel )
		{
			if ( masterEnhancement == null ) {
				Debug.LogWarning( "Character has no masterEnhancement: id={0}, masterObjectId={1}", new object[] { id, masterObjectId } );
				return;
			}
			if ( defenseLevel < masterEnhancement.defenseLevelInit ) {
				Debug.LogWarning( "Character defenseLevel less than init: id={0}, defenseLevel={1}, masterObjectId={2}, init={3}",
					new object[] { id, defenseLevel, masterObjectId, masterEnhancement.defenseLevelInit } );
				defenseLevel = masterEnhancement.defenseLevelInit;
			} else if ( defenseLevel > GetDefenseLevelMax() ) {
				Debug.LogWarning( "Character defenseLevel greater than max: id={0}, defenseLevel={1}, masterObjectId={2}, max={3}, awaken={4}",
					new object[] { id, defenseLevel, masterObjectId, masterEnhancement.defenseLevelMax, defenseAwakeningUnlocked } );
				defenseLevel = GetDefenseLevelMax();
			}
			this.defenseLevel = defenseLevel;
			SetDefense( GetDefenseAtLevel( defenseLevel ) );
			SetLevel( attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel );
		}

		/// <summary>
		/// Same steps as SetHpLevel, against criticalLevelInit and GetCriticalLevelMax(), writing
		/// critical.
		/// </summary>
		public void SetCriticalLevel( int criticalLevel )
		{
			if ( masterEnhancement == null ) {
				Debug.LogWarning( "Character has no masterEnhancement: id={0}, masterObjectId={1}", new object[] { id, masterObjectId } );
				return;
			}
			if ( criticalLevel < masterEnhancement.criticalLevelInit ) {
				Debug.LogWarning( "Character criticalLevel less than init: id={0}, criticalLevel={1}, masterObjectId={2}, init={3}",
					new object[] { id, criticalLevel, masterObjectId, masterEnhancement.criticalLevelInit } );
				criticalLevel = masterEnhancement.criticalLevelInit;
			} else if ( criticalLevel > GetCriticalLevelMax() ) {
				Debug.LogWarning( "Character criticalLevel greater than max: id={0}, criticalLevel={1}, masterObjectId={2}, max={3}, awaken={4}",
					new object[] { id, criticalLevel, masterObjectId, masterEnhancement.criticalLevelMax, criticalAwakeningUnlocked } );
				criticalLevel = GetCriticalLevelMax();
			}
			this.criticalLevel = criticalLevel;
			SetCritical( GetCriticalAtLevel( criticalLevel ) );
			SetLevel( attackLevel + defenseLevel + hpLevel + spChargeLevel + criticalLevel );
		}

		/// <summary>
		/// Only stores the count. A level already stored outside the new cap is not re-clamped
		/// until its level setter runs again; the other four awakening setters behave the same way.
		/// </summary>
		public void SetHpAwakeningUnlocked( int hpAwakeningUnlocked )
		{
			this.hpAwakeningUnlocked = hpAwakeningUnlocked;
		}

		public void SetSpChargeAwakeningUnlocked( int spChargeAwakeningUnlocked )
		{
			this.spChargeAwakeningUnlocked = spChargeAwakeningUnlocked;
		}

		public void SetAttackAwakeningUnlocked( int attackAwakeningUnlocked )
		{
			this.attackAwakeningUnlocked = attackAwakeningUnlocked;
		}

		public void SetDefenseAwakeningUnlocked( int defenseAwakeningUnlocked )
		{
			this.defenseAwakeningUnlocked = defenseAwakeningUnlocked;
		}

		public void SetCriticalAwakeningUnlocked( int criticalAwakeningUnlocked )
		{
			this.criticalAwakeningUnlocked = criticalAwakeningUnlocked;
		}

		/// <summary>
		/// Stores hp with no clamp against hpMax; SetHpLevel also writes through here.
		/// </summary>
		public void SetHp( int hp )
		{
			this.hp = hp;
		}

		public void SetHpMax( int hpMax )
		{
			this.hpMax = hpMax;
		}

		public void SetSpCharge( int spCharge )
		{
			this.spCharge = spCharge;
		}

		public void SetSpPercent( int spPercent )
		{
			this.spPercent = spPercent;
		}

		public void SetAttack( int attack )
		{
			this.attack = attack;
		}

		public void SetDefense( int defense )
		{
			this.defense = defense;
		}

		public void SetCritical( int critical )
		{
			this.critical = critical;
		}

		public void SetActiveSkillLevel( int activeSkillLevel )
		{
			this.activeSkillLevel = activeSkillLevel;
		}

		public void SetPassiveSkillLevel( int passiveSkillLevel )
		{
			this.passiveSkillLevel = passiveSkillLevel;
		}

		/// <summary>
		/// Keeps the caller's list reference, so later changes to that list show up here.
		/// </summary>
		public void SetMasterPassiveSkillIds( List<int> masterPassiveSkillIds )
		{
			this.masterPassiveSkillIds = masterPassiveSkillIds;
		}

		public void SetCreatedAt( int createdAt )
		{
			this.createdAt = createdAt;
		}

		public void SetUpdatedAt( int updatedAt )
		{
			this.updatedAt = updatedAt;
		}

		public void SetWeapon( IWeapon weapon )
		{
			this.weapon = weapon;
		}
	}
}
