/*
 * Shows the character being re-equipped (icon, level, name) next to a weapon's category, name,
 * attack, defense, critical and passive skills. Init fills the character part once and then draws
 * the character's current weapon through SetWeapon. SetWeapon can be called again alone to preview
 * another weapon, and it rewrites only the weapon fields. The passive skill info button opens a
 * modal with the skill detail of whichever weapon SetWeapon drew last.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    //----------------------------------------------------------------------
    public class ChangeEquipmentStatusWidget : Widget
    {
        // inspector
        public UIImage statusBg;
        public UIText passiveSkillValue;        // パッシブスキル
        public UIText passiveSkillTitle;        // パッシブスキル(標記)
        public CommonButtonWidget passiveSkillInfo;
        public RectTransform passiveSkill;
        public CommonIconWidget weaponIconL;    // 装備中の武器
        public UIText criticalValue;            // クリティカル（数値表示）
        public UIText criticalLabel;            // クリティカル（文字列表示）
        public UIText defenseValue;             // 防御率（数値表示）
        public UIText defenseLabel;             // 防御率（文字列表示）
        public UIText attackValue;              // 攻撃力（数値表示）
        public UIText attackLabel;              // 攻撃力（文字列表示）
        public UIText weaponNameValue;          // 武器名
        public RectTransform weaponStatus;      // 武器ステータス表示部
        public CommonIconWidget charaIcon;      // キャラクターアイコン
        public UIText weaponTypeValue;          // 武器の種類
        public UIText charaNameValue;           // キャラクター名
        public UIText charaStatusLabel;         // ステータス部 ヘッダータイトル
        public RectTransform charaStatus;       // キャラクターステータス表示部

        /*************************/
        // メンバ
        /*************************/
        ICharacter baseChara;

        /*************************/
        // 公開関数
        /*************************/
        // 最初の1回だけ実行される初期セットアップ
        public void Init(ICharacter chara, IWeapon weapon)
        {
            // 武器以外の情報は武器変更によっては更新されないので、ここで更新する 
            this.baseChara = chara;
            charaIcon.InitializeCharacterMode(chara);
            charaIcon.ShowLevel(chara.level, chara.GetLevelMax());
            // baseChara must be set before this line, because the name is read through it.
            SetCharacterName(MasterText.Localize(this.baseChara.masterObject.name));

            // 武器の情報もこのフレームで描画する
            SetWeapon(this.baseChara.weapon);
        }

        // 武器が変更された場合のステータス更新
        public void SetWeapon(IWeapon weapon)
        {
            // Every weapon field is rewritten from the given weapon, so nothing from a previously
            // shown weapon is left behind.
            weaponIconL.InitializeWeaponMode(weapon);
            weaponTypeValue.text = UIUtility.GetWeaponCategoryName(weapon.masterWeapon.category);

            SetWeaponName(MasterText.Localize(weapon.masterWeapon.name));
            // Attack is an int, while defense and critical are floats that print with default
            // float formatting.
            SetWeaponAttackValue(weapon.attack);
            SetWeaponDefenseValue(weapon.defense);
            SetWeaponCriticalValue(weapon.critical);

            // The handler is replaced, not added to, on each call. The closure captures this
            // call's weapon, so the button opens detail for the latest weapon shown.
            passiveSkillInfo.button.onUpAction = () =>
            {
                ShowWeaponSkillInfo(weapon);
            };
            // The skill names text is set even when the weapon has no passive skills. Only the
            // info button is hidden in that case.
            passiveSkillValue.text = UIUtility.GetWeaponPassiveSkillNames(weapon);
            // The button appears only when the master weapon defines at least one passive skill.
            passiveSkillInfo.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);
        }

        // キャラクター名
        public void SetCharacterName(string name) { this.charaNameValue.text = name; }
        // 武器名
        public void SetWeaponName(string name) { this.weaponNameValue.text = name; }
        // 攻撃力
        public void SetWeaponAttackValue(int value) {this.attackValue.text = value.ToString();}
        // 防御率
        public void SetWeaponDefenseValue(float value) { this.defenseValue.text = value.ToString(); }
        // クリティカル
        public void SetWeaponCriticalValue(float value) {this.criticalValue.text = value.ToString();}


        private void ShowWeaponSkillInfo(IWeapon weapon)
        {
            // Opens the shared "modalWindowM" view and switches it to weapon skill detail, using
            // the master weapon id and this weapon's own skill level.
            ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modalWindowMController.SetWeaponSkillDetailMode(weapon.masterWeapon.id, weapon.skillLevel);
        }
	}
}
