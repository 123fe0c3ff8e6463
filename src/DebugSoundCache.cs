/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using LitJson;

namespace Jalsato.Service.Noraneco
{
  public class DebugSoundCache : MonoBehaviour
  {
  }
}
