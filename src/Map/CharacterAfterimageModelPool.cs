/*
 * Singleton pool of afterimage models, stored per key together with a character model parameter.
 * CreateInstance does nothing if an instance exists; DestroyInstance destroys the pooled models
 * and the host object, then forgets the instance.
 */
using Jalsato.Service.Noraneco.Map;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class CharacterAfterimageModelPool : PoolBaseWithParam<CharacterAfterimageModel, CharacterModelParameter>
	{
		private static CharacterAfterimageModelPool instance;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("CharacterAfterimageModelPool");
				instance = gameObject.AddComponent<CharacterAfterimageModelPool>();
			}
		}

		public static CharacterAfterimageModelPool GetInstance()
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
