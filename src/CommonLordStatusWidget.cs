/*
 * Renders one character slot either as an empty placeholder or as a filled panel with name, rarity
 * stars, level, cost, stats, illustration, weapon icon and skill names. Init fills it from a live
 * ICharacter and weapon and ends on the status view, while InitOnlyCharacterIcon fills only the
 * header and icons from master records and plain levels. The SetOn methods install tap handlers
 * whose lambdas read index and character at tap time, so a later Init retargets them without
 * rewiring. ShowCharacterEmpty, ShowCharacterStatus and ShowCharacterSkill switch which sections
 * are active, and UpdateLockState gates the weapon change button on tutorial progress.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class CommonLordStatusWidget : Widget
    {
        /// <summary>
        /// Weapon passed to Init; the weapon skill names, the weapon skill popup and the weapon
        /// icon use it, whereas the stat sums and the weapon tap handlers read character.weapon
        /// instead.
        /// </summary>
        protected IWeapon weapon;
        protected int characterLevel;
        protected Jalsato.Service.Noraneco.Master.Object.Element masterObject;
        protected int weaponLevel;
        protected Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon;
        /// <summary>
        /// Baseline y of the active skill name, captured once in Awake so Init can offset from it
        /// instead of stacking offsets each time the widget is filled again.
        /// </summary>
        private float charaActiveSkillNamePosition;
        public RectTransform frame;
        public CommonButtonWidget charaEmptyChange;
        public UIText emptyLabel;
        public RectTransform empty;
        public UIText weaponSkillName;
        public UIText weaponSkillLabel;
        public CommonButtonWidget weaponSkillInfo;
        public UIText charaPassiveSkillName;
        public UIText charaPassiveSkillLabel;
        public UIText charaActiveSkillName;
        public UIText charaActiveSkillLabel;
        public CommonButtonWidget charaSkillInfo;
        public RectTransform skill;
        public UIImage illustration;
        public CommonIconWidget weaponIcon;
        public UIText costValue;
        public UIText costLabel;
        public UIImage rare;
        public UIText criticalValue;
        public UIText criticalLabel;
        public UIText spChargeValue;
        public UIText spChargeLabel;
        public UIText defenseValue;
        public UIText defenseLabel;
        public UIText attackValue;
        public UIText attackLabel;
        public UIText hpValue;
        public UIText hpLabel;
        public CommonButtonWidget weaponChange;
        public CommonButtonWidget characterChange;
        public RectTransform buttons;
        public UIText totalCostValue;
        public UIText totalCostLabel;
        public RectTransform totalCost;
        public RectTransform status;
        public UIText charaName;
        public UIText charaNameSkill;
        public UIText lvValue;
        public UIText lvValueSkill;
        public RectTransform lv;
        public UIButton charaDetail;
        public UIText charaSpecialAttackValue;
        public UIImage skillElementIcon;
        /// <summary>
        /// Clone of the lock icon made by UpdateLockState; kept so repeated calls reuse one clone
        /// under the weapon change button.
        /// </summary>
        private GameObject lockWeaponChange;

        public int index { get; private set; }

        public ICharacter character { get; private set; }

        private void Awake()
        {
            if (this.charaActiveSkillName != null)
            {
                this.charaActiveSkillNamePosition = this.charaActiveSkillName.rectTransform.anchoredPosition.y;
            }
        }

        public void Init(int index, ICharacter chara, IWeapon weapon, bool statusWithWeapon = true)
        {
            this.character = chara;
            this.weapon = weapon;
            this.index = index;
            // A null character skips every field update, so earlier values stay in the texts;
            // ShowCharacterEmpty only hides the status and skill sections and disables the name
            // and level texts.
            if (chara == null)
            {
                this.ShowCharacterEmpty();
            }
            else
            {
                this.SetCharaName(MasterText.Localize(chara.masterObject.name));
                this.SetRarity(chara.masterObject.rarity);
                this.SetLevel(chara.level);
                this.SetCost(chara.masterObject.cost);
                this.SetHp(chara.hp);
                // With statusWithWeapon, attack, critical and defense are the character's value
                // plus chara.weapon's, e.g. attack 1200 and weapon attack 300 show 1,500; HP and
                // SP charge never include the weapon.
                if (statusWithWeapon)
                {
                    this.SetAttack(chara.attack + chara.weapon.attack);
                    this.SetCritical(chara.critical + chara.weapon.critical);
                    this.SetDefense(chara.defense + chara.weapon.defense);
                }
                else
                {
                    this.SetAttack(chara.attack);
                    this.SetCritical(chara.critical);
                    this.SetDefense(chara.defense);
                }
                this.SetSpCharge(chara.spCharge);
                this.SetIllustration(chara);
                this.weaponIcon.InitializeWeaponMode(weapon);
                if (this.charaActiveSkillName != null)
                {
                    this.charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName(this.character);
                    // Names of 15 or more characters are drawn 9 units below the baseline at font
                    // size 27, e.g. a 16-character name gets y = baseline - 9; shorter names
                    // return to the baseline at size 32, so a reused widget does not keep the
                    // smaller layout.
                    if (this.charaActiveSkillName.text.Length >= 15)
                    {
                        Vector2 anchoredPosition = this.charaActiveSkillName.rectTransform.anchoredPosition;
                        anchoredPosition.y = this.charaActiveSkillNamePosition - 9f;
                        this.charaActiveSkillName.rectTransform.anchoredPosition = anchoredPosition;
                        this.charaActiveSkillName.fontSize = 0x1b;
                    }
                    else
                    {
                        Vector2 vector2 = this.charaActiveSkillName.rectTransform.anchoredPosition;
                        vector2.y = this.charaActiveSkillNamePosition;
                        this.charaActiveSkillName.rectTransform.anchoredPosition = vector2;
                        this.charaActiveSkillName.fontSize = 0x20;
                    }
                }
                if (this.charaPassiveSkillName != null)
                {
                    this.charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(this.character);
                }
                if (this.charaSpecialAttackValue != null)
                {
                    this.charaSpecialAttackValue.text = UIUtility.GetCharacterSpacialAttackName(this.character);
                }
                if (this.weaponSkillName != null)
                {
                    this.weaponSkillName.text = UIUtility.GetWeaponPassiveSkillNames(weapon);
                }
                if (this.weaponSkillInfo != null)
                {
                    this.weaponSkillInfo.button.onUpAction = new Action(this.ShowWeaponSkillInfo);
                    // The weapon skill info button is shown only when the weapon's master record
                    // has at least one passive skill.
                    this.weaponSkillInfo.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);
                }
                if (this.charaSkillInfo != null)
                {
                    this.charaSkillInfo.button.onUpAction = new Action(this.ShowCharaSkillInfo);
                }
                // The element icon is updated only when the character's active skill id resolves
                // in the master table; otherwise the icon keeps whatever state a previous fill
                // left.
                if (Jalsato.Master.MasterWrapperBase<CharacterActiveSkill, CharacterActiveSkill.Element, int>.Get(this.character.masterObject.masterCharacterActiveSkillId) != null)
                {
                    this.SetCharaElement(chara.masterObject.element);
                }
                // Ends on the status view, hiding the skill section even if it was showing.
                this.ShowCharacterStatus();
            }
        }

        public void SetCharaElement(int element)
        {
            if (this.skillElementIcon == null)
            {
                return;
            }
            // Element 0 hides the icon; any other value loads the "XS" icon image named for that
            // element.
            if (element == 0)
            {
                this.skillElementIcon.enabled = false;
            }
            else
            {
                this.skillElementIcon.enabled = true;
                this.skillElementIcon.imageName = UIUtility.GetElementIconImageName(element, "XS");
                this.skillElementIcon.Initialize(null);
            }
        }

        /// <summary>
        /// Fills the slot from master data and plain levels only, with no ICharacter. The HP,
        /// attack, defense, SP and skill fields are left as they were. The weapon icon shows
        /// masterWeapon at weaponLevel, and tapping it is turned off.
        /// </summary>
        public void InitOnlyCharacterIcon(int index, int level, Jalsato.Service.Noraneco.Master.Object.Element masterObject, int weaponLevel, Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon, bool statusWithWeapon = false)
        {
            this.characterLevel = level;
            this.weaponLevel = weaponLevel;
            this.masterObject = masterObject;
            this.masterWeapon = masterWeapon;
            // character is not touched here, so tap handlers still report whatever ICharacter the
            // last Init stored, and no Show method runs, so section visibility stays as it was.
            this.index = index;
            this.SetCharaName(MasterText.Localize(masterObject.name));
            this.SetRarity(masterObject.rarity);
            this.SetLevel(this.characterLevel);
            this.SetCost(masterObject.cost);
            this.SetIllustrationByMasterObjectId(masterObject.id);
            this.weaponIcon.InitializeWeaponMode(masterWeapon.id);
            this.weaponIcon.ShowLevel(weaponLevel, masterWeapon.maxLevel);
            this.weaponIcon.DisableTap();
        }

        /// <summary>
        /// The filled and the empty change buttons call the same action; for an empty slot the
        /// character argument is null.
        /// </summary>
        public void SetOnCharaChange(Action<int, ICharacter> action)
        {
            this.characterChange.button.onUpAction = () => action(this.index, this.character);
            this.charaEmptyChange.button.onUpAction = () => action(this.index, this.character);
        }

        public void SetOnWeaponChange(Action<int, IWeapon> action)
        {
            // The weapon handed to the action is read from character.weapon when tapped, not from
            // the weapon given to Init.
            this.weaponChange.button.onUpAction = () => action(this.index, this.character.weapon);
        }

        public void SetOnCharaDetail(Action<ICharacter> action)
        {
            this.charaDetail.onUpAction = () => action(this.character);
        }

        public void SetOnWeaponDetail(Action<IWeapon> action)
        {
            // Like SetOnWeaponChange, this reads character.weapon at tap time; it replaces the
            // weapon icon's button handler.
            this.weaponIcon.button.onUpAction = () => action(this.character.weapon);
        }

        private void SetIllustration(ICharacter chara)
        {
            this.SetIllustrationByMasterObjectId(chara.masterObject.id);
        }

        private void SetIllustrationByMasterObjectId(int masterObjectId)
        {
            // Both the bundle path and the image name derive from the asset name MasterObject
            // returns for the id.
            string assetName = MasterObject.GetAssetName(masterObjectId);
            string assetBundleName = UIUtility.GetUICharacterThumbAssetBundlePath(assetName);
            this.illustration.imageName = string.Format("charaThumb_{0:D3}", assetName);
            this.illustration.LoadAssetBundleImageWithLoading(assetName, assetBundleName, null);
        }

        /// <summary>
        /// status and skill must be assigned here, while empty and the name and level texts are
        /// optional; the texts keep their content and are only disabled.
        /// </summary>
        public virtual void ShowCharacterEmpty()
        {
            if (this.empty != null)
            {
                this.empty.gameObject.SetActive(true);
            }
            this.status.gameObject.SetActive(false);
            this.skill.gameObject.SetActive(false);
            if (this.charaName != null)
            {
                this.charaName.enabled = false;
            }
            if (this.charaNameSkill != null)
            {
                this.charaNameSkill.enabled = false;
            }
            if (this.lvValue != null)
            {
                this.lvValue.enabled = false;
            }
            if (this.lvValueSkill != null)
            {
                this.lvValueSkill.enabled = false;
            }
        }

        public virtual void ShowCharacterStatus()
        {
            // Does nothing when no character is set, so it cannot reveal the panels of an empty
            // slot; skill is optional here but required by ShowCharacterSkill.
            if (this.character != null)
            {
                if (this.empty != null)
                {
                    this.empty.gameObject.SetActive(false);
                }
                if (this.skill != null)
                {
                    this.skill.gameObject.SetActive(false);
                }
                this.status.gameObject.SetActive(true);
                if (this.charaName != null)
                {
                    this.charaName.enabled = true;
                }
                if (this.charaNameSkill != null)
                {
                    this.charaNameSkill.enabled = true;
                }
                if (this.lvValue != null)
                {
                    this.lvValue.enabled = true;
                }
                if (this.lvValueSkill != null)
                {
                    this.lvValueSkill.enabled = true;
                }
            }
        }

        public virtual void ShowCharacterSkill()
        {
            if (this.character != null)
            {
                if (this.empty != null)
                {
                    this.empty.gameObject.SetActive(false);
                }
                this.skill.gameObject.SetActive(true);
                this.status.gameObject.SetActive(false);
                if (this.charaName != null)
                {
                    this.charaName.enabled = true;
                }
                if (this.charaNameSkill != null)
                {
                    this.charaNameSkill.enabled = true;
                }
                if (this.lvValue != null)
                {
                    this.lvValue.enabled = true;
                }
                if (this.lvValueSkill != null)
                {
                    this.lvValueSkill.enabled = true;
                }
            }
        }

        public void SetCharaName(string name)
        {
            if (this.charaName != null)
            {
                this.charaName.text = name;
            }
            if (this.charaNameSkill != null)
            {
                this.charaNameSkill.text = name;
            }
        }

        public void SetRarity(int value)
        {
            Vector2 sizeDelta = this.rare.rectTransform.sizeDelta;
            // Width is rarity times one large star width, e.g. rarity 4 with a 30-unit star gives
            // 120; only x changes.
            sizeDelta.x = value * CommonIconWidget.starSizeL.x;
            this.rare.rectTransform.sizeDelta = sizeDelta;
        }

        public void SetLevel(int value)
        {
            // Both level texts get the same string, e.g. 12 becomes "Lv.12".
            string str = "Lv." + value.ToString();
            if (this.lvValue != null)
            {
                this.lvValue.text = str;
            }
            if (this.lvValueSkill != null)
            {
                this.lvValueSkill.text = str;
            }
        }

        public void SetCost(int value)
        {
            if (this.costValue != null)
            {
                this.costValue.text = value.ToString();
            }
        }

        public void SetHp(int value)
        {
            // N0 groups thousands and drops decimals in the current culture, e.g. 12345 shows as
            // "12,345" under an English culture.
            this.hpValue.text = value.ToString("N0");
        }

        public void SetAttack(int value)
        {
            this.attackValue.text = value.ToString("N0");
        }

        public void SetDefense(int value)
        {
            this.defenseValue.text = value.ToString("N0");
        }

        public void SetSpCharge(float value)
        {
            // The float is rounded to a whole number for display, e.g. 87.6 shows as "88".
            this.spChargeValue.text = value.ToString("N0");
        }

        public void SetCritical(int value)
        {
            this.criticalValue.text = value.ToString("N0");
        }

        private void ShowWeaponSkillInfo()
        {
            ModalWindowMController controller = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
            // Sorting order 9004 draws the popup above canvases with a lower order; it shows the
            // master id and skill level of the weapon from Init.
            controller.GetComponent<Canvas>().sortingOrder = 0x232c;
            controller.SetWeaponSkillDetailMode(this.weapon.masterWeapon.id, this.weapon.skillLevel);
        }

        private void ShowCharaSkillInfo()
        {
            ModalWindowMController controller = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
            controller.GetComponent<Canvas>().sortingOrder = 0x232c;
            // The close callback is empty, so nothing in this widget refreshes when the popup
            // closes.
            controller.SetCharaSkillDetailMode(this.character, delegate {
            });
        }

        private void ShowCharaDetail()
        {
            (UIManager.instance.AddView("charaDetail", null) as CharaDetailController).Init(this.character, delegate {
            });
        }

        public void SetTotalCost(int value, int max)
        {
            // Only a strict overflow is colored, e.g. 55 of 50 wraps "55" in the negative color
            // tag before "/50", while 50 of 50 stays plain.
            if (value > max)
            {
                this.totalCostValue.text = $"{UIUtility.AddColorTag(value.ToString(), UIUtility.NegativeColor)}/{max}";
            }
            else
            {
                this.totalCostValue.text = $"{value}/{max}";
            }
        }

        public void UpdateLockState(GameObject lockIcon)
        {
            // Until the tutorial unlocks equipment change, a lockIcon clone sits on the weapon
            // change button and the button component is disabled; once unlocked the clone is
            // hidden, not destroyed, and the component re-enabled.
            if (!Singleton<TutorialManager>.Instance.IsUnlockedFunction(TutorialManager.FunctionType.ChangeEquipment))
            {
                // Unity's overloaded null check also treats a destroyed clone as missing, so a new
                // one is made then.
                if (!(this.lockWeaponChange != null))
                {
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(lockIcon);
                    // SetParent with false keeps the clone's local values under the button; zero
                    // anchored position puts it at its anchor point, and last sibling draws it
                    // over the button's other children.
                    gameObject.transform.SetParent(this.weaponChange.transform, false);
                    (gameObject.transform as RectTransform).anchoredPosition = Vector2.zero;
                    gameObject.transform.SetAsLastSibling();
                    gameObject.SetActive(true);
                    this.lockWeaponChange = gameObject;
                }
                // This disables the component only; the button's GameObject stays active.
                this.weaponChange.enabled = false;
            }
            else
            {
                if (this.lockWeaponChange != null)
                {
                    this.lockWeaponChange.gameObject.SetActive(false);
                }
                this.weaponChange.enabled = true;
            }
        }
    }
}
