/*
 * Names the content of the XS-size modal window, which here is only a reward confirm.
 */
namespace Jalsato.Service.Noraneco {
    public enum ModalWindowXSType {
        RewardConfirm,
    }
}
