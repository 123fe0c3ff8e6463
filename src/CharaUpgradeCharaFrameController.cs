/*
 * Declares a view controller that adds nothing to its base.
 */
namespace Jalsato.Service.Noraneco
{
    public class CharaUpgradeCharaFrameController : NoranecoViewController
    {
    }
}
