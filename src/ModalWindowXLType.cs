/*
 * Names the content of the XL-size modal window: deck and weapon change confirms, the tutorial and
 * sort.
 */
namespace Jalsato.Service.Noraneco {
    public enum ModalWindowXLType {
        CharaChangeConfirm, 
        Tutorial,
        ExpeditionDeckChangeConfirm, 
        ExpeditionWeaponChangeConfirm,
        ExpeditionWeaponChangeConflictConfirm,
        Sort,
    }
}
