/*
 * Defines master data rows for weapons, tips, world tips and tutorial lines, each keyed by its id
 * through GetKey. Weapon rows also resolve related rows on demand through MasterWrapperBase.Get.
 * Their passive skills come from up to three ids. Their evolution chain is found by following
 * evolveToMasterWeaponId from evolveOriginMasterWeaponId. Results are kept in the row, and every
 * chain walk stops after ten steps.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato
{
	namespace Service
	{
		namespace Noraneco
		{
			namespace Master
			{
				public class Weapon : Jalsato.Master.MasterBase<Weapon, Weapon.Element, int>
				{
					public enum Category
					{
						None = 0,
						LargeSword = 1,
						DoubleSword = 2,
						Hammer = 3,
						Knuckle = 4,
						Material = 5,
						StrongEnemy1 = 30,
						StrongEnemy2 = 31,
						StrongEnemy3 = 32,
						StrongEnemy4 = 33,
						StrongEnemy5 = 34,
						StrongEnemy6 = 35,
						Artillery = 100,
						Pipe = 110,
						WireTrap = 120,
						SpikeTrap = 130,
						BombTrap44 = 140,
						BombTrap88 = 141,
						BombTrap1212 = 142,
						Turret = 150,
						NormalSoldier = 300,
						HugeBoss1 = 400,
						HugeBoss2 = 401,
					}
					public enum Part
					{
						None = 0,
						Whole = 1,
						Part = 2,
					}
					public enum ElementType
					{
						None 	= 0,
						Fire 	= 1,
						Water 	= 2,
						Thunder = 3,
						Plant 	= 4,
						Light 	= 5,
						Dark 	= 6,
					}

					[System.Serializable]
					public class Element : Jalsato.Master.IMasterElement<int>
					{
						public int id;
						public int category;
						public string tag;
						public int element;
						public Weapon.Part part;
						public string assetName;
						public int additionalStartupTime;
						public int attackMin;
						public int attackMax;
						public float attackExponent;
						public int defenseMin;
						public int defenseMax;
						public float defenseExponent;
						public int criticalMin;
						public int criticalMax;
						public float criticalExponent;
						public int expBase;
						public int sellSc;
						public int masterPassiveSkillId1;
						public int masterPassiveSkillId2;
						public int masterPassiveSkillId3;
						public int evolveOriginMasterWeaponId;
						public int evolveToMasterWeaponId;
						public int evolveMasterItemId1;
						public int evolveMaterialQuantity1;
						public int evolveMasterItemId2;
						public int evolveMaterialQuantity2;
						public int evolveMasterItemId3;
						public int evolveMaterialQuantity3;
						public int evolveSc;
						public int masterMilitaryProjectileId;
						public string name;
						public string description;
						public string icon;
						public int rarity;
						public int maxLevel;

						/// <summary>
						/// Caches filled on first use; maxEvolvedCount_ and evolvedCount_ use -1 to
						/// mean not yet computed.
						/// </summary>
						List<PassiveSkill.Element> masterPassiveSkills;
						Element lastEvolveToMasterWeapon;

						/// <summary>
						/// Bounds every chain walk below, so a cycle in the evolution data stops
						/// after ten lookups.
						/// </summary>
						private const int MAX_EVOLVED_COUNT = 10;
						int maxEvolvedCount_ = -1;
						int evolvedCount_ = -1;

						public int GetKey()
						{
							return id;
						}

						/// <summary>
						/// Built on the first call: each positive id is looked up and added only if
						/// found, so the list keeps slot order and may be empty, and later calls
						/// return the same list.
						/// </summary>
						public List<PassiveSkill.Element> GetMasterPassiveSkills()
						{
							if (masterPassiveSkills == null) {
								masterPassiveSkills = new List<PassiveSkill.Element>();
								if (masterPassiveSkillId1 > 0) {
									var skill = Jalsato.Master.MasterWrapperBase<PassiveSkill, PassiveSkill.Element, int>.Get(masterPassiveSkillId1);
									if (skill != null)
										masterPassiveSkills.Add(skill);
								}
								
								if (masterPassiveSkillId2 > 0) {
									var skill = Jalsato.Master.MasterWrapperBase<PassiveSkill, PassiveSkill.Element, int>.Get(masterPassiveSkillId2);
									if (skill != null)
										masterPassiveSkills.Add(skill);
								}
								
								if (masterPassiveSkillId3 > 0) {
									var skill = Jalsato.Master.MasterWrapperBase<PassiveSkill, PassiveSkill.Element, int>.Get(masterPassiveSkillId3);
									if (skill != null)
										masterPassiveSkills.Add(skill);
								}
							}
							return masterPassiveSkills;
						}

						
						/// <summary>
						/// Walks from the chain's origin along evolveToMasterWeaponId and keeps the
						/// last weapon found; a null result is not cached, so the walk repeats on
						/// the next call.
						/// </summary>
						public Weapon.Element GetLastEvolveToMasterWeapon()
						{
							if (lastEvolveToMasterWeapon == null) {
								int id = evolveOriginMasterWeaponId;
								for (int i = 0; i < MAX_EVOLVED_COUNT; i++) {
									var element = Jalsato.Master.MasterWrapperBase<Weapon, Weapon.Element, int>.Get (id);
									if (element == null) {
										break;
									}
									lastEvolveToMasterWeapon = element;
									id = element.evolveToMasterWeaponId;
								}
							}
							return lastEvolveToMasterWeapon;
						}

						/// <summary>
						/// Counts the weapons on the chain from the origin, minus one. For A→B→C
						/// ending in id 0, the lookups of A, B and C plus the stop on 0 leave count
						/// at 3, so the result is 2. If C instead points to itself, the self-link
						/// check adds one and also gives 2.
						/// </summary>
						public int GetMaxEvolvedCount()
						{
							if (maxEvolvedCount_ < 0) {
								var id = evolveOriginMasterWeaponId;
								int count = 0;
								for (; count < MAX_EVOLVED_COUNT; count++) {
									if (id <= 0)
										break;
									var element = Jalsato.Master.MasterWrapperBase<Weapon, Weapon.Element, int>.Get (id);
									if (element == null) {
										break;
									}
									if (id == element.evolveToMasterWeaponId) {
										count++;
										break;
									}
									id = element.evolveToMasterWeaponId;
								}
								// An origin id of 0 or less gives -1, which matches the unset
								// marker, so that case is computed again on each call.
								maxEvolvedCount_ = count - 1;
							}
							return maxEvolvedCount_;
						}

						/// <summary>
						/// Counts the steps from the origin to this weapon: in A→B→C, C gets 2 and
						/// A gets 0. The walk also stops at a missing row, a self-link or ten
						/// steps.
						/// </summary>
						public int GetEvolvedCount()
						{
							if (evolvedCount_ < 0) {
								var id = evolveOriginMasterWeaponId;
								int count = 0;
								for (; count < MAX_EVOLVED_COUNT; count++) {
									if (id <= 0 || id == this.id)
										break;
									var element = Jalsato.Master.MasterWrapperBase<Weapon, Weapon.Element, int>.Get (id);
									if (element == null || id == element.evolveToMasterWeaponId) {
										break;
									}
									id = element.evolveToMasterWeaponId;
								}
								evolvedCount_ = count;
							}
							return evolvedCount_;
						}
					}
				}

				public class Tips : Jalsato.Master.MasterBase<Tips, Tips.Element, int>
				{
					public enum Type
					{
						None 				= 0,
						Story1				= 10001,
						Story2				= 10002,
						Story3				= 10003,
						Story4				= 10004,
						Story7				= 10007,
						Story18				= 10018,
						FirstStoryScene 				= 11001,
						FirstEditDeckScne				= 12001,
						FirstUpgradeCharacterScene		= 13001,
						FirstUpgradeWeaponScene			= 14001,
						FirstSaleWeaponScene			= 15001,
						FirstShopScene					= 16001,
						FirstWeaponGachaScene			= 17001,
						FirstAppearCharacterQuest		= 18001,
						/// <summary>
						/// The default type: a tips event made from a tips id selects by that id.
						/// </summary>
						Id								= None,
					}

					/// <summary>
					/// Element.layout values.
					/// </summary>
					public static class Layout
					{
						public const int modalM = 0;
						public const int modalL = 1;
					}
				
					[System.Serializable]
					public class Element : Jalsato.Master.IMasterElement<int>
					{
						public int id;
						public Tips.Type type;			// M0.Tips.Type
						public int layout;
						public string title;
						public string description;
						public int useLoadingTips;
						public int assetbundleId;		// M0.AssetBundle.id
						public int tipId;
						public int priority;
						
						public int GetKey()
						{
							return id;
						}
					}
				}

				/// <summary>
				/// WorldTips and TutorialMiniSerif use the single-parameter MasterBase form, unlike
				/// Weapon and Tips, and their rows are likewise keyed by id.
				/// </summary>
				public class WorldTips : Jalsato.Master.MasterBase<WorldTips.Element>
				{
					[System.Serializable]
					public class Element : Jalsato.Master.IMasterElement<int>
					{
						public int id;
						public string title;
						public string description;
						public int assetbundleId;		// M0.AssetBundle.id
						
						public int GetKey()
						{
							return id;
						}
					}
				}

				public class TutorialMiniSerif : Jalsato.Master.MasterBase<TutorialMiniSerif.Element>
				{
					[System.Serializable]
					public class Element : Jalsato.Master.IMasterElement<int>
					{
						public int id;
						public int masterTipsId;
						public string masterTextIdCharaName;
						public string assetName;
						public string masterTextIdSerif;
						
						public int GetKey()
						{
							return id;
						}
					}
				}
			}
		}
	}
}
