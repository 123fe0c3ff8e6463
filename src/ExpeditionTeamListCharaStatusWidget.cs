/*
 * Extends the common lord status display with a status/skill toggle for a single character in slot
 * 0. Init wires the two switch buttons and draws the character, and Refresh redraws whatever
 * character is currently held. The Show overrides set the toggle's visuals before the base class
 * draws the chosen view.
 */
namespace Jalsato.Service.Noraneco
{

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;

public class ExpeditionTeamListCharaStatusWidget : CommonLordStatusWidget
{
    public UIText onSkillLabel;
    public UIImage onSkill;
    public UIText switchSkillLabel;
    public UIButton switchSkill;
    public RectTransform switchButton;
    public UIText switchStatusLabel;
    public UIButton switchStatus;
    public UIText onStatusLabel;
    public UIImage onStatus;

    /// <summary>
    /// Wires each switch button to the view it names, then draws the character with its weapon, or
    /// nothing for null.
    /// </summary>
    public void Init(ICharacter chara)
    {
        switchSkill.onUpAction = ShowCharacterSkill;
        switchStatus.onUpAction = ShowCharacterStatus;

        Init(0, chara, (chara != null) ? chara.weapon : null, true);
    }
    /// <summary>
    /// Redraws from the stored character, for use after its data changed.
    /// </summary>
    public void Refresh()
    {
        Init(0, character, (character != null) ? character.weapon : null, true);
    }

    /// <summary>
    /// Unlike the base setter, the callback receives the current character at tap time rather than
    /// a slot index.
    /// </summary>
    public void SetOnWeaponChange(System.Action<ICharacter> action)
    {
        weaponChange.button.onUpAction = () => action(character);
    }

    /// <summary>
    /// An empty slot hides the frame and toggle before the base draws its empty state.
    /// </summary>
    public override void ShowCharacterEmpty()
    {
        frame.gameObject.SetActive(false);
        switchButton.gameObject.SetActive(false);
        base.ShowCharacterEmpty();
    }

    /// <summary>
    /// Shows the status marker and offers the skill switch; ShowCharacterSkill below is the mirror
    /// case.
    /// </summary>
    public override void ShowCharacterStatus()
    {
        frame.gameObject.SetActive(true);
        switchButton.gameObject.SetActive(true);
        onSkill.gameObject.SetActive(false);
        onStatus.gameObject.SetActive(true);
        switchSkill.gameObject.SetActive(true);
        switchStatus.gameObject.SetActive(false);
        base.ShowCharacterStatus();
    }

    public override void ShowCharacterSkill()
    {
        frame.gameObject.SetActive(true);
        switchButton.gameObject.SetActive(true);
        onSkill.gameObject.SetActive(true);
        onStatus.gameObject.SetActive(false);
        switchSkill.gameObject.SetActive(false);
        switchStatus.gameObject.SetActive(true);
        base.ShowCharacterSkill();
    }

    void ShowWeaponSkillInfo()
    {
        var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
        modal.SetWeaponSkillDetailMode(character.weapon.masterWeapon.id, character.weapon.skillLevel);
    }

    void ShowCharaSkillInfo()
    {
        var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
        modal.SetCharaSkillDetailMode(character, () => modal.gameObject.SetActive(false));
    }
}

}
