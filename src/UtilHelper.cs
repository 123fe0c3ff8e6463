/*
 * Debug helper. Create adds one UtilHelper object found by name. Update acts once on each flag set
 * in the inspector, showing a toast and then forcing garbage collection or unloading unused
 * assets.
 */
using UnityEngine;
using System;

namespace Jalsato.Service.Noraneco
{
  public class UtilHelper : MonoBehaviour
  {
    static string GameObjectName = "UtilHelper";

    public bool DoGC = false;
    public bool DoUnloadUnusedAssets = false;

    public static void Create()
    {
      // GameObject.Find only sees active objects, so an existing helper that is inactive is not
      // detected.
      var o = UnityEngine.GameObject.Find(GameObjectName);
      if(o == null)
      {
        o = new GameObject(GameObjectName);
        o.AddComponent<UtilHelper>();
      }
    }

    void Update()
    {
      if(DoGC)
      {
        // The flag is cleared first, so each toggle triggers exactly one run.
        DoGC = false;
        Toast.SharedInstance().PopupMessage("Do GC");
        for (int i = 0; i < 9; ++i)
        {
          System.GC.Collect();
        }
      }

      if(DoUnloadUnusedAssets)
      {
        DoUnloadUnusedAssets = false;
        Toast.SharedInstance().PopupMessage("Do UnloadUnusedAssets");
        Resources.UnloadUnusedAssets();
      }
    }
  }
}
