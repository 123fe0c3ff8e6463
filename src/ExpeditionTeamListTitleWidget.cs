/*
 * Holds scene references for the team list title bar.
 */
namespace Jalsato.Service.Noraneco
{
using Jalsato.Service.Common;

public class ExpeditionTeamListTitleWidget : Widget
{
    public UIImage titleBg;
    public UIText titleVaule;
    public UIImage titleIcon;
}

}
