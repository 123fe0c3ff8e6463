/*
 * Shows the weapons that can be picked for upgrading, in one of two views. One is a fixed 5x5 grid
 * of prebuilt nodes; the other, used for the Deck sort type, shows the weapons equipped in each
 * character deck. Init chooses the view once. The grid hides parts and dims weapons that cannot be
 * composed; the deck view dims weapons that can neither be composed nor evolved. A tap stores the
 * weapon in selectedWeapon and calls onSelect, a long press opens a weapon detail view, and Update
 * drives one shared fade value that OnAnimation applies to each node's thumbnail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class WeaponUpgradeListGridWidget : Widget
    {
        public UIImage listBg;
        public UIText listDescription;
        public UIText deckUnitNameValue;
        public CommonIconWidget charaIcon3;
        public CommonIconWidget weaponIcon3;
        public RectTransform unit3;
        public CommonIconWidget charaIcon2;
        public CommonIconWidget weaponIcon2;
        public RectTransform unit2;
        public CommonIconWidget charaIcon1;
        public CommonIconWidget weaponIcon1;
        public RectTransform unit1;
        public RectTransform weaponListDeckItem;
        public UIButton weaponListDeckScrollViewItem;
        public RectTransform listContainerDeck;
        public UIScrollView weaponListDeck;
        public CommonIconWidget weaponListGridItem;
        public UIButton weaponListGridScrollViewItem;
        public RectTransform listContainerGrid;
        public UIScrollView weaponListGrid;
        public RectTransform shadow;
        public UIText totalWeaponNumTitle;
        public UIText totalWeaponNumValue;
        public RectTransform totalWeaponNum;
        public UIText sortLabelText;
        public RectTransform sortLabel;
        public CommonButtonWidget sort;

        public UIWeaponUpgradeList weaponUpgradeList;
        /// <summary>
        /// Flat, inspector-assigned node list. Awake reshapes it into listNodeArray, so it must
        /// hold at least 25 nodes in row-major order.
        /// </summary>
        public UIWeaponUpgradeListNode[] listNodeList;
        private UIWeaponUpgradeListNode[,] listNodeArray;

        /// <summary>
        /// Deck unit widgets indexed in character deck order, assigned in the inspector.
        /// </summary>
        public CommonDeckUnitWidget[] deckUnits;

        /// <summary>
        /// Set before onSelect is invoked, so the callback reads the chosen weapon from here.
        /// </summary>
        public IWeapon selectedWeapon { get; private set; }

        private Action onSelect;

        /// <summary>
        /// Seconds into the current 4.75 s fade cycle, and the thumbnail alpha derived from it each
        /// frame.
        /// </summary>
        private float animTimer;
        private float animAlpha;
        /// <summary>
        /// The cycle is HIDE_TIME of zero alpha, a FADE_TIME rise, then a fall over the last
        /// FADE_TIME ending at EFFECT_TIME.
        /// </summary>
        const float FADE_TIME = 1.00f;
        const float SHOW_TIME = 1.25f;
        const float HIDE_TIME = 1.50f;
        const float EFFECT_TIME = 4.75f;

        private class SellWeapon
        {
            public int number;
            public SellWeapon(int number)
            {
                this.number = number;
            }
        }

        /// <summary>
        /// Row-major mapping: node [i, j] is listNodeList[i * 5 + j]. For example, [2, 3] is
        /// element 13.
        /// </summary>
        private void Awake()
        {
            listNodeArray = new UIWeaponUpgradeListNode[5, 5];
            for (int i = 0; i < listNodeArray.GetLength(0); ++i)
            {
                for (int j = 0; j < listNodeArray.GetLength(1); ++j)
                {
                    listNodeArray[i, j] = listNodeList[i * listNodeArray.GetLength(1) + j];
                }
            }
        }

        /// <summary>
        /// Recomputes the shared alpha once per frame, so every node's OnAnimation call in that
        /// frame uses the same value.
        /// </summary>
        private void Update()
        {
            animTimer += Time.deltaTime;
            // Wraps the timer into the 4.75 s cycle.
            if (animTimer > EFFECT_TIME)
            {
                animTimer -= EFFECT_TIME;
            }
            if (animTimer < HIDE_TIME)
            {
                // For the first 1.5 s of each cycle the thumbnails are fully transparent.
                animAlpha = 0;
            }
            else
            {
                float t = animTimer - HIDE_TIME;
                if (t >= FADE_TIME)
                {
                    t -= FADE_TIME;
                    if (t < SHOW_TIME) t = 0;
                    // Falling phase: at animTimer 4.25, t becomes 2.75 then 1.75, e = 1 - 0.5 =
                    // 0.5, and alpha is 0.125. Alpha reaches 0 at 4.75.
                    float e = 1.0f - (t - SHOW_TIME) / FADE_TIME;
                    animAlpha = Mathf.Abs(e * e * e);
                }
                else
                {
                    // Rising cubic: at animTimer 2.0, t is 0.5, so alpha is 0.125. Alpha reaches 1
                    // at 2.5.
                    float e = t / FADE_TIME;
                    animAlpha = Mathf.Abs(e * e * e);
                }
            }
        }

        /// <summary>
        /// Restarts the fade cycle and builds either the deck view or the grid. The sort order is
        /// used only by the grid.
        /// </summary>
        public void Init(WeaponSortType sortType, SortOrder sortOrder, Action onSelect)
        {
            this.onSelect = onSelect;

            animTimer = 0;
            animAlpha = 0;

            listDescription.text = MasterText.Localize("ui_list_description_weapon_upgrade");
            sortLabelText.text = UISortMenuUtility.GetWeaponSortTypeName(sortType);

            if (sortType == WeaponSortType.Deck)
            {
                CreateDeckList();
            }
            else
            { 
                CreateIconList(sortType, sortOrder);
            }

            // Counts the whole collection, including the parts that the grid hides.
            var weaponCollection = GameDataManager.Instance.player.weaponCollection;
            SetTotalWeaponNum(weaponCollection.Count(), weaponCollection.capacity);
        }

        /// <summary>
        /// Fills the prebuilt 5x5 grid with every non-part weapon, sorted by the given type and
        /// order.
        /// </summary>
        private void CreateIconList(WeaponSortType sortType, SortOrder sortOrder)
        {
            weaponListGridItem.gameObject.SetActive(false);
            weaponListDeckItem.gameObject.SetActive(false);
            weaponListDeckScrollViewItem.gameObject.SetActive(false);

            var weaponCollection = GameDataManager.Instance.player.weaponCollection;
            weaponListDeck.gameObject.SetActive(false);
            weaponListGrid.gameObject.SetActive(true);

            List<IWeapon> list = new List<IWeapon>();
            foreach (var weapon in weaponCollection)
            {
                // hide parts
                if (weapon.masterWeapon.part == Master.Weapon.Part.Part)
                {
                    continue;
                }
                list.Add(weapon);
            }
        
            // Reuses the nodes from Awake instead of instantiating. The update, animation and
            // long-press hooks are assigned on the list right after this call.
            weaponUpgradeList.Initialize(
                list.ToArray(),
                listNodeArray,
                sortType,
                sortOrder,
                OnSelectWeaponIcon,
                null,
                null);
            weaponUpgradeList.onUpdate = OnUpdateIcon;
            weaponUpgradeList.onAnimation = OnAnimation;
            weaponUpgradeList.onPress = OnPressIcon;
        }

        /// <summary>
        /// Binds each character deck to its deck unit widget in order, then wires the up to three
        /// equipped weapon icons of each unit.
        /// </summary>
        private void CreateDeckList()
        {
            weaponListDeck.gameObject.SetActive(true);
            weaponListGrid.gameObject.SetActive(false);

            var characterDeckCollection = GameDataManager.Instance.player.characterDeckCollection;
            var index = 0;
            foreach (var characterDeck in characterDeckCollection)
            {
                CommonDeckUnitWidget deckUnit = deckUnits[index];
                if (deckUnit == null)
                {
                    // A missing widget slot ends the loop, leaving later decks unbound.
                    return ;
                }
                deckUnit.Initialize(index, characterDeck);

                // Slots 0, 1 and 2 are the left, center and right weapons; a null entry means that
                // slot is empty and gets no handlers.
                var weaponLeft = deckUnit.weapons[0];
                var weaponCenter = deckUnit.weapons[1];
                var weaponRight = deckUnit.weapons[2];
                
                if(weaponLeft != null)
                {
                    // An icon is locked only when CanCompose and CanEvolve both return non-zero;
                    // either one returning 0 keeps it usable.
                    if(weaponLeft.my.CanCompose() != 0 && weaponLeft.my.CanEvolve() != 0)
                    {
                        deckUnit.weaponIconLeft.Disable();
                        deckUnit.weaponIconLeft.DisableTap();
                    }
                    // Each lambda captures its own per-iteration local, so each button reports the
                    // weapon of its own slot.
                    deckUnit.weaponIconLeft.button.onUpAction = () => {
                        selectedWeapon = weaponLeft;
                        if (onSelect != null) {
                            onSelect();
                        }
                    };
                    deckUnit.weaponIconLeft.button.onPressAction = () => { ShowWeaponDetail(weaponLeft); };
                }
                if(weaponCenter != null)
                {
                    if(weaponCenter.my.CanCompose() != 0 && weaponCenter.my.CanEvolve() != 0)
                    {
                        deckUnit.weaponIconCenter.Disable();
                        deckUnit.weaponIconCenter.DisableTap();
                    }
                    deckUnit.weaponIconCenter.button.onUpAction = () => {
                        selectedWeapon = weaponCenter;
                        if (onSelect != null) {
                            onSelect();
                        }
                    }; 
                    deckUnit.weaponIconCenter.button.onPressAction = () => { ShowWeaponDetail(weaponCenter); };
                }
                if (weaponRight != null)
                {
                    if(weaponRight.my.CanCompose() != 0 && weaponRight.my.CanEvolve() != 0)
                    {
                        deckUnit.weaponIconRight.Disable();
                        deckUnit.weaponIconRight.DisableTap();
                    }
                    deckUnit.weaponIconRight.button.onUpAction = () => {
                        selectedWeapon = weaponRight;
                        if (onSelect != null) {
                            onSelect();
                        }
                    };
                    deckUnit.weaponIconRight.button.onPressAction = () => { ShowWeaponDetail(weaponRight); };
                }
                ++index;
            }
        }

        /// <summary>
        /// Opens the detail view over this screen. It hides the parent, with "HideIdle" and
        /// raycasts off, until the view's close callback restores it; the parent must carry an
        /// Animator and a CanvasGroup.
        /// </summary>
        void ShowWeaponDetail(IWeapon weapon)
        {
            var parentAnimator = this.transform.parent.GetComponent<Animator>();
            parentAnimator.Play("HideIdle");

            var parentCanvas = this.transform.parent.GetComponent<CanvasGroup>();
            // Turning off raycasts stops the list underneath from taking taps while the detail
            // view is open.
            parentCanvas.blocksRaycasts = false;

            var view = UIManager.instance.AddView("weaponDetail") as WeaponDetailController;

            view.Init(weapon, 
                () => {
                    parentAnimator.Play("ShowIdle");
                    parentCanvas.blocksRaycasts = true;
                }
            );
        }

        public void SetTotalWeaponNum(int current, int max)
        {
            totalWeaponNumValue.text = string.Format("{0}/{1}", current.ToString(), max.ToString());
        }

        /// <summary>
        /// Grid tap handler; it stores the weapon first, so the onSelect callback can read
        /// selectedWeapon.
        /// </summary>
        public void OnSelectWeaponIcon(IWeapon weapon)
        {
            selectedWeapon = weapon;
            if (onSelect != null) {
                onSelect();
            }
        }

        /// <summary>
        /// A CanCompose result of 0 means the weapon is usable, so its icon is lit; any other
        /// result dims it.
        /// </summary>
        void OnUpdateIcon(IWeapon weapon, UIWeaponUpgradeListNode node)
        {
            var canCompose = weapon.my.CanCompose();
            if (canCompose == 0)
            {
                node.icon.Enable();
            }
			else {
				node.icon.Disable();
			}
        }

        /// <summary>
        /// Uses the alpha computed in Update, so every visible thumbnail fades in step.
        /// </summary>
        void OnAnimation(IWeapon weapon, UIWeaponUpgradeListNode node) {
            Color color = node.charaTumbnail.color;
            color.a = animAlpha;
            node.charaTumbnail.color = color;
        }

        void OnPressIcon(IWeapon weapon)
        {
            ShowWeaponDetail(weapon);
        }
    }
}
