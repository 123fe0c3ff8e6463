/*
 * Names the content of the S-size modal window. It covers small confirms, text and icon messages,
 * name, comment and birthday input, limit break steps, and minor and upper-limit alerts.
 */
namespace Jalsato.Service.Noraneco {
    public enum ModalWindowSType {
        GachaConfirm,
        ItemDetail,
        BattlePauseMenu,
        TextOnly,
        HcUsecConfirm,
        SortManu,
        IconAndText,
        DataDownload,
        PlayerNameInput,
        PlayerCommentInput,
        CharaStatusDetail,
        Support,
        ExpeditionRestartTimeLeft,
        ExpeditionFirstDeckConfirm,
        FirstClearBonus,
        BirthdayConfirm, 
        BirthdayInput,
        MinorAlert,
        UpperLimitAlertAdult,
        GuildMasterMenu,
        LimitBreakSelect,
        LimitBreakConfirm,
        MaterialNotEnough,
        WeaponSaleResult,
        PurchaseConfirm,
    }
}
