/*
 * Names the content of the M-size modal window, such as upgrade and evolution confirms, skill
 * details, profile, usage history and terms.
 */
namespace Jalsato.Service.Noraneco {
    public enum ModalWindowMType {
        WeaponUpgradeConfirm,
        SkillDetail,
        WeaponSkillDetail,
        WeaponElolveConfirm,
        CharaEvolutionConfirm,
        Profile,
        HcUsageHistory,
        SkillAdded,
        SkillUpgradeResult,
        UpperLimitAlertMinor,
        Tips,
        HcBoxReceive,
        DataInheritingSettingConfirm,
        Terms,
    }
}
