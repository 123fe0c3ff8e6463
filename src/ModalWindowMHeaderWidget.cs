/*
 * Holds the header parts of a medium modal window (its background, close button and title) and
 * plays its show and hide animations.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowMHeaderWidget : Widget
{
    public UIImage headerBg;
    public CommonButtonWidget close;
    public UIText title;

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
