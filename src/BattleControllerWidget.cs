/*
 * Holds the background and centre images of the battle controller, with no logic of its own.
 */
namespace Jalsato.Service.Noraneco
{
    public class BattleControllerWidget : Common.Widget
    {
        public Common.UIImage controllerBg;
        public Common.UIImage controllerCenter;
    }
}
