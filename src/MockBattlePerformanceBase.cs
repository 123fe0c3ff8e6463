/*
 * Base for scene components that preview a battle performance on its own. Start strips "_mock"
 * from the names of the Mock and Production objects and hides both. Init builds a main camera with
 * MapCamera and the OverallEffect prefab, picks Mock or Production by PlayMock, and makes sure it
 * has a Map.BattlePerformance. It then activates and initializes that object, feeds it
 * MockParameter and weather, and applies heat haze and the time-zone filter. Subclasses run Start
 * before Init so the chosen object is renamed first and then turned on.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
  public class MockBattlePerformanceBase : MonoBehaviour
  {
    public GameObject PrefabName;
    public GameObject Production;
    public GameObject Mock;

    public MockBattlePerformanceParam MockParameter;
    public bool PlayMock;
    public int weather = 1;
    public int heatHaze = 0;
    public int timeZone = 0;

    /// <summary>
    /// Filled by Init; subclasses create actors through it afterwards.
    /// </summary>
    protected Map.BattlePerformance battlePerformance;

    public virtual void Start()
    {
      if (Mock != null)
      {
        // For example, "Stage_mock" becomes "Stage".
        Mock.name = Mock.name.Replace("_mock", string.Empty);
        Mock.SetActive(false);
      }

      if (Production != null)
      {
        Production.name = Production.name.Replace("_mock", string.Empty);
        Production.SetActive(false);
      }
    }

    public void Init()
    {
      NoranecoSoundEngine.GetInstance().Init(true);

      var camObj = new GameObject("MainCamera");
      // The tag lets Camera.main, used just below, find this camera.
      camObj.tag = "MainCamera";
      camObj.AddComponent<Camera>();
      AudioListener al = camObj.AddComponent<AudioListener>();
      var mapCam = camObj.AddComponent<MapCamera>();
      Camera.main.nearClipPlane = 1f;
      Camera.main.farClipPlane = 1280f;
      Camera.main.fieldOfView = 20;
      Camera.main.useOcclusionCulling = false; // iOS7対応(Occlusion Cullingを使用した場合真っ白になる)
      var mapEffectPref = (GameObject)Resources.Load("MapEngine/OverallEffect");
      var mapEffect = (GameObject)Instantiate(mapEffectPref);
      mapEffect.name = mapEffect.name.Replace("(Clone)", string.Empty);
      // Parented to the camera so the effect moves with it.
      mapEffect.transform.SetParent(camObj.transform);
      Map.OverallEffect.SharedInstance().Refresh();
      mapCam.UseCapturedTexture();
      // The chosen object must be assigned, because GetComponent is called on it next.
      var usePrefab = PlayMock ? this.Mock : this.Production;
      battlePerformance = usePrefab.GetComponent<Map.BattlePerformance>();
      if (battlePerformance == null)
      {
        // Lets a plain object be used when it has no BattlePerformance yet.
        battlePerformance = usePrefab.AddComponent<Map.BattlePerformance>();
      }
      battlePerformance.gameObject.SetActive(true);
      battlePerformance.Init(true, null, null, false);
      battlePerformance.FetchMockParameter(MockParameter, weather);

      // Applied after the performance is set up and the effect has been refreshed.
      Map.OverallEffect.SharedInstance().SetHeatHaze(heatHaze);
      Map.OverallEffect.SharedInstance().ChangeFilter(timeZone);
    }

  }
}
