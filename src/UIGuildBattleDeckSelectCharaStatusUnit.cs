/*
 * Displays one character slot of the guild battle deck selection: an owned character with its
 * weapon, a helper, or an empty placeholder. Init and InitForHelper reset the frame styling and
 * containers, record whether a character or a helper is held, then fill name, illustration,
 * rarity, level, stats, weapon icon and skill labels. Three canvas groups act as exclusive pages
 * switched by ShowCharacterEmpty, ShowCharacterStatus and ShowCharacterSkill through alpha and
 * raycast blocking instead of deactivation. The detail callbacks branch on whether a character is
 * held and fall back to the helper. A helper above the deck's highest level has its stats scaled
 * down to that level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    public class UIGuildBattleDeckSelectCharaStatusUnit : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The Init methods set at most one of character and helper; the detail handlers treat a
        /// null character as helper mode.
        /// </summary>
        protected ICharacter character = null;
        protected Helper helper = null;
        protected IWeapon weapon = null;
        /// <summary>
        /// Slot position set by Init; InitForHelper leaves it unchanged.
        /// </summary>
        public int index { get; private set; }

        public Action<int, ICharacter> onCharaChangeButtonUp = null;
        public Action<int, IWeapon> onWeaponChangeButtonUp = null;

        public UIImage bg;

        /// <summary>
        /// スキルコンテナ
        /// </summary>
        public CanvasGroup skillRoot;
        /// <summary>
        /// ステータスコンテナ
        /// </summary>
        public CanvasGroup statusRoot;
        /// <summary>
        /// 空コンテナ
        /// </summary>
        public CanvasGroup emptyRoot;
        /// <summary>
        /// レベル制限マーク
        /// </summary>
        public CanvasGroup lvLimit;

        /// <summary>
        /// イラスト
        /// </summary>
        public UIImage illustration;
        
        /// <summary>
        /// 星１からの星画像
        /// </summary>
        public UIImage rarity;

        /// <summary>
        /// N個所目
        /// </summary>
        public UIText unitNumber;

        /// <summary>
        /// キャラ名
        /// </summary>
        public UIText charaName;

        /// <summary>
        /// Lv
        /// </summary>
        public UIText level;

        /// <summary>
        /// HP
        /// </summary>
        public UIText hp ;

        /// <summary>
        /// 攻撃力
        /// </summary>
        public UIText attack;

        /// <summary>
        /// 防御力
        /// </summary>
        public UIText defense;

        /// <summary>
        /// SP獲得量
        /// </summary>
        public UIText spCharge;

        /// <summary>
        /// クリティカル率
        /// </summary>
        public UIText critical;
        public UIText charaActiveSkillName;
        public UIText charaPassiveSkillName;
        public UIText weaponPassiveSkillName;

        /// <summary>
        /// ヘルパーキャラであることを示すアイコン
        /// </summary>
        public UIImage helperBadge;

        /// <summary>
        /// 武器系
        /// </summary>
        public UIImage thumbnailFrame;
        public UIText costValue;
        public UIText costLabel;

        public CommonButtonWidget charaSkillDetailButton;
        public CommonButtonWidget weaponSkillDetailButton;

        public CommonIconWidget weaponIcon;

        public UIButton charaDetail;

        /// <summary>
        /// True when the slot holds neither a character nor a helper; it keeps the status and skill
        /// pages from replacing the empty page.
        /// </summary>
        private bool isEmpty = false;

        /// <summary>
        /// chara and weapon are used separately: the weapon icon and weapon skill names come from
        /// weapon, while the attack total and the weapon skill popup use chara.weapon.
        /// </summary>
        public void Init(int index, ICharacter chara, IWeapon weapon)
        {
            this.character = chara;
            this.helper = null;
            this.weapon = weapon;

            this.index = index;

            // All three containers are activated; which one is visible is then controlled through
            // CanvasGroup alpha.
            skillRoot.gameObject.SetActive(true);
            statusRoot.gameObject.SetActive(true);
            emptyRoot.gameObject.SetActive(true);
            helperBadge.gameObject.SetActive(false);

            // Re-enabled here because InitForHelper disables them on the same object.
            costValue.enabled = true;
            costLabel.enabled = true;
            
            // Resets the frame images to the plain style, replacing the yellow helper images
            // InitForHelper may have set.
            bg.imageName = "frameBase";
            bg.imagePath = "UIImage/Common";
            bg.Initialize();

            thumbnailFrame.imageName = "innerFrameLine";
            thumbnailFrame.imagePath = "UIImage/Common";
            thumbnailFrame.Initialize();

            // A null chara marks the slot empty, and weapon is then not touched.
            isEmpty = (chara == null);

            if(isEmpty)
            {
                ShowCharacterEmpty();
            }
            else
            {
                SetCharaName(MasterText.Localize(chara.masterObject.name));
                SetIllustration(chara.masterObject.id);
                SetLevel(chara.level);
                SetRarity(chara.masterObject.rarity);
                SetHp(chara.hp);
                // Displayed attack adds the weapon's attack to the character's; defense and
                // critical are shown without weapon bonuses here.
                SetAttack(chara.attack + chara.weapon.attack);
                SetDefense(chara.defense);
                SetSpCharge(chara.spCharge);
                SetCritical(chara.critical);

                SetCost(chara.masterObject.cost);
                weaponIcon.InitializeWeaponMode(weapon);
                // With a character present, weapon is dereferenced, so it must not be null.
                weaponIcon.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);

                weaponSkillDetailButton.button.onUpAction = () =>
                    {
                        ShowWeaponSkillInfo(chara.weapon.masterWeapon.id, chara.weapon.skillLevel);
                    };
                // The character skill popup reads the character field at tap time, not the chara
                // argument.
                charaSkillDetailButton.button.onUpAction = (ShowCharaSkillInfo);


                charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName(chara);
                charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(chara);
                weaponPassiveSkillName.text = UIUtility.GetWeaponPassiveSkillNames(weapon);

                // The weapon skill button appears only when the weapon has at least one passive
                // skill.
                weaponSkillDetailButton.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);

                // Owned characters are not level-capped, so the limit mark is hidden.
                lvLimit.alpha = 0;
                ShowCharacterStatus();
            }
        }

        /// <summary>
        /// deckIndex selects the player's deck whose highest-level member caps the helper's shown
        /// level.
        /// </summary>
        public void InitForHelper(int deckIndex, Helper helper)
        {
            this.helper = helper;
            this.character = null;

            skillRoot.gameObject.SetActive(true);
            statusRoot.gameObject.SetActive(true);
            emptyRoot.gameObject.SetActive(true);
            // The helper badge is shown even when the helper slot is empty.
            helperBadge.gameObject.SetActive(true);

            costValue.enabled = false;
            costLabel.enabled = false;

            bg.imageName = "frameBase_fff499";
            bg.imagePath = "UIImage/Common";
            bg.Initialize();

            thumbnailFrame.imageName = "innerFrameLine_fff499";
            thumbnailFrame.imagePath = "UIImage/Common";
            thumbnailFrame.Initialize();
            thumbnailFrame.color = UIUtility.UIColor_LightYellow2;
            bg.Initialize();

            // An empty helper keeps the helper styling but shows the empty page.
            isEmpty = (helper == null);

            if (isEmpty)
            {
                ShowCharacterEmpty();
            }
            else
            {
                // Starts at the helper's own level and is lowered to the cap below when needed.
                int level = helper.character.level;

                // ヘルパーの最大レベル(デッキ内キャラの最大レベル)
                int helperMaxLevel = 0;
                var charaDecks = GameDataManager.Instance.player.characterDeckCollection;
                var deck = charaDecks.GetDeck(deckIndex);
                for (int i=0; i<deck.Count(); i++)
                {
                    var targetCharacter = deck.GetCharacter(i);
                    if (targetCharacter == null) continue;

                    if (helperMaxLevel < targetCharacter.level) helperMaxLevel = targetCharacter.level;
                }

                // Ratio is the integer percentage of the cap over the helper's level. E.g. cap 40
                // and helper level 60 give ratio 4000 / 60 = 66 and a shown level of 40. A helper
                // at or below the cap keeps ratio 100.
                int ratio = 100;
                if (helper.character.level > helperMaxLevel)
                {
                    ratio = 100 * helperMaxLevel / helper.character.level;
                    level = helperMaxLevel;
                }

                // 武器ステータス
                var wMaster = Noraneco.Master.MasterWeapon.Get(helper.character.weapon.masterWeaponId);
                // Weapon stats are recomputed from the weapon master's level curve instead of read
                // from the helper, and are added to the character stats below without scaling by
                // ratio.
                int wAttack = (int) Utils.CalculateLevelParameter(helper.character.weapon.level, wMaster.maxLevel, wMaster.attackMin, wMaster.attackMax, wMaster.attackExponent);
                int wDefense = (int) Utils.CalculateLevelParameter(helper.character.weapon.level, wMaster.maxLevel, wMaster.defenseMin, wMaster.defenseMax, wMaster.defenseExponent);
                int wCritical = (int) Utils.CalculateLevelParameter(helper.character.weapon.level, wMaster.maxLevel, wMaster.criticalMin, wMaster.criticalMax, wMaster.criticalExponent);

                // キャラステータス
                int sHp = helper.character.hp;
                int sAttack = helper.character.attack;
                int sDefense = helper.character.defense;
                int sSpCharge = helper.character.spCharge;
                int sCritical = helper.character.critical;

                // Only the growth above each master minimum is scaled. E.g. hpMin 1000, hp 3000,
                // ratio 66: 1000 + (int)(2000 * 66 / 100.0) = 2320.
                if (ratio < 100)
                {
                    int mHp = helper.character.hp - helper.character.masterObject.hpMin;
                    int mAttack = helper.character.attack - helper.character.masterObject.attackMin;
                    int mDefense = helper.character.defense - helper.character.masterObject.defenseMin;
                    int mSpCharge = helper.character.spCharge - helper.character.masterObject.spChargeMin;
                    int mCritical = helper.character.critical - helper.character.masterObject.criticalMin;


                    sHp = helper.character.masterObject.hpMin + (int)((mHp * ratio) / 100.0f);
                    sAttack = helper.character.masterObject.attackMin + (int)((mAttack * ratio) / 100.0f);
                    sDefense = helper.character.masterObject.defenseMin + (int)((mDefense * ratio) / 100.0f);
                    sSpCharge = helper.character.masterObject.spChargeMin + (int)((mSpCharge * ratio) / 100.0f);
                    sCritical = helper.character.masterObject.criticalMin + (int)((mCritical * ratio) / 100.0f);
                }

                // Name, illustration and rarity come from the master record and are not capped.
                SetCharaName(MasterText.Localize(helper.character.masterObject.name));
                SetIllustration(helper.character.masterObject.id);
                SetRarity(helper.character.masterObject.rarity);
                SetLevel(level);
                SetHp(sHp);
                SetAttack(sAttack + wAttack);
                SetDefense(sDefense + wDefense);
                SetSpCharge(sSpCharge);
                SetCritical(sCritical + wCritical);

                // Runs after the setters because it wraps the text they just wrote; a capped
                // helper gets every stat label in the negative color and shows the level limit
                // mark.
                if (level < helper.character.level)
                {
                    this.level.text = UIUtility.AddColorTag(this.level.text, UIUtility.NegativeColor);
                    this.hp.text = UIUtility.AddColorTag(this.hp.text, UIUtility.NegativeColor);
                    this.attack.text = UIUtility.AddColorTag(this.attack.text, UIUtility.NegativeColor);
                    this.defense.text = UIUtility.AddColorTag(this.defense.text, UIUtility.NegativeColor);
                    this.spCharge.text = UIUtility.AddColorTag(this.spCharge.text, UIUtility.NegativeColor);
                    this.critical.text = UIUtility.AddColorTag(this.critical.text, UIUtility.NegativeColor);

                    lvLimit.alpha = 1;
                }
                else
                {
                    lvLimit.alpha = 0;
                }

                weaponIcon.InitializeWeaponMode(helper.character.weapon.masterWeaponId);
                weaponIcon.ShowLevel(helper.character.weapon.level, wMaster.maxLevel);

                // Helper popups take ids and levels from the helper data, since no owned character
                // is held.
                weaponSkillDetailButton.button.onUpAction = 
                    () =>
                    {
                        ShowWeaponSkillInfo(helper.character.weapon.masterWeaponId, helper.character.weapon.skillLevel);
                    };
                charaSkillDetailButton.button.onUpAction =
                    () =>
                    {
                        ShowHelperSkillInfo(helper);
                    };

                // Skill names are built from the master object plus the helper's stored skill
                // levels and passive skill ids.
                charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName(helper.character.masterObject, helper.character.activeSkillLevel);
                charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(helper.character.masterObject, helper.character.masterPassiveSkillIds.ToArray(), helper.character.passiveSkillLevel);
                weaponPassiveSkillName.text = UIUtility.GetWeaponPassiveSkillNames(helper.character.weapon.masterWeapon.id, helper.character.weapon.skillLevel);

                weaponSkillDetailButton.gameObject.SetActive(false);
                // Shown only when the helper's weapon master defines at least one passive skill.
                weaponSkillDetailButton.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(wMaster) > 0);

                ShowCharacterStatus();
            }
        }

        /// <summary>
        /// Shows only the empty page; hidden groups also stop blocking raycasts, so their buttons
        /// cannot be tapped.
        /// </summary>
        public void ShowCharacterEmpty()
        {
            emptyRoot.alpha = 1;
            emptyRoot.blocksRaycasts = true;
            skillRoot.alpha = 0;
            skillRoot.blocksRaycasts = false;
            statusRoot.alpha = 0;
            statusRoot.blocksRaycasts = false;
            lvLimit.alpha = 0;
        }

        public void ShowCharacterStatus()
        {
            // Ignored while empty, so the empty page stays up.
            if (isEmpty) return;

            emptyRoot.alpha = 0;
            emptyRoot.blocksRaycasts = false;
            skillRoot.alpha = 0;
            skillRoot.blocksRaycasts = false;
            statusRoot.alpha = 1;
            statusRoot.blocksRaycasts = true;
        }

        /// <summary>
        /// Shows only the skill page, likewise ignored for empty slots.
        /// </summary>
        public void ShowCharacterSkill()
        {
            if (isEmpty) return;

            emptyRoot.alpha = 0;
            emptyRoot.blocksRaycasts = false;
            skillRoot.alpha = 1;
            skillRoot.blocksRaycasts = true;
            statusRoot.alpha = 0;
            statusRoot.blocksRaycasts = false;

        }

        public void SetCharaName(string name)
        {
            charaName.text = name;
        }

        /// <summary>
        /// Resolves the asset name for the id and loads the image from the character thumb asset
        /// bundle.
        /// </summary>
        private void SetIllustration(int masterObjectId)
        {
            var assetName = Master.MasterObject.GetAssetName(masterObjectId);
            var assetBundlePath = UIUtility.GetUICharacterThumbAssetBundlePath(assetName);
            var thumbnailName = string.Format("charaThumb_{0:D3}", assetName);
            illustration.imageName = thumbnailName;
            illustration.LoadAssetBundleImageWithLoading(assetName, assetBundlePath);
        }

        public void SetLevel(int value)
        {
            level.text = "Lv." + value.ToString();
        }

        /// <summary>
        /// Stars are one image whose width is the rarity times a large star width, so rarity 4
        /// gives four star widths.
        /// </summary>
        public void SetRarity(int value)
        {
            var rt = (RectTransform)rarity.transform;
            var size = rt.sizeDelta;
            size.x = value * CommonIconWidget.starSizeL.x;            
            rt.sizeDelta = size;
        }

        public void SetHp(int value)
        {
            // N0 formats with group separators and no decimals, e.g. 12345 as 12,345 under a
            // culture that groups with commas.
            hp.text = value.ToString("N0");
        }

        public void SetAttack(int value)
        {
            attack.text = value.ToString("N0");
        }

        public void SetDefense(int value)
        {
            defense.text = value.ToString("N0");
        }

        public void SetSpCharge(float value)
        {
            spCharge.text = value.ToString("N0");
        }

        public void SetCritical(int value)
        {
            critical.text = value.ToString("N0");
        }

        /// <summary>
        /// Cost is shown only for owned characters; helper slots hide the labels.
        /// </summary>
        public void SetCost(int value)
        {
            costValue.text = value.ToString("N0");
        }
        
        /// <summary>
        /// The handler checks character at tap time, so a later Init or InitForHelper changes which
        /// callback fires; in helper mode actionForHelper receives the helper, which is null for an
        /// empty helper slot.
        /// </summary>
        public void SetOnCharaDetail(Action<ICharacter> action, Action<Helper> actionForHelper)
        {
            charaDetail.onUpAction = () =>
            {
                if (character == null)
                {
                    actionForHelper(helper);
                    return;
                }
                action(character);
            };
        }

        /// <summary>
        /// In helper mode the helper weapon's self object is passed, which needs a non-null helper.
        /// </summary>
        public void SetOnWeaponDetail(Action<IWeapon> action, Action<GameData.Weapon> actionForHelper)
        {
            weaponIcon.button.onUpAction = () =>
            {
                if (character == null)
                {
                    actionForHelper(helper.character.weapon.self);
                    return;
                }

                action(character.weapon);
            };
        }

        /// <summary>
        /// Each call opens a new medium modal through the UI manager and switches it to weapon
        /// skill detail.
        /// </summary>
        private void ShowWeaponSkillInfo(int masterWeaponId, int passiveSkillLevel)
        {
            ModalWindowMController modalWindow = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modalWindow.SetWeaponSkillDetailMode(masterWeaponId, passiveSkillLevel);
        }

        /// <summary>
        /// Reads the character field, which is null in helper mode; helpers go through
        /// ShowHelperSkillInfo instead.
        /// </summary>
        private void ShowCharaSkillInfo()
        {
            var modalWindow = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modalWindow.SetCharaSkillDetailMode(character, () => { });
        }

        private void ShowHelperSkillInfo(Helper helper)
        {
            var modalWindow = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modalWindow.SetHelperSkillDetailMode(helper, () => { });
        }
    }
}
