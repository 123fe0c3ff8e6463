/*
 * Adds the upgrade operations for an owned character: evolving, stat level-ups, active and passive
 * skill enhancement, awakening and weapon equipping. Each action has a Can method that returns an
 * ErrorCode. The level-up and skill methods also report their material needs as int-to-int maps,
 * and level-up reports an Sc amount.
 */
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IMyCharacter : ICharacter, IKey <int>
	{
		ErrorCode CanEvolve ();
		void Evolve ();

		/// <summary>
		/// The five target levels go in the same order, attack, defense, hp, spCharge, critical, to
		/// this check, to LevelUp and to both cost queries.
		/// </summary>
		ErrorCode CanLevelUp(int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel);
		void LevelUp (int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel);
		Dictionary<int, int> GetRequiredMaterialsToLevelUp (int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel);
		int GetRequiredScToLevelUp (int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel);

		ErrorCode CanEnhanceActiveSkill (int activeSkillLevel);
		void EnhanceActiveSkill (int activeSkillLevel);
		Dictionary<int, int> GetRequiredMaterialToEnhanceActiveSkill (int activeSkillLevel);

		ErrorCode CanEnhancePassiveSkill (int passiveSkillLevel);
		void EnhancePassiveSkill (int passiveSkillLevel);
		Dictionary<int, int> GetRequiredMaterialToEnhancePassiveSkill (int passiveSkillLevel);

		ErrorCode CanAwake (Player.CharacterParameter parameter, int masterItemId);
		void Awake (Player.CharacterParameter parameter, int masterItemId);

		ErrorCode CanEquip (IWeapon weapon);
		void Equip (IWeapon weapon);

		IEnumerable<PassiveSkill.Element> GetMasterPassiveSkills ();
	}
}
