/*
 * A single debug window for tuning the map camera's angle, zoom, field of view and a battle test
 * offset. SharedInstance loads the window prefab from Resources and places it under the UI
 * container; DestroyInstance destroys it and clears the static, so the next call builds a new one.
 * Init copies the current camera values into the sliders and turns on Update, which copies the
 * slider values into the labels every frame. Each plus or minus handler steps a value by a fixed
 * amount, then reads the result back into its slider.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
  public class MapCameraConfig : MonoBehaviour
  {
    /// <summary>
    /// The window's root object, kept so DestroyInstance removes the whole window.
    /// </summary>
    GameObject obj;

    static MapCameraConfig instance;
    public Slider  AngleSlider;
    public Text    AngleText;
    public Slider  ZoomSlider;
    public Text    ZoomText;
    public Slider  PersSlider;
    public Text    PersText;
    public Slider  OffsetSlider;
    public Text    OffsetText;

    /// <summary>
    /// Step sizes for one press of each plus or minus handler.
    /// </summary>
    const float CONFIG_TEST_ANGLE = 1f;
    const float CONFIG_TEST_ZOOM = 0.05f;
    const float CONFIG_TEST_PERS = 1f;
    const float CONFIG_TEST_OFFSET = 0.05f;

    const float MIN_TEST_ANGLE = 5f;
    const float MAX_TEST_ANGLE = 85f;
    const float MIN_TEST_ZOOM = 0.5f;
    const float MAX_TEST_ZOOM = 2.5f;
    /// <summary>
    /// Bounds that the offset handlers check before stepping.
    /// </summary>
    const float MIN_TEST_OFFSET = -5f;
    const float MAX_TEST_OFFSET = 5f;

    bool isInit = false;

    public static MapCameraConfig SharedInstance()
    {
      if (instance == null)
      {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/DevUI/MapCameraConfigWindow");
        var obj = (GameObject)Instantiate(prefab);
        instance = obj.GetComponent<MapCameraConfig>();
        // Strips "(Clone)" so the object keeps the prefab's name.
        obj.name = obj.name.Replace("(Clone)", string.Empty);
        // false keeps the prefab's local layout instead of its world position.
        obj.transform.SetParent(UIManager.instance.Container, false);
        instance.obj = obj;
      }
      return instance;
    }

    /// <summary>
    /// マップカメラ設定 UI が生成されているかどうか
    /// </summary>
    public static bool IsExist()
    {
      return (instance != null);
    }

    /// <summary>
    /// インスタンスの破棄
    /// </summary>
    public static void DestroyInstance()
    {
      if (instance != null)
      {
        Destroy(instance.obj);
        instance = null;
      }
    }

    public void Init()
    {
      AngleSlider.value = Camera.main.transform.eulerAngles.x;
      ZoomSlider.value = MapCamera.Instance.GetZoom();
      OffsetSlider.value = BattleEngine.OffsetTestPosition;
      PersSlider.value = Camera.main.fieldOfView;
      isInit = true;
    }

    void Update()
    {
      // Labels are left alone until Init has filled the sliders.
      if (!isInit) { return; }
      AngleText.text = AngleSlider.value.ToString();
      ZoomText.text = ZoomSlider.value.ToString();
      OffsetText.text = OffsetSlider.value.ToString();
      PersText.text = PersSlider.value.ToString();
    }

    public void OnAnglePlus()
    {
      // The bound is tested before stepping, so from 84.5 one press gives 85.5; the check stops
      // further presses rather than clamping.
      if (Camera.main.transform.eulerAngles.x < 85)
      {
        MapCamera.Instance.AdjustAngleOfView(CONFIG_TEST_ANGLE);
        AngleSlider.value = Camera.main.transform.eulerAngles.x;
      }
    }

    public void OnAngleMinus()
    {
      if (Camera.main.transform.eulerAngles.x > 5)
      {
        MapCamera.Instance.AdjustAngleOfView(-CONFIG_TEST_ANGLE);
        AngleSlider.value = Camera.main.transform.eulerAngles.x;
      }
    }

    public void OnZoomPlus()
    {
      // No bound is checked here, unlike angle, field of view and offset.
      MapCamera.Instance.Zoom(CONFIG_TEST_ZOOM);
      ZoomSlider.value = MapCamera.Instance.GetZoom();
    }

    public void OnZoomMinus()
    {
      MapCamera.Instance.Zoom(-CONFIG_TEST_ZOOM);
      ZoomSlider.value = MapCamera.Instance.GetZoom();
    }

    public void OnPersPlus()
    {
      // Same check-then-step rule as the angle, within 1 to 100.
      if (Camera.main.fieldOfView < 100)
      {
        MapCamera.Instance.AddFieldOfView(CONFIG_TEST_PERS);
        PersSlider.value = Camera.main.fieldOfView;
      }
    }

    public void OnPersMinus()
    {
      if (Camera.main.fieldOfView > 1)
      {
        MapCamera.Instance.AddFieldOfView(-CONFIG_TEST_PERS);
        PersSlider.value = Camera.main.fieldOfView;
      }
    }

    public void OnOffsetPlus()
    {
      // From 4.98, one press gives 5.03; repeated 0.05 float steps can also drift slightly from
      // exact values.
      if (BattleEngine.OffsetTestPosition < MAX_TEST_OFFSET)
      {
        BattleEngine.OffsetTestPosition += CONFIG_TEST_OFFSET;
        OffsetSlider.value = BattleEngine.OffsetTestPosition;
      }
    }

    public void OnOffsetMinus()
    {
      if (BattleEngine.OffsetTestPosition > MIN_TEST_OFFSET)
      {
        BattleEngine.OffsetTestPosition -= CONFIG_TEST_OFFSET;
        OffsetSlider.value = BattleEngine.OffsetTestPosition;
      }
    }

  }
}
