/*
 * Describes a collection of int-keyed character decks, one of which is current, and each deck's
 * indexed character slots, capacity and cost. Each change is paired with a check that returns an
 * ErrorCode, while the change itself returns nothing.
 */
using UnityEngine;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface ICharacterDeckCollection : IGameDataCollection<int, ICharacterDeck>
	{
		int index { get; }
		ICharacterDeck GetCurrentDeck ();
		ICharacterDeck GetDeck (int index);
		ErrorCode SwitchCurrentDeck (int index);
		void CommitChangeDeck ();
	}

	public interface ICharacterDeck : IKey<int>
	{
		int id { get; }

		IMyCharacter GetCharacter (int index);
		int Count ();
		bool Contains (ICharacter character);

		/// <summary>
		/// Capacity can be asked for now or at a given player rank, so a caller can compare the
		/// two.
		/// </summary>
		int GetCapacity ();
		int GetCapacityAtPlayerRank (int playerRank);
		int GetCost ();
		ErrorCode CanSetCharacter (int index, ICharacter character);
		void SetCharacter (int index, ICharacter character);
	}
}
