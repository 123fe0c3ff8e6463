/*
 * Gives each element a single key of type T, which every game data collection requires of its
 * elements.
 */
using Jalsato.Service.Noraneco;
using LitJson;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IKey<T>
	{
		T GetKey ();
	}
}
