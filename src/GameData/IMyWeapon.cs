/*
 * Adds the owned-weapon operations: evolving with its materials, composing a list of devoted
 * weapons into this one, experience curves and a selling price.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IMyWeapon : IWeapon, IKey <int>
	{
		ErrorCode CanEvolve ();
		void Evolve ();
		Dictionary<int, int> GetMaterialsToEvolve ();

		ErrorCode CanCompose ();
		ErrorCode CanCompose (IList<IWeapon> devotedWeapons);
		/// <summary>
		/// Compose reports its ErrorCode and a Player.DegreeOfSuccess through the callback rather
		/// than a return value, so the outcome can arrive after the call returns.
		/// </summary>
		void Compose (IList<IWeapon> devotedWeapons, Action<ErrorCode, Player.DegreeOfSuccess> onFinish);
		int GetScToCompose (IList<IWeapon> devotedWeapons);
		int GetDevotedExpToCompose (IList<IWeapon> devotedWeapons);
		int GetLevelAfterCompose (IList<IWeapon> devotedWeapons);

		int GetRequiredExpToLevel (int level);
		int GetRequiredExpToLevel (int level, int attackMax, double factorExponent);

		int GetDevotedSkillExpToCompose (IList<IWeapon> devotedWeapons);
		int GetRequiredSkillExpToLevel (int skillLevel);

		int GetSellingPrice ();
	}
}
