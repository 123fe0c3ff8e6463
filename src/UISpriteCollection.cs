/*
 * Loads every Sprite under one Resources path at construction and finds them by exact name with a
 * linear search; Unload releases them all and nulls the array.
 */
namespace Jalsato.Service.Noraneco
{
	using System;
	using UnityEngine;

	/// <summary>
	/// コレクションクラス.
	/// </summary>
	public class UISpriteCollection
	{
		private Sprite[] sprites;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UISpriteCollection(string spritesheet)
		{
			// 画像を読み込む
			sprites = Resources.LoadAll<Sprite>(spritesheet);
		}

		/// <summary>
		/// 引数に指定した名前と一致するSpriteを取得する.
		/// </summary>
		public Sprite GetSprite(string name)
		{
			// Array.Find returns null when no sprite name matches.
			return Array.Find(sprites, Sprite => Sprite.name.Equals(name));
		}

		public void Unload()
		{
			foreach (var sprite in sprites)
			{
				Resources.UnloadAsset(sprite);
			}
			sprites = null;
		}
	}
}
