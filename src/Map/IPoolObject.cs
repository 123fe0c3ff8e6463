/*
 * Declares the refresh, destroy and push hooks of a pooled object.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public interface IPoolObject
	{
		void RefreshPool();
		void DestroyPool();
		void Push();
	}
}
