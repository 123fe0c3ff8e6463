/*
 * Represents a spawn point with no HP or UI. Init records the asset id and type, builds a
 * container object under the map root holding the loaded prefab and a SpawnPointModel, places it
 * on the floor and starts idling. Each Update forwards trigger actions to the model and switches
 * between idle and broken animations when the requested animation changes. The isVisible flag
 * guards Appear and Disappear so that each acts only on a real change of state.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class SpawnPoint : FieldObject
	{
		private int assetId;
		private Jalsato.Service.Noraneco.Master.Asset.Type fieldObjectType;
		private NoranecoPlugin.Animation prevAnimation;

		private SpawnPointModel model;
		/// <summary>
		/// Outer container that is placed, named and destroyed; object3D is the loaded prefab
		/// beneath it, which carries the model and receives the facing rotation.
		/// </summary>
		private GameObject building3D;
		private GameObject object3D;

		public override void Init (ref NoranecoPlugin.MapObject obj)
		{
			// Starts visible, so Appear does nothing until Disappear has run once.
			this.isVisible = true;

			this.InitCommon (ref obj);
			this.InitAsset (ref obj);
			this.InitPosition3D (ref obj);

			this.InitAnimation ();

			// Applied to the inner object3D, after InitPosition3D has reset the container's
			// rotation to identity.
			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation = Quaternion.LookRotation (new Vector3 (obj.direction.x, 0, obj.direction.y));
			}
		}

		private void InitCommon (ref NoranecoPlugin.MapObject obj)
		{
			this.assetId = obj.assetId;
			this.fieldObjectType = Jalsato.Service.Noraneco.Master.MasterAsset.GetObjectTypeById (obj.assetId);

			//ヒットとステートエフェクトの大きさ設定
			float effectScale = Jalsato.Service.Noraneco.Master.MasterAsset.GetEffectScale (obj.assetId);
			this.SetHitAndBuffEffectScale (effectScale);
		}

		private void InitAsset (ref NoranecoPlugin.MapObject obj)
		{
			this.building3D = new GameObject ();
			this.building3D.transform.SetParent (MapRootObject3D.Instance.transform);

			string accessorId = BaseModel.GetAssetName (obj.assetId);
			GameObject prefab;
			BuildingModel.LoadBuildingAsset (accessorId, out prefab);

			this.object3D = BaseModel.InitAsset (prefab, this.building3D.transform);
			// When InitAsset returns null, an empty child is created instead, so the model
			// component can still be added and later calls still find an object.
			if (null == this.object3D) {
				this.object3D = new GameObject ();
				this.object3D.transform.SetParent (this.building3D.transform);
			}

			this.model = this.object3D.AddComponent<SpawnPointModel> ();

			// The container takes the prefab's name, which GetAssetName returns.
			this.building3D.name = this.object3D.name;
			this.model.Init ();
		}

		protected void InitPosition3D (ref NoranecoPlugin.MapObject obj)
		{
			Vector3 pos3d = obj.positionCenter;
			MapRootObject3D.Instance.PlaceObject (this.building3D, pos3d);//pos3dを床に置く
			this.building3D.transform.localScale = Vector3.one;
			this.building3D.transform.localRotation = Quaternion.Euler (0, 0, 0);
		}

		protected void InitAnimation ()
		{
			this.Idle ();
			this.prevAnimation = NoranecoPlugin.Animation.Idle;
		}

		public override void Update (ref NoranecoPlugin.MapObject obj)
		{
			this.UpdateTriggerAction ();
			this.UpdateAnimation (ref obj);
		}

		private void UpdateTriggerAction ()
		{
			this.model.UpdateTriggerAction ();
		}

		private void UpdateAnimation (ref NoranecoPlugin.MapObject obj)
		{
			// Replays the current animation every frame while IsSkipBackAnimation returns true;
			// otherwise only on a change. Unknown animation values fall to the default branch and
			// play idle.
			if (this.IsSkipBackAnimation () || obj.animation != this.prevAnimation) {
				switch (obj.animation) {
				default:
				case NoranecoPlugin.Animation.Idle:
					this.Idle ();
					break;
				case NoranecoPlugin.Animation.Dead:
					this.Broken ();
					break;
				}
				this.prevAnimation = obj.animation;
			}
		}

		private void Idle ()
		{
			this.model.Idle ();
		}

		private void Broken ()
		{
			this.model.Break ();
		}
		public override GameObject GetGameObject ()
		{
			return this.building3D;
		}

		public override bool HasThisCollider (Collider col)
		{
			// Before InitAsset has run the model is null, so no collider can match.
			if (null == this.model) {
				return false;
			}
			return this.model.HasThisCollider (col);
		}

		public override int GetAssetId ()
		{
			return this.assetId;
		}

		public override string GetAssetName ()
		{
			return this.building3D.name;
		}

		public override Jalsato.Service.Noraneco.Master.Asset.Type GetFieldObjectType ()
		{
			return this.fieldObjectType;
		}

		public override EffectPlayer GetEffectPlayer ()
		{
			return this.model.GetEffectPlayer ();
		}

		public override Jalsato.Service.Noraneco.Sound.VoicePlayer GetVoicePlayer ()
		{
			return this.model.GetVoicePlayer ();
		}

		public override IHasEffectModel GetModel ()
		{
			return this.model;
		}

		/// <summary>
		/// HP and the related queries below report 0 and the UI getter returns null, as this object
		/// keeps no HP state.
		/// </summary>
		public override int GetHp ()
		{
			return 0;
		}

		public override int GetMaxHp ()
		{
			return 0;
		}

		public override int GetHpPercent ()
		{
			return 0;
		}

		public override int GetSpPercent ()
		{
			return 0;
		}

		public override int GetMasterWeaponId ()
		{
			return 0;
		}

		public override int GetElement ()
		{
			return 0;
		}

		public override FieldObjectUI GetFieldObjectUI ()
		{
			return null;
		}

		public override void Destroy ()
		{
			// Destroying the container also destroys the prefab and model beneath it, before the
			// base teardown runs.
			GameObject.Destroy (this.building3D);

			base.Destroy ();
		}

		public override void Appear ()
		{
			if (!this.isVisible) {
				this.model.Appear ();
				this.AppearStateEffects ();
				this.isVisible = true;
			}
		}

		public override void Disappear ()
		{
			if (this.isVisible) {
				this.DisappearStateEffects ();
				this.model.Disappear ();
				this.isVisible = false;
			}
		}

		public override bool IsAppearance ()
		{
			return this.isVisible;
		}
	}
}
