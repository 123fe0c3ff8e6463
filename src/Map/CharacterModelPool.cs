/*
 * Singleton pool of character models kept per key, with each key also holding its parameter. A
 * second CreateInstance call is ignored; DestroyInstance runs Reset and clears the reference.
 */
using Jalsato.Service.Noraneco.Map;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class CharacterModelPool : PoolBaseWithParam<CharacterModel, CharacterModelParameter>
	{
		private static CharacterModelPool instance;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("CharacterModelPool");
				instance = gameObject.AddComponent<CharacterModelPool>();
			}
		}

		public static CharacterModelPool GetInstance()
		{
			return instance;
		}

		public static void DestroyInstance()
		{
			if (instance != null)
			{
				instance.Reset();
				instance = null;
			}
		}
	}
}
