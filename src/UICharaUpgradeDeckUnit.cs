/*
 * Shows one deck as a numbered team label and up to three character icons. Initialize packs the
 * deck's non-null characters to the left, stores them in characters in the same packed order, and
 * then hides every icon slot past the last filled one.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using GameData;

	using UnityEngine;

	public class UICharaUpgradeDeckUnit : MonoBehaviour
	{
		public CommonIconWidget charaIconLeft;
		public CommonIconWidget charaIconCenter;
		public CommonIconWidget charaIconRight;
		public UIText teamName;

		public ICharacter[] characters;

		public void Initialize(int deckIndex, ICharacterDeck charaDeck)
		{
			// 名前
			teamName.text = string.Format("部隊 {0}", deckIndex + 1);

			characters = new ICharacter[charaDeck.Count()];

			CommonIconWidget[] charaIconArray = { charaIconLeft, charaIconCenter, charaIconRight };

			// 表示
			int num = 0;
			// Empty deck slots are skipped. For example, slots [A, null, B] give Left=A, Center=B
			// and a hidden Right, with characters = [A, B, null].
			for (int i = 0; i < charaDeck.Count(); i++)
			{
				// 表示非表示を制御するためデッキの格納方式めんどくさし
				IMyCharacter chara = charaDeck.GetCharacter(i);

				if (chara != null)
				{
					charaIconArray[num].InitializeCharacterMode(chara); //アイコン画像
					charaIconArray[num].ShowLevel(chara.level, chara.GetLevelMax());//レベル表示
					characters[num] = chara;
					num++;
				}
			}

			for (int i = 0; i < charaDeck.Count(); i++)
			{
				if (i < num)
				{
					charaIconArray[i].SetVisible(true);
				}
				else
				{
					charaIconArray[i].SetVisible(false);
				}
			}
		}
	}
}
