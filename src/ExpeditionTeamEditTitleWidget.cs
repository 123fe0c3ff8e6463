/*
 * Holds scene references for the team edit title bar.
 */
namespace Jalsato.Service.Noraneco
{
using Jalsato.Service.Common;

public class ExpeditionTeamEditTitleWidget : Widget
{
    public UIImage titleBg;
    public UIText titleVaule;
    public UIImage titleIcon;
}

}
