/*
 * Singleton pool of effects that also indexes each effect parameter's alpha meshes by pool key,
 * mesh name and alpha value. BuildAlphaMeshesDictionary fills that index and TryGetAlphaMeshes
 * reads it. Reset drops the index and tears down every pooled effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class EffectPool : PoolBaseWithParam<Effect, EffectParameter>
	{
		private static EffectPool instance;

		/// <summary>
		/// The nesting runs from pool key to mesh name to alpha to mesh.
		/// </summary>
		private Dictionary<string, Dictionary<string, Dictionary<float, Mesh>>> alphaMeshDic = new Dictionary<string, Dictionary<string, Dictionary<float, Mesh>>>();

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("EffectPool");
				instance = gameObject.AddComponent<EffectPool>();
			}
		}

		public static EffectPool GetInstance()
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

		public void BuildAlphaMeshesDictionary(string key, EffectParameter param)
		{
			if (param.AlphaMeshes == null)
			{
				return;
			}
			Dictionary<string, Dictionary<float, Mesh>> value;
			// Merges into any existing entry: names and alphas from earlier calls stay unless the
			// same alpha is given again, and then the later mesh wins.
			if (!alphaMeshDic.TryGetValue(key, out value))
			{
				value = new Dictionary<string, Dictionary<float, Mesh>>();
			}
			List<EffectParameter.MeshParam> alphaMeshes = param.AlphaMeshes;
			foreach (EffectParameter.MeshParam meshParam in alphaMeshes)
			{
				Dictionary<float, Mesh> value2;
				if (!value.TryGetValue(meshParam.name, out value2))
				{
					value2 = new Dictionary<float, Mesh>();
				}
				List<EffectParameter.MeshInfo> info = meshParam.info;
				foreach (EffectParameter.MeshInfo meshInfo in info)
				{
					value2[meshInfo.alpha] = meshInfo.mesh;
				}
				value[meshParam.name] = value2;
			}
			alphaMeshDic[key] = value;
		}

		public bool TryGetAlphaMeshes(string key, out Dictionary<string, Dictionary<float, Mesh>> alphaMeshes)
		{
			alphaMeshes = null;
			return alphaMeshDic.TryGetValue(key, out alphaMeshes);
		}

		public override void Reset()
		{
			alphaMeshDic = new Dictionary<string, Dictionary<string, Dictionary<float, Mesh>>>();
			// Each effect gets its own Destroy call before base.Reset destroys its game object.
			foreach (KeyValuePair<string, LinkedList<Effect>> item in objectsPool)
			{
				foreach (Effect item2 in item.Value)
				{
					item2.Destroy();
				}
			}
			base.Reset();
		}
	}
}
