/*
 * Holds scene references for a gacha character view with a 2D image and a 2D/3D switch.
 */
namespace Jalsato.Service.Noraneco
{

using Jalsato.Service.Common;

public class GachaCharacterWidget : Widget
{
    public UIImage chara2d;
    public UIText switchValue;
    public UIButton switch2d3d;
}

}
