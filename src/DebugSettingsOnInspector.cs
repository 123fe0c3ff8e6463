/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  public class DebugSettingsOnInspector : MonoBehaviour
  {
  }
}
