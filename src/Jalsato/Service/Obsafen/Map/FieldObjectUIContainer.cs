/*
 * Manages one scene-wide UI container that builds the on-field HP, SP and general gauges and the
 * popup texts from prefabs loaded through Resources, parents them under its layers and keeps their
 * sorting orders apart. CreateInstance must run first: it creates the three pools, instantiates
 * the container prefab once and calls Init, which sets up the UI camera and the temporary gauge
 * layer; GetInstance then returns the cached component. Each Create method instantiates a prefab,
 * strips the "(Clone)" suffix, resets its transform and returns the component through an out
 * parameter, or null if the prefab did not load. Counters for each category give every new gauge a
 * higher sorting order than the one created before it.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Obsafen.Map
{
	public sealed class FieldObjectUIContainer : MonoBehaviour
	{
		/// <summary>
		/// Drawing of all this UI hangs on this camera's enabled flag, which is all that ShowAll,
		/// HideAll and IsShown touch.
		/// </summary>
		public Camera UICamera;
		public Canvas UICanvas;

		public const float NEAR_DEPTH = 0f;
		public const float CLIPPING_DEPTH = 1000f;

		// 数字位置調整クラスのprefab名
		public Transform FlyNumberLayer;
		// テキスト位置調整クラスのprefab名
		public Transform FlyTextLayer;
		// 2Dゲージレイヤー（プール用）
		public Transform PooledGaugeLayer;
		// 2Dゲージレイヤー（一時描画用）
		public Transform temporaryGaugeLayer;

		// シングルトン
		static private FieldObjectUIContainer instance = null;

		// Prefab格納ディレクトリ
		public const string PREFAB_DIR = "Prefabs/FieldObjectUI/";

		// 数字表記Prefab名
		public const string FLY_NUMBER_ASSET_NAME = "FlyNumber";
		// 文字表記Prefab名
		public const string FLY_TEXT_ASSET_NAME_PREFIX = "FlyText";
		public const string DEBUG_FLY_TEXT_ASSET_NAME_PREFIX = "FlyTextDebug";

		// 飛び出すテキストのソートオーダーのオフセット
		private const int FLY_TEXT_SORT_ORDER_OFFSET = 2;
		// FlyTextの数
		private int flytextCount = 0;

		// HPゲージのソートオーダーのオフセット
		private const int HP_GAUGE_SORT_ORDER_OFFSET = 4;
		// HPゲージの数
		private int hpGaugePlayerCount = 0;
		/// <summary>
		/// Counts of HP gauges created so far, one per category. Each count times
		/// HP_GAUGE_SORT_ORDER_OFFSET is added to the next gauge's sorting order, and nothing in
		/// this class resets them.
		/// </summary>
		private int hpGaugeAllyCount = 0;
		private int hpGaugeEnemyCount = 0;
		private int hpGaugeBossCount = 0;
		private int hpGaugeHugeBossCount = 0;

		// SPゲージのソートオーダーのオフセット
		private const int SP_GAUGE_SORT_ORDER_OFFSET = 4;
		private int spGaugeCount = 0;

		// 汎用ゲージのソートオーダーのオフセット
		private const int GENERAL_GAUGE_SORT_ORDER_OFFSET = 4;
		// 汎用ゲージの数
		private int generalGaugeCount = 0;

		// 初期化
		static public void CreateInstance()
		{
			// The pools are asked to create themselves on every call, before the container check,
			// so calling CreateInstance again repeats these calls too.
			HpGaugePool.CreateInstance();
			FlyNumberPool.CreateInstance();
			FlyTextPool.CreateInstance();

			// Only the first call loads and instantiates the prefab. Later calls reuse the cached
			// instance but still run Init below.
			if (instance == null)
			{
				// InspectorでPrefabを指定してやる方法だと、NGUI等で動的に読み込まれた時に参照が消える可能性があるので、
				// 使用時に指定するような構造に変更
				GameObject fieldObjectUIContainerPrefab = (GameObject)Resources.Load(PREFAB_DIR + "FieldObjectUIContainer");
				GameObject obj = GameObject.Instantiate(fieldObjectUIContainerPrefab) as GameObject;
				// Strips Unity's "(Clone)" suffix so the object keeps the prefab's name, e.g.
				// "FieldObjectUIContainer(Clone)" becomes "FieldObjectUIContainer".
				obj.name = obj.name.Replace("(Clone)", string.Empty);
				instance = obj.GetComponent<FieldObjectUIContainer> ();
			}
			// Runs on every call, so it reapplies the camera settings, recreates the temporary
			// layer only if it is missing, and enables the container again.
			instance.Init();
		}
		// 参照
		static public FieldObjectUIContainer GetInstance()
		{
			// Null until CreateInstance has run, and null again after DestroyInstance.
			return instance;
		}

		// 使わなくなった
		static public void DestroyInstance()
		{
			// The pools are torn down even when no container instance exists.
			HpGaugePool.DestroyInstance();
			FlyNumberPool.DestroyInstance();
			FlyTextPool.DestroyInstance();

			if (instance != null)
			{
				// Clearing the field afterwards lets a later CreateInstance build a fresh
				// container.
				GameObject.Destroy(instance.gameObject);

				instance = null;
			}
		}

		static public void RefreshInstance()
		{
			// Does nothing when no container exists.
			if (instance != null)
			{
				instance.Refresh ();
			}
		}

		/// <summary>
		/// HP gauges of types that return true are parented under PooledGaugeLayer. All other types
		/// go under the temporary layer that Refresh rebuilds.
		/// </summary>
		static public bool IsUsingPooledHpGaugeType(FieldObjectUI.ObjectType type)
		{
			switch (type)
			{
				// オブジェクトプールで管理するキャラタイプ
				case FieldObjectUI.ObjectType.Other3DCharacter:
				case FieldObjectUI.ObjectType.StrongEnemy:
				case FieldObjectUI.ObjectType.Building:
				case FieldObjectUI.ObjectType.SmallBuilding:
				case FieldObjectUI.ObjectType.Soldier:
					return true;
			}

			return false;
		}

		static public GameObject GetHpGaugePrefab(FieldObjectUI.ObjectType type)
		{
			// The type picks a suffix appended to "HpGauge". For example, Boss gives
			// "HpGaugeEnemyM", while Player, Other and any unlisted type fall through to
			// "HpGaugeAllyS".
			string prefabName = "HpGauge";

			switch (type)
			{
				// 敵キャラ
				case FieldObjectUI.ObjectType.Other3DCharacter:
				case FieldObjectUI.ObjectType.StrongEnemy:
				case FieldObjectUI.ObjectType.Building:
				case FieldObjectUI.ObjectType.SmallBuilding:
				case FieldObjectUI.ObjectType.Soldier:
					prefabName += "EnemyS";
				break;

				// ボスキャラ
				case FieldObjectUI.ObjectType.Boss:
				case FieldObjectUI.ObjectType.SubBoss:
					prefabName += "EnemyM";
					break;
				// とってもでかいボスキャラ
				case FieldObjectUI.ObjectType.HugeBoss:
					prefabName += "EnemyL";
					break;

				case FieldObjectUI.ObjectType.Ally:
					prefabName += "AllyM";
					break;

				case FieldObjectUI.ObjectType.Player:
				case FieldObjectUI.ObjectType.Other:
				default:
					prefabName += "AllyS";
					break;
			}

			// The cast yields null when no GameObject asset of that name exists under PREFAB_DIR,
			// and the Create methods then make nothing.
			return Resources.Load(PREFAB_DIR + prefabName) as GameObject;
		}
		static public GameObject GetSpGaugePrefab(FieldObjectUI.ObjectType type)
		{
			string prefabName = "SpGauge";
			return Resources.Load(PREFAB_DIR + prefabName) as GameObject;
		}

		static public GameObject GetGeneralGaugePrefab(FieldObjectUI.ObjectType type)
		{
			string prefabName = "GeneralGauge";
			return Resources.Load(PREFAB_DIR + prefabName) as GameObject;
		}
		// 数字表記Prefab
		static public GameObject GetFlyNumberPrefab()
		{
			return Resources.Load(PREFAB_DIR + FLY_NUMBER_ASSET_NAME) as GameObject;
		}

		// 文字表記Prefab
		static public GameObject GetFlyTextPrefab()
		{
			return Resources.Load(PREFAB_DIR + FLY_TEXT_ASSET_NAME_PREFIX) as GameObject;
		}

		static public GameObject GetDebugFlyTextPrefab()
		{
			return Resources.Load(PREFAB_DIR + DEBUG_FLY_TEXT_ASSET_NAME_PREFIX) as GameObject;
		}

		// HPゲージPrefab生成
		public void CreateHpGauge(out FieldHpGauge gauge , FieldObjectUI.ObjectType type )
		{
			CreateHpGauge(out gauge, GetHpGaugePrefab(type), type);
		}
		// HPゲージPrefab生成
		public void CreateHpGauge(out FieldHpGauge gauge, GameObject prefab , FieldObjectUI.ObjectType type)
		{
			// The out parameter is set to null first, so callers get null when the prefab is
			// missing.
			gauge = null;
			if (prefab == null)
			{
				return;
			}
			GameObject gaugeObj = GameObject.Instantiate(prefab) as GameObject;
			gaugeObj.name = gaugeObj.name.Replace("(Clone)", string.Empty);
			if (IsUsingPooledHpGaugeType(type))
			{
				gaugeObj.transform.SetParent(PooledGaugeLayer);
			}
			else
			{
				gaugeObj.transform.SetParent(temporaryGaugeLayer);
			}
			gaugeObj.transform.localPosition = Vector3.zero;
			gaugeObj.transform.localRotation = Quaternion.identity;
			gaugeObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);// 等倍表示
			gauge = (FieldHpGauge)gaugeObj.GetComponent<FieldHpGauge>();

			// Each category keeps its own counter, so gauges stack by creation order within their
			// category. For example, the third enemy-type gauge gets 2 * 4 = 8 added. Boss and
			// SubBoss share one counter, and Other gets no offset because it has no case here.
			switch (type)
			{
				case FieldObjectUI.ObjectType.Other3DCharacter:
				case FieldObjectUI.ObjectType.StrongEnemy:
				case FieldObjectUI.ObjectType.Building:
				case FieldObjectUI.ObjectType.SmallBuilding:
				case FieldObjectUI.ObjectType.Soldier:
					gauge.AddSortingOrder(hpGaugeEnemyCount * HP_GAUGE_SORT_ORDER_OFFSET);
					++hpGaugeEnemyCount;
					break;

				case FieldObjectUI.ObjectType.Boss:
				case FieldObjectUI.ObjectType.SubBoss:
					gauge.AddSortingOrder(hpGaugeBossCount * HP_GAUGE_SORT_ORDER_OFFSET);
					++hpGaugeBossCount;
					break;
				case FieldObjectUI.ObjectType.HugeBoss:
					gauge.AddSortingOrder(hpGaugeHugeBossCount * HP_GAUGE_SORT_ORDER_OFFSET);
					++hpGaugeHugeBossCount;
					break;
				case FieldObjectUI.ObjectType.Ally:
					gauge.AddSortingOrder(hpGaugeAllyCount * HP_GAUGE_SORT_ORDER_OFFSET);
					++hpGaugeAllyCount;
					break;
				case FieldObjectUI.ObjectType.Player:
					gauge.AddSortingOrder(hpGaugePlayerCount * HP_GAUGE_SORT_ORDER_OFFSET);
					++hpGaugePlayerCount;
					break;
			}
		
		}

		// SPゲージPrefab生成
		public void CreateSpGauge(out FieldSpGauge gauge , FieldObjectUI.ObjectType type )
		{
			CreateSpGauge(out gauge, GetSpGaugePrefab(type), type);
		}

		private void CreateSpGauge(out FieldSpGauge gauge, GameObject prefab, FieldObjectUI.ObjectType type)
		{
			gauge = null;
			if (prefab == null)
			{
				return;
			}
			GameObject gaugeObj = GameObject.Instantiate(prefab) as GameObject;
			gaugeObj.name = gaugeObj.name.Replace("(Clone)", string.Empty);
			// SP gauges always go under the temporary layer, so Refresh destroys them along with
			// it.
			gaugeObj.transform.SetParent(temporaryGaugeLayer);
			gaugeObj.transform.localPosition = Vector3.zero;
			gaugeObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);// 等倍表示
			gaugeObj.transform.localRotation = Quaternion.identity;
			gauge = (FieldSpGauge)gaugeObj.GetComponent<FieldSpGauge>();

			// The first SP gauge gets +0, the second +4, the third +8, and so on.
			gauge.AddSortingOrder(spGaugeCount * SP_GAUGE_SORT_ORDER_OFFSET);
			++spGaugeCount;
		}

		// 汎用ゲージPrefab生成
		public void CreateGeneralGauge(out FieldGeneralGauge gauge, FieldObjectUI.ObjectType type)
		{
			CreateGeneralGauge(out gauge, GetGeneralGaugePrefab(type), type);
		}

		private void CreateGeneralGauge(out FieldGeneralGauge gauge, GameObject prefab, FieldObjectUI.ObjectType type)
		{
			gauge = null;
			if (prefab == null)
			{
				return;
			}
			GameObject gaugeObj = GameObject.Instantiate(prefab) as GameObject;
			gaugeObj.name = gaugeObj.name.Replace("(Clone)", string.Empty);
			// Like SP gauges, general gauges go under the temporary layer and keep their own sort
			// counter.
			gaugeObj.transform.SetParent(temporaryGaugeLayer);
			gaugeObj.transform.localPosition = Vector3.zero;
			gaugeObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);// 等倍表示
			gaugeObj.transform.localRotation = Quaternion.identity;
			gauge = (FieldGeneralGauge)gaugeObj.GetComponent<FieldGeneralGauge>();

			gauge.AddSortingOrder(generalGaugeCount * GENERAL_GAUGE_SORT_ORDER_OFFSET);
			++generalGaugeCount;
		}

		// 飛び出すテキストのPrefab生成
		public void CreateFlyText(out FlyText flyText)
		{
			CreateFlyText(out flyText, GetFlyTextPrefab());
		}

		// 飛び出すテキストのPrefab生成
		public void CreateFlyText(out FlyText flyText, GameObject prefab)
		{
			flyText = null;
			if (prefab == null)
			{
				return;
			}
			GameObject textObj = GameObject.Instantiate(prefab) as GameObject;
			textObj.name = textObj.name.Replace("(Clone)", string.Empty);
			// Texts go under FlyTextLayer at unit scale, unlike the gauges, which are set to half
			// scale.
			textObj.transform.SetParent(FlyTextLayer);
			textObj.transform.localPosition = Vector3.zero;
			textObj.transform.localRotation = Quaternion.identity;
			textObj.transform.localScale = Vector3.one;
			flyText = textObj.GetComponent<FlyText>();

			flytextCount++;
		}

		// 初期化
		public void Init()
		{
			// Gives the UI camera a clip range of 0 to 1000 and places the canvas at distance 500,
			// inside that range.
			UICamera.nearClipPlane = NEAR_DEPTH;
			UICamera.farClipPlane = CLIPPING_DEPTH;
			UICanvas.planeDistance = 500;

			// Runs after the camera setup because the new layer is parented to UICamera's
			// transform.
			CreateTemporaryGaugeLayer();

			Enable();
		}

		// 一時表示用ゲージレイヤー生成
		private void CreateTemporaryGaugeLayer()
		{
			// This guard keeps repeated Init calls from creating duplicate layers.
			if (temporaryGaugeLayer == null)
			{
				GameObject obj = new GameObject("TemporaryGaugeLayer");
				temporaryGaugeLayer = obj.transform;
				// Children of this layer follow the UI camera with zero local offset, no rotation
				// and unit scale.
				temporaryGaugeLayer.SetParent(UICamera.transform);
				temporaryGaugeLayer.localPosition = Vector3.zero;
				temporaryGaugeLayer.localRotation = Quaternion.identity;
				temporaryGaugeLayer.localScale = Vector3.one;
			}
		}

		// 一時表示用ゲージレイヤー破棄
		private void DestroyTemporaryGaugeLayer()
		{
			if (temporaryGaugeLayer != null)
			{
				GameObject.Destroy(temporaryGaugeLayer.gameObject);
				// The field is cleared at once so that CreateTemporaryGaugeLayer builds a new
				// layer in the same call, even though Unity removes the old object only at the end
				// of the frame.
				temporaryGaugeLayer = null;
			}
		}

		//表示状態取得
		public bool IsShown()
		{
			return UICamera.enabled;
		}
		//全表示
		public void ShowAll()
		{
			UICamera.enabled = true;
		}
		//全非表示
		public void HideAll()
		{
			UICamera.enabled = false;
		}
		//有効化
		public void Enable()
		{
			// Activates the object before enabling the camera. Disable reverses this order.
			gameObject.SetActive(true);
			ShowAll();
		}
		//無効化
		public void Disable()
		{
			HideAll();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Rebuilds the temporary layer, which destroys every gauge parented to it. It then leaves
		/// the container disabled until Enable or CreateInstance runs again. The sort counters are
		/// not reset.
		/// </summary>
		public void Refresh()
		{
			DestroyTemporaryGaugeLayer ();
			CreateTemporaryGaugeLayer ();

			Disable ();
		}
	}
}
