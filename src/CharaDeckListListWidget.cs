/*
 * Builds the character picker in two modes: filling a deck slot (Init) and picking expedition
 * members (InitForExpedition). Both wrap every owned character in UICharaIconListData flags, can
 * put an entry with no character at the front, and pass the list to the icon list with select,
 * refresh and detail callbacks. OnUpdateCharaIcon turns the flags into icon overlays, and
 * OnAnimation fades icons from the scene-wide animation timer. The count label shows how many
 * characters the player owns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	//----------------------------------------------------------------------
	public class CharaDeckListListWidget : CommonListBaseWidget
    {
        // inspector
        public UICharaIconListNode listItem;
        public UICharaIconList  charaIconList;
        public UICharaIconListNode[] listItems;

        // members

        public ICharacter selectedCharacter { get; private set; }

        // methods
        //----------------------------------------------------------------------
        public CharaDeckListListWidget()
        {
            
        }
        
        //----------------------------------------------------------------------
        public void Init(int unitNumber, ICharacter charaBefore, CharaSortType sortType, SortOrder sortOrder, bool removable, Action<ICharacter> onSelect, Action<ICharacter> onCharaDetail)
        {
            listDescription.text = MasterText.Localize("ui_list_description_chara_select");
            sortLabelText.text = UISortMenuUtility.GetCharaSortTypeName(sortType);
            listItem.gameObject.SetActive(false);

            List<UICharaIconListData> uiCharaIconListDataArray = new List<UICharaIconListData>();
            ICharacterCollection charaCollection = GameDataManager.Instance.player.characterCollection;
            if (removable)
            {
                // An entry with no character goes first, standing for clearing the slot.
                // OnUpdateCharaIcon leaves its node unchanged.
                uiCharaIconListDataArray.Add(new UICharaIconListData(null));
            }

            ICharacterDeck currentDeck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();

            foreach (IMyCharacter chara in charaCollection)
            {
                UICharaIconListData data = new UICharaIconListData(chara);
                // The rule check for placing this character in the given slot of the current deck.
                Jalsato.Service.Noraneco.GameData.ErrorCode error = currentDeck.CanSetCharacter(unitNumber, chara);
                // The checks run in order and the first match wins. The character already in the
                // slot is disabled; a cost overrun is disabled and flagged; a deck member is
                // marked organized. So a character that is both before and in the deck is only
                // disabled, with no organized flag.
                if (charaBefore == chara)
                {
                    data.enabled = false;
                }
                else if (error == Jalsato.Service.Noraneco.GameData.ErrorCode.CostOverrun)
                {
                    data.enabled = false;
                    data.costOverRun = true;
                }
                else if (currentDeck.Contains(chara))
                {
                    data.organized = true;
                    // When filling an empty slot (charaBefore null), the deck's index 0 character
                    // stays disabled. Other organized characters can still be chosen.
                    if (currentDeck.GetCharacter(0) == chara && charaBefore == null)
                    {
                        data.enabled = false;
                    }
                }
                uiCharaIconListDataArray.Add(data);
            }

            charaIconList.InitializeWithInstantiate(
                uiCharaIconListDataArray.ToArray(), 
                this.listItem.GetComponent<UICharaIconListNode>(), 
                sortType, 
                sortOrder, 
                (data) =>
                {
                    if (data.enabled)
                    {
                        // selectedCharacter changes only on taps of enabled entries.
                        this.selectedCharacter = data.character;
                        onSelect(this.selectedCharacter);
                    }
                },
                OnUpdateCharaIcon,
                (data) =>
                {
                    onCharaDetail(data.character);
                },
                true
            );
            charaIconList.onAnimation = OnAnimation;

            // Counts every owned character, not the listed entries, so the removal entry is not
            // counted.
            SetTotalCharacterNum(GameDataManager.Instance.player.characterCollection.Count());
        }

        //----------------------------------------------------------------------
        public void InitForExpedition(ICharacter charaBefore, List<ICharacter> selections, Action<ICharacter> onSelect, CharaSortType sortType, SortOrder sortOrder, bool removable, Action<ICharacter> onCharaDetail)
        {
            listDescription.text = MasterText.Localize("ui_list_description_chara_select_expedition");
            sortLabelText.text = UISortMenuUtility.GetCharaSortTypeName(sortType);
            listItem.gameObject.SetActive(false);
            
            List<UICharaIconListData> uiCharaIconListDataArray = new List<UICharaIconListData>();
            ICharacterCollection charaCollection = GameDataManager.Instance.player.characterCollection;
            if (removable)
            {
                uiCharaIconListDataArray.Add(new UICharaIconListData(null));
            }

            foreach (IMyCharacter chara in charaCollection)
            {
                UICharaIconListData data = new UICharaIconListData(chara);
                // Unlike Init, these two checks are separate ifs. The slot's current character
                // that is also in selections ends up both disabled and organized. Cost is not
                // checked in this mode.
                if (charaBefore == chara)
                {
                    data.enabled = false;
                }
                if (selections.Contains(chara))
                {
                    data.enabled = false;
                    data.organized = true;
                }

                uiCharaIconListDataArray.Add(data);
            }

            charaIconList.InitializeWithInstantiate(
                uiCharaIconListDataArray.ToArray(),
                this.listItem.GetComponent<UICharaIconListNode>(),
                sortType,
                sortOrder,
                (data) =>
                {
                    // A null data item reports null. Otherwise only enabled entries reach
                    // onSelect, and selectedCharacter is not updated in this mode.
                    if (data == null)
                    {
                        onSelect(null);
                    }
                    else if (data.enabled)
                    {
                        onSelect(data.character);
                    }
                },
                OnUpdateCharaIcon,
                (data) =>
                {
                    onCharaDetail(data.character);
                },
                true
            );
            charaIconList.onAnimation = OnAnimation;

            SetTotalCharacterNum(GameDataManager.Instance.player.characterCollection.Count());
        }

        // node 更新処理
        private void OnUpdateCharaIcon(UICharaIconListData data, UICharaIconListNode node)
        {
            ICharacter chara = data.character;
            if (chara == null)
            {
                return;
            }

            CommonIconWidget icon = node.icon;
            // Disabled entries are greyed out. The status overlay is chosen separately: organized
            // wins over cost over, and with neither flag set it is hidden.
            if (!data.enabled)
            {
                icon.Disable();
            }
            if (data.organized)
            {
                icon.ShowOrganized();
            }
            else if (data.costOverRun)
            {
                icon.ShowCostOver();
            }
            else
            {
                icon.HideStatus();
            }
        }

        //----------------------------------------------------------------------
        // コールバック
        //----------------------------------------------------------------------
        void OnAnimation(UICharaIconListData data, UICharaIconListNode node)
        {
            // Every node reads the same scene timer, so all icons fade in step.
            node.icon.SetAlphaAnimation(SingletonMonoBehaviour<GameSceneManager>.Instance.animationTimer);
        }
        
	    public void SetTotalCharacterNum(int value)
	    {
	        // Shows the plain count, with no capacity.
	        listItemNumValue.text = value.ToString();
	    }

    }
}
