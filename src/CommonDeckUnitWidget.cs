/*
 * Shows one deck as up to three unit slots, each with a character icon and a weapon icon.
 * Initialize names the team with a one-based number, then walks the deck's slots. It packs
 * non-empty slots leftward into the left, center and right widgets and into the characters and
 * weapons arrays. Finally it shows only as many slot roots as characters were found.
 */
using Jalsato.Service.Common;

using Jalsato.Service.Noraneco.Map;

using UnityEngine;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class CommonDeckUnitWidget : Widget
	{
		public RectTransform unitLeft;
		public RectTransform unitCenter;
		public RectTransform unitRight;
		

		public CommonIconWidget   	charaIconLeft;

		public CommonIconWidget 	charaIconCenter;

		public CommonIconWidget  	charaIconRight;

		public CommonIconWidget weaponIconLeft;
		public CommonIconWidget weaponIconCenter;
		public CommonIconWidget weaponIconRight;

		public UIText			teamName;


		/// <summary>
		/// Filled in packed order by Initialize; entries past the filled-slot count stay null.
		/// </summary>
		public GameData.ICharacter[]	characters;

		public GameData.IWeapon[]		weapons;

		public void Initialize(int deckIndex, GameData.ICharacterDeck charaDeck)
		{
			// deckIndex is zero-based, so index 0 shows "部隊 1".
			this.teamName.text = string.Format("部隊 {0}", deckIndex + 1);

			this.weapons = new GameData.IWeapon[charaDeck.Count()];
			this.characters = new GameData.ICharacter[charaDeck.Count()];

			RectTransform[] unitRTs = new RectTransform[]
			{ 
				unitLeft,
				unitCenter,
				unitRight
			};

			CommonIconWidget[] charaIcons = new CommonIconWidget[]
			{ 
				charaIconLeft,
				charaIconCenter,
				charaIconRight
			};

			CommonIconWidget[] weaponIcons = new CommonIconWidget[]
			{
				weaponIconLeft,
				weaponIconCenter,
				weaponIconRight
			};

			// Counts filled slots; e.g. slots [A, null, B] put A on the left and B in the center,
			// leaving current_char at 2.
			int current_char = 0;

			// スロットの数分回る
			for(int i=0; i<charaDeck.Count(); ++i)
			{
				var charaAndSkill = charaDeck.GetCharacter(i);

				// スロットにキャラがいるときは情報を格納
				if(charaAndSkill != null)
				{
					charaIcons[current_char].InitializeCharacterMode(charaAndSkill);
					weaponIcons[current_char].InitializeWeaponMode(charaAndSkill.weapon);

					this.characters[current_char] = charaAndSkill;
					this.weapons[current_char] = charaAndSkill.weapon;

					++current_char;
				}
			}

			// Activates the first current_char slot roots and hides the rest; in the example above
			// only the right root is hidden.
			for (int i=0; i < charaDeck.Count(); ++i)
			{
				if(i < current_char)
				{
					unitRTs[i].gameObject.SetActive(true);	
				}
				else
				{
					unitRTs[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
