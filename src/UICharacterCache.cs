/*
 * Pools inactive UICharacter objects under a root object so models can be reused by name instead
 * of reloaded. Release reparents, resets and deactivates an object and adds it, Get hands one back
 * and removes it, and Compact trims the pool to POOL_MODEL_NUM. Initialize must run before
 * Release, which uses the static root.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	[Serializable]
	public class UICharacterCache : SingletonMonoBehaviour<UICharacterCache>
	{
		private const int POOL_MODEL_NUM = 30;

		[SerializeField]
		private List<UICharacter> uiCharacterPooling = new List<UICharacter>();
		private static GameObject root;

		public static void Initialize()
		{
			root = GameObject.Find("UIContainer/UICharacterCache");

			if (root == null)
			{
				root = new GameObject("UICharacterCache");
				root.AddComponent<UICharacterCache>();
				GameObject parent = GameObject.Find("UIContainer");
				root.transform.SetParent(parent.transform);
			}
		}

		private void Add(UICharacter character)
		{
			uiCharacterPooling.Add(character);
		}
		private void Remove(UICharacter character)
		{
			uiCharacterPooling.Remove(character);
		}

		/// <summary>
		/// Returns the first pooled entry whose object name is a prefix of path, or null; a pooled
		/// "abc" matches "abc_01".
		/// </summary>
		public UICharacter Get(string path)
		{
			UICharacter uiCharacter = null;

			foreach (UICharacter e in uiCharacterPooling)
			{
				if (path.StartsWith(e.name))
				{
					uiCharacter = e;
					break;
				}
			}

			if (uiCharacter == null)
			{
				return null;
			}

			uiCharacter.gameObject.SetActive(true);
			Remove(uiCharacter);
			return uiCharacter;
		}

		/// <summary>
		/// The transform is reset so a reused object starts at the origin.
		/// </summary>
		public void Release(UICharacter character)
		{
			character.gameObject.SetActive(true);
			character.transform.SetParent(root.transform);
			character.InitTransform();
			character.gameObject.SetActive(false);

			Add(character);
			Compact();
		}

		public void DestroyAll()
		{
			foreach (UICharacter e in uiCharacterPooling)
			{
				if (e != null)
				{
					Destroy(e.gameObject);
				}
			}

			if (uiCharacterPooling != null)
			{
				uiCharacterPooling.Clear();
			}
		}

		/// <summary>
		/// Removes random entries until 30 remain: with 33 pooled, three randomly chosen objects
		/// are destroyed.
		/// </summary>
		private void Compact()
		{
			if (uiCharacterPooling.Count <= POOL_MODEL_NUM)
			{
				return;
			}

			int destroyCount = uiCharacterPooling.Count - POOL_MODEL_NUM;

			for(int i = 0; i < destroyCount; ++i)
			{
				int index = UnityEngine.Random.Range(0, uiCharacterPooling.Count);
				UICharacter uiCharacter = uiCharacterPooling[index];
				uiCharacterPooling.RemoveAt(index);
				
				if (uiCharacter != null && uiCharacter.gameObject != null)
				{
					Destroy(uiCharacter.gameObject);
				}
			}
		}
	}
}
