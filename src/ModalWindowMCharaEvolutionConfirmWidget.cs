/*
 * Fills a confirmation window for evolving a character. It looks up the master object the
 * character evolves into, computes that object's level-1 stats, and shows current against
 * post-evolution values for level, stats, cost and rarity. It then asks the character whether
 * evolution is possible, enables or disables the evolve button, and picks the description text
 * from the returned error code. Finally it lists the required SC and materials, marks shortfalls
 * in the negative color and hides unused material slots.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMCharaEvolutionConfirmWidget : Widget
{
    public CommonButtonWidget cancel;
    public CommonButtonWidget evolve;
    public RectTransform buttons;
    public UIImage footerLine;
    public UIText attention;
    public UIText description;
    public UIText possessionScValue;
    public UIText possessionScLabel;
    public RectTransform possessionSc;
    public UIText requireScValue;
    public UIText requireScLabel;
    public RectTransform requireSc;
    public UIImage materialBg;
    public RectTransform material3;
    public RectTransform material2;
    public UIText materialNum1;
    public CommonIconWidget materialIcon1;
    public RectTransform material1;
    public RectTransform materials;
    public UIText costResultValue;
    public UIImage costArrow;
    public UIText costValue;
    public UIText costLabel;
    public UIText criticalResultValue;
    public UIImage criticalArrow;
    public UIText criticalValue;
    public UIText criticalLabel;
    public UIText spChargeResultValue;
    public UIImage spChargeArrow;
    public UIText spChargeValue;
    public UIText spChargeLabel;
    public UIText defenseResultValue;
    public UIImage defenseArrow;
    public UIText defenseValue;
    public UIText defenseLabel;
    public UIText attackResultValue;
    public UIImage attackArrow;
    public UIText attackValue;
    public UIText attackLabel;
    public UIText hpResultValue;
    public UIImage hpArrow;
    public UIText hpValue;
    public UIText hpLabel;
    public UIText lvResultValue;
    public UIImage lvArrow;
    public UIText lvValue;
    public UIText lvLabel;
    public UIImage rareArrow;
    public RectTransform status;
    /// <summary>
    /// Fixed set of material slots that Init fills in order, hiding the rest.
    /// </summary>
    public UICharaUpgradeMaterialIcon[] icons;
    public UIImage rareStarBefore;
    public UIImage rareStarAfter;

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }

    public void Init(Noraneco.GameData.ICharacter character)
    {
        // This local named evolve shadows the button field of the same name, so the button is
        // reached through this.evolve further down.
        var evolve = Noraneco.Master.Object.Get(character.masterObject.evolveToMasterObjectId);
        var enhancement = evolve.GetCharacterEnhancement();

        // The shown level after evolution is 1, so every after-value is the stat curve evaluated
        // at level 1 against the evolved form's maximum level.
        var afterLevel = 1;
        var afterLevelMax = enhancement.GetLevelMax();
        var afterHp = Noraneco.GameData.Utils.CalculateLevelParameter(1, afterLevelMax, evolve.hpMin, evolve.hpMax, evolve.hpExponent);
        var afterAttack = Noraneco.GameData.Utils.CalculateLevelParameter(1, afterLevelMax, evolve.attackMin, evolve.attackMax, evolve.attackExponent);
        var afterDefense = Noraneco.GameData.Utils.CalculateLevelParameter(1, afterLevelMax, evolve.defenseMin, evolve.defenseMax, evolve.defenseExponent);
        var afterSpCharge = Noraneco.GameData.Utils.CalculateLevelParameter(1, afterLevelMax, evolve.spChargeMin, evolve.spChargeMax, evolve.spChargeExponent);
        var afterCritical = Noraneco.GameData.Utils.CalculateLevelParameter(1, afterLevelMax, evolve.criticalMin, evolve.criticalMax, evolve.criticalExponent);

        SetParameter(lvValue, lvResultValue, lvArrow, character.level, afterLevel);
        // The int cast truncates each computed result before it is displayed.
        SetParameter(attackValue, attackResultValue, attackArrow, character.attack, (int)afterAttack);
        SetParameter(defenseValue, defenseResultValue, defenseArrow, character.defense, (int)afterDefense);
        SetParameter(hpValue, hpResultValue, hpArrow, character.hp, (int)afterHp);
        SetParameter(spChargeValue, spChargeResultValue, spChargeArrow, character.spCharge, (int)afterSpCharge);
        SetParameter(criticalValue, criticalResultValue, criticalArrow, character.critical, (int)afterCritical);
        SetParameter(costValue, costResultValue, costArrow, character.masterObject.cost, evolve.cost);

        //レアリティ描画
        SetRarity(rareStarBefore, character.masterObject.rarity);
        SetRarity(rareStarAfter, evolve.rarity);

        // Ok enables the button and shows the normal text. Each of the three shortage codes
        // disables the button and shows its own message in the negative color. Any other error
        // code disables the button and leaves description as it was.
        var errorCode = character.my.CanEvolve();
        if(errorCode == Noraneco.GameData.ErrorCode.Ok)
        {
            //進化できる
            this.evolve.Enable(false);
            var desc = Noraneco.Master.MasterText.Localize("ui_chara_evolution_confirm_description");
            description.text = desc;
        }
        else
        {
            //進化はできない
            this.evolve.Disable(false);
            if(errorCode == Noraneco.GameData.ErrorCode.MaterialShortage)
            {
                //素材不足
                var desc = Noraneco.Master.MasterText.Localize("ui_chara_evolution_confirm_material_sortage");
                description.text = desc;
                description.text = UIUtility.AddColorTag(description.text, UIUtility.NegativeColor);
            }
            else if(errorCode == Noraneco.GameData.ErrorCode.ScShortage)
            {
                //SC不足
                var scText = Noraneco.Master.MasterText.Localize("ui_chara_evolution_confirm_sc_sortage");
                var desc = string.Format(scText, Noraneco.Master.MasterText.Localize("sc_name"));
                description.text = desc;
                description.text = UIUtility.AddColorTag(description.text, UIUtility.NegativeColor);
            }
            else if(errorCode == Noraneco.GameData.ErrorCode.LevelShortage)
            {
                //合計ステータス不足
                var totalStatusEnhancementType = character.masterEnhancement;
                // The level shown is the sum of the five per-stat level maxima of the current
                // enhancement data. For maxima of 10, 10, 10, 5 and 5 the message gets 40.
                var totalStatusLevel =
                    totalStatusEnhancementType.attackLevelMax +
                    totalStatusEnhancementType.defenseLevelMax +
                    totalStatusEnhancementType.hpLevelMax +
                    totalStatusEnhancementType.spChargeLevelMax +
                    totalStatusEnhancementType.criticalLevelMax;
                var translatedText = Noraneco.Master.MasterText.Localize("ui_chara_evolution_confirm_level_sortage");
                var desc = string.Format(translatedText, totalStatusLevel);
                description.text = desc;
                description.text = UIUtility.AddColorTag(description.text, UIUtility.NegativeColor);
            }
        }
        attention.text = Noraneco.Master.MasterText.Localize("ui_chara_evolution_attention");

        //素材表示
        requireScValue.text = character.masterEnhancement.evolveSc.ToString("N0");
        possessionScValue.text = GameDataManager.Instance.player.sc.amount.ToString("N0");
        // Only the required amount is colored when the player cannot pay; the held amount stays
        // plain.
        if(character.masterEnhancement.evolveSc > GameDataManager.Instance.player.sc.amount)
        {
            requireScValue.text = UIUtility.AddColorTag(requireScValue.text, UIUtility.NegativeColor);
        }
        var index = 0;
        // This local named materials shadows the RectTransform field of the same name inside this
        // method.
        var materials = character.masterEnhancement.GetRequiredMaterialsToEvolve();
        foreach(var it in materials)
        {
            // Stops once every slot is filled, so materials past the slot count are not shown.
            if(index >= icons.Length)
            {
                break;
            }

            var itemId = it.Key;
            var itemQuantity = it.Value;
            // Entries with a non-positive id or quantity are skipped without using a slot. With
            // three slots and materials (101,2), (0,0), (102,5), slots 0 and 1 are filled and slot
            // 2 is hidden.
            if(itemId <= 0 || itemQuantity <= 0)
            {
                continue;
            }
            var icon = icons[index];
            icon.gameObject.SetActive(true);
            icon.icon.InitializeItemMode(itemId);
            var possessionItem = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(itemId);
            // Pairs the held quantity with the needed quantity, in the form produced by
            // GetQuantityFormatString.
            icon.quantity.text = UIUtility.GetQuantityFormatString(possessionItem.quantity, itemQuantity);
            ++index;
        }
        // Hides every slot not filled above, including slots shown by an earlier call.
        for(var i = index; i < icons.Length; ++i)
        {
            icons[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sizes the star strip to one large-star width per rarity step and keeps its height. At rarity
    /// 4 and a star width of 30, the image becomes 120 wide.
    /// </summary>
    private void SetRarity(UIImage image, int rarity)
    {
        var size = image.rectTransform.sizeDelta;
        size.x = rarity * CommonIconWidget.starSizeL.x;
        image.rectTransform.sizeDelta = size;
    }

    /// <summary>
    /// Writes the before and after values with group separators, so 12345 becomes "12,345".
    /// </summary>
    private void SetParameter(UIText text, UIText textAfter, UIImage arrow, int parameterBefore, int parameterAfter)
    {
        text.text = parameterBefore.ToString("N0");
        textAfter.text = parameterAfter.ToString("N0");
    }
}
}
