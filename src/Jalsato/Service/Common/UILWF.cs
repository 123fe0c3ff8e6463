/*
 * Plays an LWF animation named by lwfName inside the UI, rendered through UI vertices. Start waits
 * for AssetLoader, requests the animation's bundle, and waits until all assets are ready. It then
 * passes LWF loader callbacks that read data and textures out of that bundle.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Jalsato.Service.Common
{
  public class UILWF : LWFObject
  {
    [SerializeField]
    public bool isBlockRaycast;
    public ViewController controller;
    public Widget widget;

    public string lwfName;

    public UILWF()
    {
      this.UseUIVertexRenderer();
    }

    protected IEnumerator Start()
    {
      if (string.IsNullOrEmpty(lwfName))
        yield break;

      while (!AssetLoader.initialized)
      {
        yield return null;
      }

      AssetLoader.LoadAssets(new string[]{"lwf/" + lwfName + ".unity3d"});

      while (!AssetLoader.allAssetsReady)
      {
        yield return null;
      }

      // Each loader splits a path into bundle and asset by directory and file name: "lwf/foo/foo"
      // reads asset "foo" from "lwf/foo.unity3d". Data is copied out as bytes and its asset
      // unloaded; textures stay loaded.
      Load("lwf/" + lwfName + "/" + lwfName, null, string.Empty, 0.0f, 1f, 0, null, null, true, false, null, null, null, (path) => {
          string assetBundlePath = Path.GetDirectoryName(path) + ".unity3d";
          string assetName = Path.GetFileName(path);
          var textAsset = AssetLoader.GetLoadedAsset<TextAsset>(assetBundlePath, assetName);
          if (textAsset == null)
          {
            Debug.LogError("UILWF: cannot load " + path);
            return null;
          }
          AssetLoader.UnloadAsset(assetBundlePath, assetName);
          return textAsset.bytes;
        }, (path) => {
          string assetBundlePath = Path.GetDirectoryName(path) + ".unity3d";
          string assetName = Path.GetFileName(path);
          var textureAsset = AssetLoader.GetLoadedAsset<Texture2D>(assetBundlePath, assetName);
          if (textureAsset == null)
          {
            Debug.LogError("UILWF: cannot load " + path);
            return null;
          }
          return textureAsset;
        }, (texture) => {}
      ,"LWF");
      // 最初の一回だけWidthにフィットさせる
      RectTransform parentRect = gameObject.transform as RectTransform;
      // The rect width is truncated to an int, so 320.7 becomes 320.
      FitForWidth((int)parentRect.rect.width);
    }
  }
}
