/*
 * Holds scene references for the team edit frame: the selected-lord count, its frame lines, and
 * the status and skill toggle buttons with their labels.
 */
namespace Jalsato.Service.Noraneco
{
using Jalsato.Service.Common;
using UnityEngine;

public class ExpeditionTeamEditFrameWidget : Widget
{
    public UIText selectLordValue;
    public UIText selectLordLabel;
    public RectTransform selectLordNum;
    public UIImage lineUnder;
    public UIImage frameBg;
    public UIImage lineRight;
    public UIImage lineCenter;
    public UIImage lineLeft;
    public UIText onSkillLabel;
    public UIImage onSkill;
    public UIText switchSkillLabel;
    public UIButton switchSkill;
    public UIText onStatusLabel;
    public UIImage onStatus;
    public UIText switchStatusLabel;
    public UIButton switchStatus;
    public RectTransform switchButton;
}

}
