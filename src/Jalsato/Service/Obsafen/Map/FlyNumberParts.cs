/*
 * One digit slot holding ten digit sprites indexed by value, with at most one current at a time.
 * SetValue chooses the current sprite, and the other setters affect only that sprite, doing
 * nothing until a digit has been set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Obsafen.Map
{
	public class FlyNumberParts : MonoBehaviour
	{
		public List<SpriteRenderer> NumberContainer;
		private SpriteRenderer shownNumber;
		int playingNumber = -1;

		private void Awake()
		{
		}

		public void SetX(float x)
		{
			transform.localPosition = new Vector3(x, 0f, 0f);
		}

		// 値つける
		public void SetValue(int number)
		{
			// すでに同じなら何もしない
			if (playingNumber == number)
			{
				return;
			}

			// 桁チェック
			if (number >= 10 || number < 0)
			{
				// Out-of-range input is logged and leaves the current digit unchanged.
				Debug.LogError("Overflow!! Please single digit. Get number is " + number);
				return;
			}

			// 前の塊がいたら殺す 
			if (shownNumber != null)
			{
				// Hides the old sprite but does not enable the new one. FlyNumber's Enable shows
				// it later through Visible.
				shownNumber.enabled = false;
			}

			// 新しく表示
			shownNumber = NumberContainer[number];
			playingNumber = number;
		}

		// 色セットー表示されてたらね
		public void SetColor(Color color)
		{
			if (shownNumber != null)
			{
				shownNumber.color = color;
			}
		}

		// 透明度セットー表示されてたらね
		public void SetTransparency(float transparency)
		{
			if (shownNumber != null)
			{
				shownNumber.color = new Color(shownNumber.color.r, shownNumber.color.g, shownNumber.color.b, transparency);
			}
		}

		public void Visible(bool flag)
		{
			if (shownNumber != null)
			{
				shownNumber.enabled = flag;
			}
		}

		public void SetSortingOrder(int order)
		{
			if (shownNumber != null)
			{
				shownNumber.sortingOrder = order;
			}
		}
	}
}
