/*
 * Persistent singleton that pre-fills four pools over several frames. Init builds and sizes the
 * four poolers once, and Pool starts the work. Each Update advances only the first pool still
 * below its target, in the order mesh objects, HP gauges, fly numbers, fly text. Once every pool
 * reaches its target the manager stops for good, because Stop sets a flag that Pool checks.
 */
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	public class BackgroundPoolManager : MonoBehaviour
	{
		private const int LOAD_SPEED_HIGH = 2;

		private const int LOAD_SPEED_LOW = 1;

		private static BackgroundPoolManager instance;

		private bool isInitialized;

		private bool isPooling;

		private bool isFinishPooling;

		private FTMeshPooler ftMeshPooler;

		private FlyNumberPooler flyNumberPooler;

		private FlyTextPooler flyTextPooler;

		private HpGaugePooler hpGaugePooler;

		private int hpGaugePoolCount;

		private int flyNumberPoolCount;

		private int flyTextPoolCount;

		private int ftMeshPoolCount;

		public static void CreateInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("BackgroundPoolManager");
				instance = gameObject.AddComponent<BackgroundPoolManager>();
			}
		}

		public static BackgroundPoolManager GetInstance()
		{
			return instance;
		}

		public static bool ExistInstance()
		{
			return instance != null;
		}

		public static void DestroyInstance()
		{
			if (instance != null)
			{
				instance.Stop();
				instance.Destroy();
				instance = null;
			}
		}

		private void Awake()
		{
			// Keeps the manager alive across scene loads.
			Object.DontDestroyOnLoad(base.gameObject);
		}

		private void Update()
		{
			// Only one pool is worked on per frame: because of the else-if chain, a later pool
			// starts only once all earlier ones are full. Each pool singleton must exist here,
			// since its GetInstance result is used directly.
			if (isInitialized && isPooling)
			{
				bool allPoolsFilled = true;
				if (FTMeshPool.GetInstance().GetPoolCount() < ftMeshPoolCount)
				{
					// A pooler stops itself when it reaches its own target, so it is restarted
					// whenever its pool is still short.
					if (!ftMeshPooler.IsPooling())
					{
						ftMeshPooler.Pool();
					}
					ftMeshPooler.Update();
					allPoolsFilled = false;
				}
				else if (HpGaugePool.GetInstance().GetPooledCount() < hpGaugePoolCount)
				{
					if (!hpGaugePooler.IsPooling())
					{
						hpGaugePooler.Pool();
					}
					hpGaugePooler.Update();
					allPoolsFilled = false;
				}
				else if (FlyNumberPool.GetInstance().GetPooledCount() < flyNumberPoolCount)
				{
					if (!flyNumberPooler.IsPooling())
					{
						flyNumberPooler.Pool();
					}
					flyNumberPooler.Update();
					allPoolsFilled = false;
				}
				else if (FlyTextPool.GetInstance().GetPooledCount() < flyTextPoolCount)
				{
					if (!flyTextPooler.IsPooling())
					{
						flyTextPooler.Pool();
					}
					flyTextPooler.Update();
					allPoolsFilled = false;
				}
				// This is reached only when no branch ran, that is, when every pool is at or above
				// its count.
				if (allPoolsFilled)
				{
					Stop();
				}
			}
		}

		public void Init(bool isHighSpeed)
		{
			// Repeated calls are ignored, so the first isHighSpeed value decides the speed.
			if (!isInitialized)
			{
				FieldObjectUIContainer.CreateInstance();
				FieldObjectUIContainer.GetInstance().HideAll();
				FTMeshPool.CreateInstance();
				ftMeshPooler = new FTMeshPooler();
				hpGaugePooler = new HpGaugePooler();
				flyNumberPooler = new FlyNumberPooler();
				flyTextPooler = new FlyTextPooler();
				// The batch speed is 1 or 2, the same values as LOAD_SPEED_LOW and
				// LOAD_SPEED_HIGH.
				int speed = 1;
				if (isHighSpeed)
				{
					speed = 2;
				}
				// Energy-save mode lowers the fly number target and cap from 200 to 120; the other
				// values are the same in both branches.
				if (Settings.SharedInstance().AllowedEnegySave())
				{
					hpGaugePoolCount = 100;
					flyNumberPoolCount = 120;
					flyTextPoolCount = 5;
					hpGaugePooler.Setup(100, 120, speed);
					flyNumberPooler.Setup(120, 120, speed);
					flyTextPooler.Setup(5, 5, speed);
				}
				else
				{
					hpGaugePoolCount = 100;
					flyNumberPoolCount = 200;
					flyTextPoolCount = 5;
					hpGaugePooler.Setup(100, 120, speed);
					flyNumberPooler.Setup(200, 200, speed);
					flyTextPooler.Setup(5, 5, speed);
				}
				// Mesh objects aim for 400 with a cap of 440. SetPoolMaxNumber applies a cap only
				// to a pool singleton that already exists, and FTMeshPool is created just above.
				ftMeshPooler.Setup(400, 440, speed);
				ftMeshPoolCount = 400;
				isInitialized = true;
			}
		}

		public void Pool()
		{
			if (!isFinishPooling)
			{
				isPooling = true;
			}
		}

		public void Stop()
		{
			// Marks pooling as finished even if it never started, which blocks any later Pool
			// call.
			isFinishPooling = true;
			if (isPooling)
			{
				isPooling = false;
			}
		}

		public void Destroy()
		{
			if (ftMeshPooler != null)
			{
				ftMeshPooler.Destroy();
				ftMeshPooler = null;
			}
			if (hpGaugePooler != null)
			{
				hpGaugePooler.Destroy();
				hpGaugePooler = null;
			}
			if (flyNumberPooler != null)
			{
				flyNumberPooler.Destroy();
				flyNumberPooler = null;
			}
			if (flyTextPooler != null)
			{
				flyTextPooler.Destroy();
				flyTextPooler = null;
			}
			Object.Destroy(base.gameObject);
		}
	}
}
