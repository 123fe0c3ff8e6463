/*
 * Holds scene references for the team edit screen's bottom bar: back and decide buttons and a
 * description text.
 */
namespace Jalsato.Service.Noraneco
{
using Jalsato.Service.Common;
using UnityEngine;

public class ExpeditionTeamEditBottomWidget : Widget
{
    public CommonButtonWidget back;
    public CommonButtonWidget decide;
    public UIText descriptionValue;
    public RectTransform description;
}

}
