/*
 * Text whose raycast hit test returns isBlockRaycast, so it catches pointer events only when that
 * flag is set.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Common
{
  public class UIText : Text,ICanvasRaycastFilter
  {
    [SerializeField]
    public ViewController controller;
    public Widget widget;
    public bool isBlockRaycast;

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
      if (isBlockRaycast)
      {
        return true;
      }
      return false;
    }
  }
}
