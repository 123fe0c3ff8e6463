/*
 * Exposes a weapon's master record, level, experience, skill progress, stats and owning Character.
 * A collection with a capacity checks, prices and sells a whole list of weapons at once.
 */
using System.Collections.Generic;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IWeapon : IKey<int>
	{
		bool IsMy ();
		IMyWeapon my { get; }
		Weapon self { get; }

		int id { get; }
		int masterWeaponId { get; }
		Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon { get; }
		int level { get; }
		int exp { get; }
		int maxExp { get; }
		int skillLevel { get; }
		int skillExp { get; }
		int total { get; }
		int attack { get; }
		int defense { get; }
		int critical { get; }
		int createdAt { get; }
		int updatedAt { get; }

		/// <summary>
		/// Each gives one stat at a given weapon level; unlike ICharacter, a single weapon level
		/// drives all three stats.
		/// </summary>
		int GetAttackAtLevel (int level);
		int GetDefenseAtLevel (int level);
		int GetCriticalAtLevel (int level);
		Character GetOwner ();
	}

	public interface IWeaponCollection : IGameDataCollection<int, IWeapon>
	{
		int capacity { get; }
		ErrorCode CanSell (IList<IWeapon> weapons);
		int GetSellingPrice (IList<IWeapon> weapons);
		void Sell (IList<IWeapon> weapons);
	}
}
