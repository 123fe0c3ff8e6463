/*
 * Shows the expedition deck as a set of character units and switches all of them between a status
 * view and a skill view. Init shows the battle button, hides the empty marker, wires the two
 * switch buttons and calls Refresh. Refresh fills each unit from the player's expedition deck.
 * ShowWeaponDetail opens a weapon detail view on top and locks the parent screen until that view's
 * callback unlocks it.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionDeckTeamUnitWidget : Widget
	{
        private const int DECK_CHARACTER_MAX = 3;

		public CommonButtonWidget goBattle;
        public CommonButtonWidget stageInfo;
        public UIButton switchSkill;
        public UIButton switchStatus;
        public RectTransform unitAllEmpty;
		public UIImage onSkill;
		public UIImage onStatus;
        public GameObject character1;
        public RectTransform characters;
        public GameObject deckRoot;
        public UIText stageNameValue;
		public UIExpeditionDeckCharaStatusUnit[] characterUnits;

        public void Init()
        {
            goBattle.gameObject.SetActive(true);
            unitAllEmpty.gameObject.SetActive(false);

			switchSkill.onUpAction = ShowCharacterSkill;
			switchStatus.onUpAction = ShowCharacterStatus;
			ShowCharacterStatus();

            Refresh();
        }

		public void Refresh()
		{
            var list = GameDataManager.Instance.player.expedition.deckCharacters;


            // Every unit gets Init. Slots past the end of the deck list get null, so with 2 deck
            // characters and 3 units, the third unit is set up empty.
            for (int i = 0; i < characterUnits.Length; ++i)
            {
                if (i < list.Count)
                {
				    characterUnits[i].Init(i,list[i]);
                }
                else
                {
				    characterUnits[i].Init(i,null);
                }
            }

			ShowCharacterStatus();
		}

        /// <summary>
        /// Hands the same callback to every unit, so one handler serves all slots.
        /// </summary>
        public void SetOnCharaChange(System.Action<int,Character> action)
        {
            for(int i = 0; i < characterUnits.Length; ++i)
            {
                characterUnits[i].SetOnCharaChange(action);
            }
        }

        public void SetOnWeaponChange(System.Action<int,Character> action)
            {
                for(int i = 0; i < characterUnits.Length; ++i)
                {
                    characterUnits[i].SetOnWeaponChange(action);
                }
            }

		/// <summary>
		/// The two views exclude each other. The active view's marker image is shown and its own
		/// switch button is hidden, leaving only the button for the other view.
		/// </summary>
		private void ShowCharacterStatus()
		{
			foreach (var characterUnit in characterUnits)
			{
				characterUnit.ShowCharacterStatus();
			}
			onSkill.gameObject.SetActive(false);
			switchSkill.gameObject.SetActive(true);
			onStatus.gameObject.SetActive(true);
			switchStatus.gameObject.SetActive(false);
		}

		private void ShowCharacterSkill()
		{
			foreach (var characterUnit in characterUnits)
			{
				characterUnit.ShowCharacterSkill();
			}
			onSkill.gameObject.SetActive(true);
			switchSkill.gameObject.SetActive(false);
			onStatus.gameObject.SetActive(false);
			switchStatus.gameObject.SetActive(true);
		}

        private void ShowCharaDetail(ICharacter character)
        {
            var controller = UIManager.instance.AddView("charaDetail") as CharaDetailController;
            controller.Init(character, ()=> { });
        }

        public void ShowWeaponDetail(IWeapon weapon)
        {
            // The parent must carry a CanvasGroup and an Animator. Raycasts are blocked and
            // HideIdle is played so the screen below cannot be touched while the detail view is
            // open.
            var canvasGroup = transform.parent.GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = false;

            var animator = transform.parent.GetComponent<Animator>();
            animator.Play("HideIdle");
            var controller = UIManager.instance.AddView("weaponDetail") as WeaponDetailController;

            controller.Init(
                weapon,
                () => 
                {
                    // Passed as the view's callback, this undoes both steps above by playing
                    // ShowIdle and turning raycasts back on.
                    animator.Play("ShowIdle");
                    canvasGroup.blocksRaycasts = true;
                }
            );
        }
    }
}
