/*
 * Spawns item models on the map that pop out with a random upward velocity, bounce along the
 * ground, then fly into the controlled character and are returned to a pool. AutoCollectItemPlayer
 * keeps a list of AutoCollectItemInfo objects; Play adds one, and Update, run once per frame,
 * reads the character position once and passes that shared target by reference to every item,
 * removing those whose Update reports arrival. Each item moves through Showing, Absorbing and
 * Arrived in that order. The model is released only on the Arrived frame, so an item is removed
 * one frame after its absorption ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	
	public class AutoCollectItemPlayer
	{
		/// <summary>
		/// Added to the character's y position, so items fly toward a point slightly above it.
		/// </summary>
		private const float ARRIVED_OFFSET_Y = 0.45f;
		
		public enum State
		{
			Showing = 0,
			Absorbing = 1,
			Arrived = 2
		}
		
		/// <summary>
		/// One flying item: it owns a container GameObject and an ItemModel, taken from the pool or
		/// built from the loaded asset.
		/// </summary>
		public class AutoCollectItemInfo
		{
			private string assetName;
			private GameObject item3D;
			private ItemModel itemModel = null;
			
			private bool isAutoCollectItem1 = false;
			
			/// <summary>
			/// Passed to FlashModel on the character when an item reaches it.
			/// </summary>
			private static readonly Color flashAddColor = new Color(0.39f, 0.19f, 0f, 1);
			
			//開けた時のコイン吹き出し用
			private Vector3 from;
			/// <summary>
			/// During absorption this is the start of each frame's ease and is overwritten with the
			/// eased position every frame.
			/// </summary>
			private Vector3 prevPosition;
			private static readonly Vector3 acceleration = new Vector3(0, -25, 0);
			private Vector3 initialVelocity;
			/// <summary>
			/// Fraction of vertical launch speed kept after each bounce.
			/// </summary>
			private static readonly float restitution = 0.35f;
			/// <summary>
			/// Time since spawn or since the last bounce; it is reset at each bounce so the next
			/// arc starts from the contact point.
			/// </summary>
			private float elapsedTime;
			/// <summary>
			/// 吸い込みアニメの経過時間 
			/// </summary>
			private float absorbElapsedTime;
			/// <summary>
			/// 吸い込みアニメの長さ。変化することは想定しない。 
			/// </summary>
			private float absorbDuration;
			public State state = State.Showing;
			
			/// <summary>
			/// Order matters: the asset must exist before it is placed, and placement must happen
			/// before InitShowing reads the world position as the launch point.
			/// </summary>
			public AutoCollectItemInfo(string itemName, Vector3 position, bool isItemCategory1)
			{
				assetName = itemName;
				isAutoCollectItem1 = isItemCategory1;
				InitAsset();
				InitPosition3D(position);
				InitShowing();
				itemModel.Appear();
			}
			
			private void InitAsset()
			{
				item3D = new GameObject();
				item3D.transform.SetParent(MapRootObject3D.Instance.transform);
				
				// Reuses a pooled model when a pool exists and holds one under this name;
				// otherwise it instantiates the bundle asset, falling back to an empty GameObject,
				// so itemModel is set either way.
				if (ItemModelPool.GetInstance() == null || !ItemModelPool.GetInstance().TryGetValue(assetName, out itemModel))
				{
					GameObject origin = AssetLoader.GetLoadedAsset<GameObject>(ItemModel.GetAssetBundlePath(), assetName);
					GameObject asset = BaseModel.InitAsset(origin,item3D.transform, string.Empty);
					if (asset == null)
					{
						asset = new GameObject();
					}
					itemModel = asset.AddComponent<ItemModel>();
				}
				itemModel.transform.SetParent(item3D.transform);
				itemModel.transform.localPosition = Vector3.zero;
				itemModel.transform.localScale = Vector3.one;
				itemModel.transform.localRotation = Quaternion.identity;

				item3D.name =itemModel.name;
				
				itemModel.Init(item3D);
				
			}
			
			private void InitPosition3D(Vector3 position)
			{
				prevPosition = position;
				MapRootObject3D.Instance.PlaceObject(item3D, prevPosition);
				item3D.transform.localScale = Vector3.one;
				item3D.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			}
			
			private void InitShowing()
			{
				from = item3D.transform.position;
				// Random launch velocity: up to 1.5 of horizontal drift per axis and an upward
				// speed of 8 to 11.
				float x = Random.Range(-1.5f, 1.5f);
				float y = Random.Range(8f, 11f);
				float z = Random.Range(-1.5f, 1.5f);
				initialVelocity = new Vector3(x, y, z);
				elapsedTime = 0;
				state = State.Showing;
			}
			
			private void InitAbsorbing()
			{
				absorbDuration = 0.25f;
				absorbElapsedTime = 0;
				state = State.Absorbing;
				prevPosition = item3D.transform.position;


			}
			
			/// <summary>
			/// Advances one frame and returns true only on the frame the item is released in the
			/// Arrived state.
			/// </summary>
			public bool Update(float time, ref Vector3 controlPlayerPosition)
			{
				bool isArrived = false;
				elapsedTime += time;
				switch (state)
				{
				case State.Showing:
				{
					// Ballistic offset from `from`, v·t + ½·a·t²; with a y speed of 10 and gravity
					// of -25, y is back at 0 when t = 0.8 s.
					Vector3 elapsedPosition = initialVelocity * elapsedTime + 0.5f * acceleration * elapsedTime * elapsedTime;
					// Contact is when the arc falls back to the height of `from`; `from` then
					// moves to the contact point with world y set to 0, and the next arc starts
					// with the vertical speed scaled by restitution.
					if (elapsedPosition.y <= 0)
					{
						float nextInitialVelocity = initialVelocity.y * restitution;
						initialVelocity = new Vector3(initialVelocity.x, nextInitialVelocity, initialVelocity.z);
						from += elapsedPosition;
						from.y = 0;
						elapsedPosition = Vector3.zero;
						elapsedTime = 0;
						// Bouncing ends once the vertical speed drops to 0.2 or below; for example
						// 10 becomes 3.5, 1.225, 0.429 and then 0.150, so absorption starts on the
						// fourth contact.
						if (nextInitialVelocity <= 0.2f)
						{
							InitAbsorbing();
							
						}
					}
					item3D.transform.position = from + elapsedPosition;
				}
					break;
				case State.Absorbing:
					absorbElapsedTime += time;
					// Progress runs from 0 to 1 over 0.25 s.
					float progress = Mathf.Clamp01(absorbElapsedTime / absorbDuration);
					// Each ease starts from the previous frame's position, so the item keeps
					// following a character that moves; at progress 1, InExp returns the target
					// exactly.
					Vector3 position = InExp(prevPosition, controlPlayerPosition, progress);
					item3D.transform.position = position;
					prevPosition = position;
					
					Vector3 scale = InExp(item3D.transform.localScale, new Vector3(0.5f, 0.5f, 0.5f), progress);
					item3D.transform.localScale = scale;

					// Flash and sound need a control character, but the state advances to Arrived
					// either way.
					if (progress >= 1)
					{
						FieldObject controlCharacter;
						if (MapEngine.SharedInstance().TryGetControlCharacter(out controlCharacter) && controlCharacter != null)
						{
							controlCharacter.FlashModel(flashAddColor);
							if(Settings.SharedInstance().AllowedSE())
							{
								// The category flag picks which of two pickup sound effects plays.
								if(isAutoCollectItem1)
								{
									NoranecoSoundEngine.GetInstance().Play("se_common_test_get_item_r", false, 0.5f);
								}
								else
								{
									NoranecoSoundEngine.GetInstance().Play("se_common_test_get_item_n", false, 0.5f);
								}
							}
						}

						state = State.Arrived;
					}
					break;
				case State.Arrived:
					Arrived();
					isArrived = true;
					break;
				}
				return isArrived;
			}
			
			/// <summary>
			/// Refreshes the model, hands it back to the pool when one exists, and destroys the
			/// container; nulling both fields makes any repeat call do nothing.
			/// </summary>
			public void Arrived()
			{
				if (itemModel != null)
				{
					itemModel.Refresh();
					if (ItemModelPool.GetInstance() != null)
					{
						ItemModelPool.GetInstance().Retain(assetName, itemModel);
					}
					itemModel = null;
				}
				
				if (item3D!= null)
				{
					GameObject.Destroy(item3D);
					item3D = null;
				}				
			}
			
			/// <summary>
			/// Exponential ease-in: at 0 it sits about 0.1% of the way along (2^-10), and at 1 it
			/// reaches end.
			/// </summary>
			private Vector3 InExp(Vector3 start, Vector3 end, float val)
			{
				return (end - start) * Mathf.Pow(2, 10f * (val / 1f - 1f)) + start;
			}
			
			/// <summary>
			/// Exponential ease-out: at 0 it returns start, and at 1 it is about 99.9% of the way
			/// along.
			/// </summary>
			private Vector3 OutExp(Vector3 start, Vector3 end, float val)
			{
				return (end - start) * (-Mathf.Pow(2, -10f * val / 1f) + 1f) + start;
			}
		}
		
		private List<AutoCollectItemInfo> items;
		
		/// <summary>
		/// Last known target, kept across frames so items keep flying toward it when the position
		/// cannot be read.
		/// </summary>
		private Vector3 controlPlayerPosition;
		
		public AutoCollectItemPlayer()
		{
			items = new List<AutoCollectItemInfo>();
		}
		
		/// <summary>
		/// Releases every item's model and object but leaves the items in the list.
		/// </summary>
		public void Destroy()
		{
			if (items == null || items.Count <= 0)
			{
				return;
			}
			
			foreach (var item in items)
			{
				item.Arrived();
			}
		}
		
		public void Play(string itemName, Vector3 position, bool isItemCategory1)
		{
			AutoCollectItemInfo item = new AutoCollectItemInfo(itemName, position, isItemCategory1);
			items.Add(item);
		}
		
		public void Update()
		{
			// While paused, items stay still and no time is added to them.
			if(OverallEffect.SharedInstance().IsPause())
			{
				return;
			}
			
			if (items.Count <= 0)
			{
				return;
			}
			
			Vector3 controlPlayerPosition = Vector3.zero;
			if (MapEngine.SharedInstance().GetControlCharacterPosition(ref controlPlayerPosition))
			{
				//offset
				controlPlayerPosition.y += AutoCollectItemPlayer.ARRIVED_OFFSET_Y;
				this.controlPlayerPosition = controlPlayerPosition;
			}
			
			float time = Time.deltaTime;
			// Removals are gathered first because removing from items inside the foreach would
			// break its enumerator.
			List<AutoCollectItemInfo> removeItems = new List<AutoCollectItemInfo>();
			foreach (var item in items)
			{
				if (item.Update(time, ref this.controlPlayerPosition))
				{
					removeItems.Add(item);
				}
			}
			if (removeItems.Count > 0)
			{
				foreach (var item in removeItems)
				{
					items.Remove(item);
				}
			}
		}
	}
}
