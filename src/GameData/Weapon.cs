/*
 * A weapon instance built through setters: SetMasterWeaponId loads the master record, and SetLevel
 * passes that record's ranges and exponents to Utils.CalculateLevelParameter to get attack,
 * defense and critical. The master must be set before the level, and maxExp before exp, because
 * SetLevel reads masterWeapon and SetExp clamps against maxExp. Instances that also implement
 * IMyWeapon can be reached through my.
 */
using MasterWeaponElement = Jalsato.Service.Noraneco.Master.Weapon.Element;

namespace Jalsato.Service.Noraneco.GameData
{
	public class Weapon : IWeapon, IKey<int>
	{
		public Weapon() { }

		public bool IsMy()
		{
			// True only when the runtime object also implements IMyWeapon, as a subclass would.
			return this is IMyWeapon;
		}

		public IMyWeapon my
		{
			get
			{
				if (this.IsMy())
				{
					return this as IMyWeapon;
				}

				// A caller that reads my on a plain weapon gets an exception naming its id instead
				// of a null.
				throw new NoranecoException(string.Format("Not IMyWeapon: id={0}", this.id), false);
			}
		}

		public Weapon self
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// 武器ID
		/// </summary>
		public int id
		{
			get; private set;
		}

		/// <summary>
		/// マスター武器ID
		/// </summary>
		public int masterWeaponId
		{
			get; private set;
		}

		public MasterWeaponElement masterWeapon
		{
			get; private set;
		}

		/// <summary>
		/// 武器のレベル
		/// </summary>
		public int level
		{
			get; private set;
		}

		/// <summary>
		/// 現在のレベルでの経験値
		/// </summary>
		public int exp
		{
			get;
			private set;
		}

		/// <summary>
		/// 次レベルに到達するまでに必要な経験値
		/// </summary>
		public int maxExp
		{
			get;
			private set;
		}

		public int skillLevel
		{
			get;
			private set;
		}

		public int skillExp
		{
			get;
			private set;
		}

		public int total
		{
			get
			{
				// Reflects the stats last computed by SetLevel; all zero until it runs.
				return this.attack + this.defense + this.critical;
			}
		}

		public int attack
		{
			get;
			private set;
		}

		public int defense
		{
			get;
			private set;
		}

		public int critical
		{
			get;
			private set;
		}

		public int createdAt
		{
			get;
			private set;
		}

		public int updatedAt
		{
			get;
			private set;
		}

		/// <summary>
		/// Lets the weapon be keyed by its id through IKey&lt;int&gt;.
		/// </summary>
		public int GetKey()
		{
			return this.id;
		}

		public int GetAttackAtLevel(int level)
		{
            int min = this.masterWeapon.attackMin;
            int max = this.masterWeapon.attackMax;
            float exp = this.masterWeapon.attackExponent;

			// The result is already floored in CalculateLevelParameter, so within int range the
			// cast drops no fraction.
			return (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(
                level, this.masterWeapon.maxLevel, min, max, exp);
		}

		public int GetDefenseAtLevel(int level)
		{
			int min = this.masterWeapon.defenseMin;
            int max = this.masterWeapon.defenseMax;
            float exp = this.masterWeapon.defenseExponent;

			return (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(
                level, this.masterWeapon.maxLevel, min, max, exp);
		}

		public int GetCriticalAtLevel(int level)
		{
			int min = this.masterWeapon.criticalMin;
            int max = this.masterWeapon.criticalMax;
            float exp = this.masterWeapon.criticalExponent;

			return (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(
                level, this.masterWeapon.maxLevel, min, max, exp);
		}
		
		private Character owner;
		public virtual Character GetOwner()
		{
			return this.owner;
		}

		/// <summary>
		/// 武器ID
		/// </summary>
		public void SetId(int id)
		{
			this.id = id;
		}
		
		/// <summary>
		/// マスター武器ID
		/// </summary>
		public void SetMasterWeaponId(int masterWeaponId)
		{
			this.masterWeaponId = masterWeaponId;
			// Refreshes the cached master record; stats are not recomputed here, so call SetLevel
			// afterwards.
			this.masterWeapon = Jalsato.Service.Noraneco.Master.Weapon.Get(masterWeaponId);
		}
		
		/// <summary>
		/// 武器のレベル
		/// </summary>
		public void SetLevel(int level)
		{
			this.level = level;

			// All three stats are recomputed from the master data for the new level; masterWeapon
			// must already be set.
			this.attack = this.GetAttackAtLevel(level);
			this.defense = this.GetDefenseAtLevel(level);
			this.critical = this.GetCriticalAtLevel(level);
		}
		
		/// <summary>
		/// 現在のレベルでの経験値
		/// </summary>
		public void SetExp(int exp)
		{
			// Negative values become 0 and values above maxExp become maxExp, e.g. maxExp 100 and
			// exp 150 store 100, but a maxExp of 0 disables the upper limit.
			if (exp < 0)
			{
				Debug.LogWarning("Weapon exp should be 0+: id={0}, exp={1}", this.id, exp);
				exp = 0;
			}
			else if (exp > this.maxExp && this.maxExp > 0)
			{
				Debug.LogWarning("Weapon exp exceeding max: id={0}, exp={1}, maxExp={2}, masterWeaponId={3}", this.id, exp, this.maxExp, this.masterWeaponId);
				exp = this.maxExp;
			}
			
			this.exp = exp;
		}
		
		/// <summary>
		/// 次レベルに到達するまでに必要な経験値
		/// </summary>
		public void SetMaxExp(int maxExp)
		{
			this.maxExp = maxExp;
		}
		
		public void SetSkillLevel(int skillLevel)
		{
			this.skillLevel = skillLevel;
		}
		
		public void SetSkillExp(int skillExp)
		{
			this.skillExp = skillExp;
		}
				
		public void SetCreatedAt(int createdAt)
		{
			this.createdAt = createdAt;
		}
		
		public void SetUpdatedAt(int updatedAt)
		{
			this.updatedAt = updatedAt;
		}	

		/// <summary>
		/// Stores the owner returned by GetOwner, which subclasses may override.
		/// </summary>
		public void SetOwner(Character owner)
		{
			this.owner = owner;
		}
	}
}
