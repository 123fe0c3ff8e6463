/*
 * Builds the upgrade list from the stored sort type, sort order, filter and view flag. Init, Sort
 * and SetFileter each store their arguments and call Refresh. Refresh rebuilds whichever view
 * isDeckList selects, then rewrites the weapon count and the sort label. The grid is instantiated
 * from a template node. The team view creates one deck unit per character deck on first use and
 * reuses them afterwards. Update advances a timer that OnAnimation turns into a delayed thumbnail
 * fade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Upgrade list switchable between an instantiated icon grid and a team view, with a category
    /// and element filter; selection and long press are passed straight to the caller.
    /// </summary>
    public class WeaponUpgradeListWidget : CommonListBaseWidget
    {
        /// <summary>
        /// Templates for the grid node and the deck unit. Init hides both, and copies are
        /// instantiated from them.
        /// </summary>
        public GameObject listItem;
        public GameObject deckListeItem;
        /// <summary>
        /// Containers of the two views; only the view being built is active.
        /// </summary>
        public RectTransform deckListRoot;
        public RectTransform iconListRoot;

        public RectTransform listContainerDeck;
        public UIWeaponUpgradeList weaponUpgradeList;
        public UIWeaponUpgradeListNode[] listNodeList;

        /// <summary>
        /// Replaced on the first deck-view build by the instantiated deck units.
        /// </summary>
        public CommonDeckUnitWidget[] deckUnits;

        private WeaponFilter filter;
        private WeaponSortType sortType;
        private SortOrder sortOrder;
        private Action<IWeapon> onSelect;
        private Action<IWeapon> onWeaponDetail;
        /// <summary>
        /// Set once the deck units exist, so later refreshes rebind the same widgets instead of
        /// instantiating more.
        /// </summary>
        private bool initializeDeckList;
        private bool isDeckList;

        private float animTimer;
        /// <summary>
        /// Seconds after Init before the thumbnail fade starts advancing.
        /// </summary>
        private float delayTime = 5f;

        /// <summary>
        /// Stores all settings and callbacks, resets the fade timer, hides both templates and
        /// builds the first view.
        /// </summary>
        public void Init(WeaponSortType sortType, SortOrder sortOrder, WeaponFilter filter, bool isDeckList, Action<IWeapon> onSelect, Action<IWeapon> onWeaponDetail)
        {
            this.filter = filter;
            this.onSelect = onSelect;
            this.onWeaponDetail = onWeaponDetail;
            this.sortType = sortType;
            this.sortOrder = sortOrder;
            this.isDeckList = isDeckList;

            animTimer = 0;

            deckListeItem.gameObject.SetActive(false);
            listItem.gameObject.SetActive(false);

            listDescription.text = MasterText.Localize("ui_list_description_weapon_upgrade");

            Refresh();
        }

        /// <summary>
        /// Advances the fade timer without bound except for the periodic wrap below.
        /// </summary>
        private void Update()
        {
            animTimer += Time.deltaTime;
            if (animTimer >= 30f * 1000f + delayTime) // Time.timeはIntじゃないので、一定値毎にTimerを引っ張ってあげる
            {
                // Subtracting exactly 30000 s at 30005 s leaves the timer near delayTime, so the
                // elapsed value OnAnimation derives restarts close to 0.
                animTimer = animTimer - (30f * 1000f);
            }
        }

        /// <summary>
        /// Also switches between the grid and the team view.
        /// </summary>
        public void Sort(WeaponSortType sortType, SortOrder sortOrder, bool isDeckList)
        {
            this.sortType = sortType;
            this.sortOrder = sortOrder;
            this.isDeckList = isDeckList;
            Refresh();
        }


        public void SetFileter(WeaponFilter filter) {
            this.filter = filter;
            Refresh();
        }

        /// <summary>
        /// Builds the view chosen by isDeckList, then shows the count and sort name.
        /// </summary>
        public void Refresh()
        {
            if (isDeckList == true)
            {
                CreateDeckList();
            }
            else
            {
                // Parts are always hidden in the grid; the filter covers the four weapon
                // categories and the four elements.
                CreateIconList();
            }

            var weaponCollection = GameDataManager.Instance.player.weaponCollection;
            // Counts the whole collection, including parts, whatever the filter.
            SetTotalWeaponNum(weaponCollection.Count());
            sortLabelText.text = UISortMenuUtility.GetWeaponSortTypeName(sortType);
        }
        
        /// <summary>
        /// Fills a freshly instantiated grid with non-part weapons that pass the filter.
        /// </summary>
        private void CreateIconList()
        {
            deckListRoot.gameObject.SetActive(false);
            iconListRoot.gameObject.SetActive(true);

            var weaponCollection = GameDataManager.Instance.player.weaponCollection;

            List<IWeapon> list = new List<IWeapon>();

            foreach (var weapon in weaponCollection)
            {
                // hide parts
                if (weapon.masterWeapon.part == Master.Weapon.Part.Part)
                {
                    continue;
                }

                // A weapon passes only when both its category bit and its element bit are set.
                // Example: with LargeSword and Water set, a water large sword is listed but a fire
                // one is not.
                if ((filter & WeaponFilter.LargeSword) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.LargeSword)
                {
                    continue;
                }
                if ((filter & WeaponFilter.DoubleSword) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.DoubleSword)
                {
                    continue ;
                }
                if ((filter & WeaponFilter.Hummer) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.Hammer)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Knuckle) == 0 && (Master.Weapon.Category)weapon.masterWeapon.category == Master.Weapon.Category.Knuckle)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Fire) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Fire)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Water) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Water)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Thunder) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Thunder)
                {
                    continue;
                }
                if ((filter & WeaponFilter.Plant) == 0 && (Master.Weapon.ElementType)weapon.masterWeapon.element == Master.Weapon.ElementType.Plant)
                {
                    continue;
                }

                list.Add(weapon);
            }

            // Taps go straight to the caller's onSelect; long presses go to onWeaponDetail, which
            // is set below.
            weaponUpgradeList.InitializeWithInstantiate (
                list.ToArray (),
                listItem.GetComponent<UIWeaponUpgradeListNode>(),
                sortType,
                sortOrder,
                onSelect,
                OnUpdateIcon);
            weaponUpgradeList.onAnimation = OnAnimation;
            weaponUpgradeList.onPress = onWeaponDetail;
        }

        /// <summary>
        /// Shows the team view and rebinds each deck unit to its character deck.
        /// </summary>
        private void CreateDeckList()
        {
            deckListRoot.gameObject.SetActive(true);
            iconListRoot.gameObject.SetActive(false);

            var characterDeckCollection = GameDataManager.Instance.player.characterDeckCollection;

            if (initializeDeckList == false)
            {
                int deckCount = characterDeckCollection.Count();
                // The array is sized to the deck count at the first build.
                deckUnits = new CommonDeckUnitWidget[deckCount];

                for (int i = 0; i < deckCount; ++i)
                {
                    GameObject deckListItem = ((GameObject)GameObject.Instantiate(deckListeItem));
                    CommonDeckUnitWidget deckItemWidget = deckListItem.GetComponent<CommonDeckUnitWidget>();
                    // Passing false keeps the template's local layout under the container rather
                    // than its world position.
                    deckListItem.transform.SetParent(listContainerDeck.transform, false);

                    deckListItem.SetActive(true);
                    deckUnits[i] = deckItemWidget;
                }
                initializeDeckList = true;
            }

            var index = 0;

            foreach (var characterDeck in characterDeckCollection)
            {
                CommonDeckUnitWidget deckUnit = deckUnits[index];
                if (deckUnit == null)
                {
                    // A missing unit ends the loop, leaving later decks unbound.
                    return ;
                }
                deckUnit.Initialize(index, characterDeck);
                var weaponLeft = deckUnit.weapons[0];
                var weaponCenter = deckUnit.weapons[1];
                var weaponRight = deckUnit.weapons[2];

                if(weaponLeft != null)
                {
                    // Here an icon is locked whenever CanCompose returns non-zero; evolving is not
                    // considered.
                    if (weaponLeft.my.CanCompose() != 0)
                    {
                        deckUnit.weaponIconLeft.Disable();
                        deckUnit.weaponIconLeft.DisableTap();
                    }
                    // Character icons are made untappable, so only weapon icons respond in this
                    // list.
                    deckUnit.charaIconLeft.DisableTap();
                    // Release selects the weapon and long press asks for its detail, each through
                    // the caller's callback.
                    deckUnit.weaponIconLeft.button.onUpAction = () => { onSelect( weaponLeft ); };
                    deckUnit.weaponIconLeft.button.onPressAction = () => { onWeaponDetail( weaponLeft ); };
                }
                if(weaponCenter != null)
                {
                    if (weaponCenter.my.CanCompose () != 0)
                    {
                        deckUnit.weaponIconCenter.Disable();
                        deckUnit.weaponIconCenter.DisableTap();
                    }
                    deckUnit.charaIconCenter.DisableTap();
                    deckUnit.weaponIconCenter.button.onUpAction = () => { onSelect( weaponCenter ); }; 
                    deckUnit.weaponIconCenter.button.onPressAction = () => { onWeaponDetail( weaponCenter ); };
                }
                if(weaponRight != null)
                {
                    if(weaponRight.my.CanCompose() != 0)
                    {
                        deckUnit.weaponIconRight.Disable();
                        deckUnit.weaponIconRight.DisableTap();
                    }
                    deckUnit.charaIconRight.DisableTap();
                    deckUnit.weaponIconRight.button.onUpAction = () => { onSelect( weaponRight ); }; 
                    deckUnit.weaponIconRight.button.onPressAction = () => { onWeaponDetail( weaponRight ); };
                }

                ++index;
            }
        }

        /// <summary>
        /// Shows the count alone, without a capacity.
        /// </summary>
        public void SetTotalWeaponNum(int current)
        {
            listItemNumValue.text = string.Format("{0}", current.ToString());
        }

        /// <summary>
        /// Lights the icon only when CanCompose returns 0.
        /// </summary>
        void OnUpdateIcon(IWeapon weapon, UIWeaponUpgradeListNode node)
        {
            var canCompose = weapon.my.CanCompose();
            if (canCompose == 0)
            {
                node.icon.Enable();
            }
            else 
            {
                node.icon.Disable();
            }
        }

        /// <summary>
        /// Keeps the elapsed time at 0 for the first delayTime seconds, then offsets it. For
        /// example, animTimer 7.5 passes 2.5 to the icon's alpha curve.
        /// </summary>
        void OnAnimation(IWeapon data, UIWeaponUpgradeListNode node) {
            float detaTime = (animTimer > delayTime) ? animTimer - delayTime : 0;
            float alpha = node.icon.GetAlphaAnimation(detaTime);
            Color color = node.charaTumbnail.color;
            color.a = alpha;
            node.charaTumbnail.color = color;
        }
    }
}
