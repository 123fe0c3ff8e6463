/*
 * Base UI behaviour holding a view controller and widget reference.
 */
using Jalsato.Service.Common;
using UnityEngine.EventSystems;

namespace Jalsato.Service.Common
{
  public class Element : UIBehaviour
  {
    public ViewController controller;
    public Widget widget;
  }
}
