/*
 * Defines enumeration, a membership test and a count over elements that each expose a key of type
 * TKey.
 */
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using LitJson;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IGameDataCollection<TKey, IElement>
		where IElement : IKey<TKey>
	{
		IEnumerator<IElement> GetEnumerator ();
		bool Contains (IElement element);
		int Count ();
	}
}
