/*
 * Shows one expedition deck slot: a status panel for the slotted character and a list for picking
 * a replacement, sorted by a saved sort type and order. Init stores the character and callbacks in
 * fields because the sort menu later rebuilds the list from them with the newly chosen sort.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    public class ExpeditionDeckListController : NoranecoViewController
    {
        public ExpeditionDeckListCharaStatusWidget charaStatusWidget;
        public ExpeditionDeckListListWidget listWidget;

        /// <summary>
        /// Kept from Init so ShowSortMenu can rebuild the list with the same character, callbacks
        /// and removability.
        /// </summary>
        GameData.Character character = null;
        Action<GameData.Character> onCharaChange = null;
        Action<GameData.Character> onCharaDetail = null;
        bool removable = false;

        public ExpeditionDeckListController()
        {
        }

        public void Init(int index, GameData.Character character, Action<GameData.Character> onCharaChange, Action<GameData.Character> onCharaDetail, Action<GameData.Weapon> onWeaponDetail)
        {
            this.character = character;
            this.onCharaChange = onCharaChange;
            this.onCharaDetail = onCharaDetail;
            this.removable = false;
            // Only a filled slot other than the first can be emptied, so index 0 with a character,
            // or any slot without one, stays non-removable.
            if (index != 0 && character != null)
            {
                this.removable = true;
            }

            // Saved sort choices fall back to 0 when nothing is stored.
            var sortType = (CharaSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_EXPEDITION_DECK_LIST, 0);
            var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_EXPEDITION_DECK_LIST, 0);

            charaStatusWidget.Init(index, character);
            charaStatusWidget.charaDetail.onUpAction = () => { onCharaDetail(character); };
            charaStatusWidget.weaponIcon.button.onUpAction = () => { onWeaponDetail(character.weapon.self); };

            listWidget.Init(character, onCharaChange, onCharaDetail, this.removable, sortType, sortOrder);
            listWidget.sort.button.onUpAction = ShowSortMenu;
        }

        public void ShowSortMenu()
        {
            // The chosen sort is applied by re-running listWidget.Init rather than sorting in
            // place, so Init must have run first to fill the fields used here.
            var modalWindow = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
            modalWindow.SetExpeditionDeckListSortMode((newSortType, newSortOrder) => {
                // ソートパターンの変更
                this.listWidget.Init(this.character, this.onCharaChange, this.onCharaDetail, this.removable, (CharaSortType)newSortType, (SortOrder)newSortOrder);
            });
        }
    }
}
