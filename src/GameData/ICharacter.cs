/*
 * Exposes a character's master records, current stats, per-stat levels, awakening values, skill
 * levels and equipped weapon, keyed by an int. IsMy and my lead to the owned-character view, which
 * adds the upgrade operations.
 */
using System;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface ICharacter : IKey<int>
	{
		bool IsMy ();
		IMyCharacter my { get; }
		Character self { get; }

		Jalsato.Service.Noraneco.Master.Object.Element masterObject { get; }
		Jalsato.Service.Noraneco.Master.CharacterEnhancement.Element masterEnhancement { get; }

		int id { get; }
		int level { get; }
		int total { get; }
		int attack { get; }
		int defense { get; }
		int hp { get; }
		int spCharge { get; }
		int critical { get; }

		int attackLevel { get; }
		int defenseLevel { get; }
		int hpLevel { get; }
		int spChargeLevel { get; }
		int criticalLevel { get; }

		int attackAwakeningUnlocked { get; }
		int defenseAwakeningUnlocked { get; }
		int criticalAwakeningUnlocked { get; }
		int hpAwakeningUnlocked { get; }
		int spChargeAwakeningUnlocked { get; }

		int passiveSkillLevel { get; }
		int activeSkillLevel { get; }
		int createdAt { get; }
		int updatedAt { get; }

		IWeapon weapon { get; }

		/// <summary>
		/// Each takes a level of one stat and returns that stat's value at it; the Max methods
		/// below give the upper bound for those levels, and GetLevelMax covers the overall level.
		/// </summary>
		int GetAttackAtLevel (int attackLevel);
		int GetDefenseAtLevel (int defenseLevel);
		int GetHpAtLevel (int hpLevel);
		int GetSpChargeAtLevel (int spChargeLevel);
		int GetCriticalAtLevel (int criticalLevel);

		int GetAttackLevelMax ();
		int GetDefenseLevelMax ();
		int GetHpLevelMax ();
		int GetLevelMax ();
		int GetCriticalLevelMax ();
		int GetSpChargeLevelMax ();
	}
}
