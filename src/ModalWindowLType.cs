/*
 * Names the content of the L-size modal window, which spans confirm dialogs, item and mission
 * lists, guild screens and the data inheriting steps.
 */
namespace Jalsato.Service.Noraneco {
    public enum ModalWindowLType {
        /// <summary>
        /// Values count up from 0 in the order declared, so inserting a member shifts the number of
        /// every member after it.
        /// </summary>
        WeaponSaleConfirm,
        ExpeditionDeckAddConfirm,
        CharaChangeConfirm,
        ChangeEquipmentConfirm,
        ChangeEquipmentConflictConfirm,
        CharaUpgradeConfirm,
        SkillUpgradeConfirm,
        ItemList,
        MissionList,
        Option,
        PresentBox,
        WebView,
        Friend,
        GuildSearch,
        GuildMemberEdit,
        GuildMember,
        GuildOption,
        GuildApprovalPending,
        GuildBattleReward,
        HcBoxSale,
        Tips,
        HomeMenu,
        Warning,
        DataInheriting,
        DataInheritingSetting,
        DataInheritingExecution,
        DataInheritingExecutionConfirm,
        ReviewReminder,
    }
}
