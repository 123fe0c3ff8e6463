/*
 * Names the content of the Full-size modal window: a skill upgrade confirm or its result.
 */
namespace Jalsato.Service.Noraneco {
    public enum ModalWindowFullType {
        SkillUpgradeConfirm,
        SkillUpgradeResult,
    }
}
