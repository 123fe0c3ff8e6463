/*
 * Holds the references of a modal window that confirms the data inheriting setting, showing an ID
 * with its label, a description and notes, and plays its show and hide animations by state name.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMDataInheritingSettingConfirmWidget : Widget
{
    public CommonButtonWidget ok;
    public UIImage footerLine;
    public UIText attention;
    public UIImage inheritingIdBg;
    public UIText inheritingIdValue;
    public UIText inheritingIdLabel;
    public UIText description;

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }
}
}
