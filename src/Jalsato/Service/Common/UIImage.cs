/*
 * Shows a UI sprite named by a namespace path and an image name, taken from Resources, a shared
 * resource atlas, or asset bundles chosen by the namespace. Initialize picks the load mode and
 * either assigns the sprite at once or asks AssetLoader. AssetLoader answers through SetSprite,
 * which checks the name against imageName before showing it. Start waits for AssetLoader, then
 * calls Initialize with the serialized path and name. The WithLoading variant hooks UpdateLoading
 * to the scene manager's loading event to spin a loading image until a sprite arrives.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Jalsato.Service.Common
{
	public class UIImage : UnityEngine.UI.Image,
    Noraneco.IUIImageBase
	{
    [SerializeField]
		public ViewController controller;
    public Widget widget;

    public string imageName;
    public string imagePath;
    bool useLoadEvent;
    public UIImage loading;
    public ImageLoadMode loadMode;

    Action onFinishCallback;
    private static Sprite dummy;

    /// <summary>
    /// Namespaces, compared in lower case, for which Initialize returns without loading anything or
    /// storing the callback.
    /// </summary>
    private readonly List<string> loadFromResourceList = new List<string>() 
    { "uiimage/loading", "uiimage/temp", "uiimage/title" };

    private string useAssetName;
    private string useAsstBundleName;

    /// <summary>
    /// Shared by every instance: built on the first resource atlas lookup and reused afterwards,
    /// even for a different path.
    /// </summary>
    public static Dictionary<string, Sprite> commonSprite;
    static Dictionary<string, Sprite[]> sprites;

    /// <summary>
    /// True only when every character is 0-9, a-f or A-F; an empty array gives true.
    /// </summary>
    static bool IsHex(char[] chars)
    {
        foreach (char c in chars)
        {
            bool isHex = ((c >= '0' && c <= '9') ||
                          (c >= 'a' && c <= 'f') ||
                          (c >= 'A' && c <= 'F'));
 
            if (!isHex)
            {
                return false;
            }
        }
        return true;
    }

    protected override void OnDestroy()
    {
      // Remove the handler so the scene manager stops calling UpdateLoading on this destroyed
      // image.
      if (useLoadEvent)
      {
        GameSceneManager.Instance.loadingEvent -= UpdateLoading;
        useLoadEvent = false;
      }

      UnrefAsset();
      base.OnDestroy();
    }

    public void SetImageName(string name)
    {
      imageName = name;
    }

    public void SetImageName(string path,string name)
    {
      imageName = name;
      imagePath = path;
    }

		public void Initialize(string imageNamespace, string assetName, Action onFinish = null)
		{
      if (string.IsNullOrEmpty(imageNamespace))
        return;

      // These returns happen before the names or callback are stored, so imageName and imagePath
      // keep their old values.
      if (loadFromResourceList.Contains(imageNamespace.ToLower()))
        return;

      // Matching is exact after lower-casing: "UIImage/Battle" selects the bundle atlas, while
      // "UIImage/Battle/x" falls through to a plain bundle.
      if (imageNamespace.ToLower().Equals("uiimage/battle"))
        this.loadMode = ImageLoadMode.LoadFromAssetBundleAtlas;
      else if (imageNamespace.ToLower().Equals("uiimage/common"))
        this.loadMode = ImageLoadMode.LoadFromResourceAtlas;
      else
        this.loadMode = ImageLoadMode.LoadFromAssetBundle;

      // A null onFinish keeps any callback stored earlier rather than clearing it.
      if (onFinish != null)
        this.onFinishCallback = onFinish;

      imageName = assetName;
      imagePath = imageNamespace;

      if (imageName == string.Empty || imageName == null)
        return;

      switch (this.loadMode)
      {
        case ImageLoadMode.LoadFromAssetBundleAtlas:
          LoadImageFromAssetBundleAtlas(Path.GetFileName(imagePath), assetName);
          return;

        case ImageLoadMode.LoadFromAssetBundle:
          LoadImageFromAssetBundle(Path.GetFileName(imagePath).ToLower(), assetName);
          return;

        // When the name is missing from the atlas, the lookup starts a bundle load and returns
        // null, so the sprite arrives later through SetSprite.
        case ImageLoadMode.LoadFromResourceAtlas:
          Sprite sprite = LoadImageFromResourceAtlas(imagePath, imageName);

          if (sprite != null) {
            this.sprite = sprite;
            if (onFinishCallback != null)
              onFinishCallback();
          }

          return;

        case ImageLoadMode.LoadFromResource:
          SetSprite(Resources.Load<Sprite>(Path.Combine(imagePath, imageName)));

          return;
      }
		}

    public Sprite LoadImageFromResourceAtlas(string spritePath, string spriteName)
    {
      if (!spritePath.ToLower().Contains("uiimage/common"))
      {
        Debug.LogWarning("Atlasing of images other than common not supported for now");

        return null;
      }

      string localPath = spritePath.Replace("UIImage", "UIReservedImage");

      if (commonSprite == null)
      {
        Sprite[] allSprite = Resources.LoadAll<Sprite>(localPath);

        commonSprite = new Dictionary<string, Sprite>();

        for (int i = 0; i < allSprite.Length; i++) {
          // Keys drop the first character of each sprite name, so "_icon" is stored as "icon"; two
          // names equal after that would make Add throw.
          commonSprite.Add(allSprite[i].name.Substring(1), allSprite[i]);
        }
      }

      if (commonSprite.ContainsKey(spriteName))
        return commonSprite[spriteName];

      // Fallback: the same request goes to a bundle named after the last path segment, answered
      // through SetSprite.
      LoadImageFromAssetBundle(Path.GetFileName(spritePath).ToLower(), spriteName);

      return null;
    }

    public void LoadImageFromAssetBundle(string imageNamespace, string assetName)
    {
      if (imageNamespace == string.Empty || assetName == string.Empty)
        return;
      string uiImageAssetBundlePath = UIUtility.GetUIImageAssetBundlePath(Path.GetFileName(imageNamespace));
      AssetLoader.GetSprite(uiImageAssetBundlePath, assetName, new Action<Sprite>(this.SetSprite));
    }

    public void LoadImageFromAssetBundleAtlas(string imageNamespace, string assetName)
    {
      if (imageNamespace == string.Empty || assetName == string.Empty)
        return;

      string uiImageAtlasAssetBundlePath = UIUtility.GetUIImageAtlasAssetBundlePath(System.IO.Path.GetFileName(imageNamespace));

      AssetLoader.GetSpriteOfAtlas(uiImageAtlasAssetBundlePath, imageNamespace, assetName, new Action<Sprite>(this.SetSprite));
    }

    public void SetSprite(Sprite sp)
    {
      // A null answer leaves the current sprite, name and callback untouched.
      if (sp == null)
        return;

      var spriteName = ImageNameOf(sp);

      // The null test uses Unity's overloaded equality, so an answer arriving after this component
      // is destroyed is ignored.
      if (this != null && this.imageName == spriteName)
      {
        this.sprite = sp;
        if (onFinishCallback != null)
          onFinishCallback();
      }
      else if (this != null && (this.sprite == null || ImageNameOf(this.sprite) != this.imageName))
      {
        // When the name no longer matches the request, the dummy sprite is shown, but the finish
        // callback still runs. A late answer for an earlier name changes nothing once the sprite
        // for the current name is shown.
        if (dummy == null)
        {
          dummy = Resources.Load<Sprite>("dummy");
        }
        this.sprite = dummy;
        if (onFinishCallback != null)
          onFinishCallback();
      }
    }

    /// <summary>
    /// Names starting with an underscore lose leading and trailing underscores, so "_icon_" becomes
    /// "icon", while "icon_" stays unchanged.
    /// </summary>
    private static string ImageNameOf(Sprite sp)
    {
      var spriteName = sp.name;
      if (spriteName.StartsWith("_"))
      {
        spriteName = spriteName.Trim(new char[] { '_' });
      }
      return spriteName;
    }

    public void LoadAssetBundleImage(string assetName, string bundleName, Action onFinish = null)
    {
      // An existing imageName wins over assetName, so the request may be for a different asset
      // than the argument.
      if (string.IsNullOrEmpty(this.imageName))
        this.imageName = assetName;
      // onFinish runs after SetSprite, which may already have run the stored finish callback.
      AssetLoader.GetSprite(bundleName, this.imageName, (spr) => {
                SetSprite(spr);
                if (onFinish != null)
                    onFinish();
            });
      useAssetName = this.imageName;
      useAsstBundleName = bundleName;
    }

    public void LoadAssetBundleImageWithLoading(string assetName, string bundleName,UIImage loadingImage = null)
    {
      // Cleared first so that UpdateLoading, called right after the request, can tell whether the
      // sprite was delivered during the request itself.
      this.sprite = null;

      if (loadingImage != null)
        loading = loadingImage;

      LoadAssetBundleImage(assetName,bundleName);

      // With a null sprite this hides the image and shows the spinner; with a sprite already
      // delivered it shows the image, and the handler is never added.
      UpdateLoading();
      // まだ画像のダウンロードに成功していなかったらイベントに登録しておく
      if (this.sprite == null && !useLoadEvent)
      {
        GameSceneManager.Instance.loadingEvent += UpdateLoading;
        useLoadEvent = true;
      }
    }

    public void UnloadAssetBundleImage()
    {
      // Unloading needs both names recorded by LoadAssetBundleImage; the sprite reference is
      // cleared either way.
      if (!string.IsNullOrEmpty(useAsstBundleName)  && !string.IsNullOrEmpty(useAssetName))
        AssetLoader.UnloadSprite(useAsstBundleName,useAssetName);
      UnrefAsset();
    }

    public void Initialize(Action onFinish = null)
    {
      Initialize(imagePath, imageName,onFinish);
    }

    protected IEnumerator Start()
    {
      // 画像名が設定されているにもかかわらず
      // 最初に空いている画像が設定されている場合は
      // dummy画像を設定しておく。
      if (!string.IsNullOrEmpty(imageName) && this.sprite == null)
      {
        if (dummy == null)
        {
          dummy = Resources.Load<Sprite>("dummy");
        }
        this.sprite = dummy;
      }

      // Polls once per frame until AssetLoader is ready; only then can Initialize start loads.
      while (!AssetLoader.initialized)
      {
        yield return null;
      }

      Initialize(imagePath,imageName);
    }
    void UpdateLoading()
    {
      if (this.sprite == null)
      {
        this.enabled = false;
        if (loading == null)
          return;
        loading.enabled = true;
        // One full turn every 3 units of animationTimer: at 0.5 the angle is 60 and the z rotation
        // becomes -60, turning clockwise.
        float angle = (GameSceneManager.Instance.animationTimer % 360) * (360.0f / 3.0f);
        Vector3 loadingEuler = loading.transform.rotation.eulerAngles;
        loading.transform.rotation =   Quaternion.Euler(new Vector3(loadingEuler.x, loadingEuler.y, -angle));
      }
      else
      {
        if (loading != null)
          loading.enabled = false;
        this.enabled = true;
        // Once the sprite is present the handler removes itself, so the spinner stops being
        // updated.
        if (useLoadEvent)
        {
          GameSceneManager.Instance.loadingEvent -= UpdateLoading;
          useLoadEvent = false;
        }
      }
    }

    public void UnloadAssetBundleImage(string assetName,string bundleName)
    {
      if (string.IsNullOrEmpty(this.imageName))
        this.imageName = assetName;
      AssetLoader.UnloadSprite(bundleName,this.imageName);
    }

    public void UnrefAsset()
    {
      // Only the reference is dropped; nothing is unloaded from AssetLoader here.
      if (this.sprite != null)
      {
        this.sprite = null;
      }
    }
  }
}
