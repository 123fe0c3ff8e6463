/*
 * Base frame of a large modal window that plays show and hide animations and keeps a flag telling
 * whether one of them is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowLWindowBaseWidget : Widget
{
    public UIImage baseBg;
    public UIImage black;
    /// <summary>
    /// Set when either animation starts and cleared only by OnFinishAnimation.
    /// </summary>
    public bool isDurationTraisition = false;

    public void OnEntryAnimation()
    {
        isDurationTraisition = true;
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        isDurationTraisition = true;
        GetComponent<Animator>().Play("HideStart");
    }

    public void OnFinishAnimation()
    {
        isDurationTraisition = false;
    }
}
}
