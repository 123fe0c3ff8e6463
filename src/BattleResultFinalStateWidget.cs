/*
 * Holds serialized references to a background and separate win and lose views.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  public class BattleResultFinalStateWidget : Widget
  {
    public UIImage circleBackground;
    public RectTransform win;
    public RectTransform lose;
  }
}
