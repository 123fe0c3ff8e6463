/*
 * Map gate object with a GateModel but no HP or UI; its HP, SP, weapon and element getters return
 * 0, and GetFieldObjectUI returns null. Init loads and parents the asset and sizes the gate from
 * the width the plugin reports. It then places the object, idles it and applies direction. Each
 * Update forwards trigger actions, then turns changes in the plugin's animation value into
 * open/close calls on the model. Unlike the HP-based subclasses of Building shown here, Update
 * performs no activation check.
 */
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Gate : FieldObject
	{
		private int assetId;
		private Jalsato.Service.Noraneco.Master.Asset.Type fieldObjectType;
		/// <summary>
		/// Last dispatched animation; a handler fires only when the incoming value differs, unless
		/// back animation is skipped.
		/// </summary>
		private NoranecoPlugin.Animation prevAnimation;
		private GateModel gateModel;
		private GameObject building3D;
		/// <summary>
		/// Loaded asset child of building3D; Init rotates this child, not the container.
		/// </summary>
		private GameObject object3D;

		#region Delegate Methods

		public override void Init(ref NoranecoPlugin.MapObject obj)
		{
			this.isVisible = true;
			this.InitCommon(ref obj);
			this.InitAsset(ref obj);
			this.InitPosition3D(ref obj);
			this.InitAnimation();
			if (obj.direction != Vector3.zero)
			{
				this.object3D.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0f, obj.direction.y));
			}
		}

		#endregion

		private void InitCommon(ref NoranecoPlugin.MapObject obj)
		{
			this.assetId = obj.assetId;
			this.fieldObjectType = MasterAsset.GetObjectTypeById(obj.assetId);
			base.SetHitAndBuffEffectScale(MasterAsset.GetEffectScale(obj.assetId));
		}

		private void InitAsset(ref NoranecoPlugin.MapObject obj)
		{
			this.building3D = new GameObject();
			this.building3D.transform.SetParent(MapRootObject3D.Instance.transform);
			string assetName = BaseModel.GetAssetName(obj.assetId);
			GameObject path;
			BuildingModel.LoadBuildingAsset(assetName, out path);
			this.object3D = BaseModel.InitAsset(path, this.building3D.transform, string.Empty);
			// A missing asset is replaced with an empty child without logging, so AddComponent
			// still has a target.
			if (this.object3D == null)
			{
				this.object3D = new GameObject();
				this.object3D.transform.SetParent(this.building3D.transform);
			}
			this.gateModel = this.object3D.AddComponent<GateModel>();
			this.building3D.name = this.object3D.name;
			int msGateWidth;
			// If the plugin has no width for this id, the width falls back to 4 after logging.
			if (!NoranecoPlugin.TryGetGateWidth(obj.id, out msGateWidth))
			{
				Debug.LogError(string.Concat(new object[]
				{
					"Cannot get gate's width. Map object id : ",
					obj.id,
					"  Asset id : ",
					obj.assetId
				}));
				msGateWidth = 4;
			}
			this.gateModel.Init();
			this.gateModel.InitGateLength(msGateWidth);
		}

		protected void InitPosition3D(ref NoranecoPlugin.MapObject obj)
		{
			MapRootObject3D.Instance.PlaceObject(this.building3D, obj.positionCenter);
			this.building3D.transform.localScale = Vector3.one;
			// The container's rotation is reset, so facing comes only from object3D's rotation in
			// Init.
			this.building3D.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		protected void InitAnimation()
		{
			this.Idle();
			this.prevAnimation = NoranecoPlugin.Animation.Idle;
		}

		public override void Update(ref NoranecoPlugin.MapObject obj)
		{
			this.UpdateTriggerAction();
			this.UpdateAnimation(ref obj);
		}

		private void UpdateTriggerAction()
		{
			this.gateModel.UpdateTriggerAction();
		}

		private void UpdateAnimation(ref NoranecoPlugin.MapObject obj)
		{
			if (base.IsSkipBackAnimation() || obj.animation != this.prevAnimation)
			{
				switch (obj.animation)
				{
				case NoranecoPlugin.Animation.Idle:
				// Attack, wait and dead animations also land here and play Idle.
				default:
					this.Idle();
					break;
				case NoranecoPlugin.Animation.Open:
					this.Open();
					break;
				case NoranecoPlugin.Animation.Close:
					this.Close();
					break;
				case NoranecoPlugin.Animation.Opened:
					this.Opened();
					break;
				case NoranecoPlugin.Animation.Closed:
					this.Closed();
					break;
				}
				this.prevAnimation = obj.animation;
			}
		}

		private void Idle()
		{
			this.gateModel.Idle();
		}

		private void Open()
		{
			this.gateModel.Open();
		}

		private void Close()
		{
			this.gateModel.Close();
		}

		private void Opened()
		{
			this.gateModel.Opened();
		}

		private void Closed()
		{
			this.gateModel.Closed();
		}

		public override GameObject GetGameObject()
		{
			return this.building3D;
		}

		public override bool HasThisCollider(Collider col)
		{
			// Compared with Unity's null operator, so a destroyed model counts as null.
			return !(this.gateModel == null) && this.gateModel.HasThisCollider(col);
		}

		public override int GetAssetId()
		{
			return this.assetId;
		}

		public override string GetAssetName()
		{
			return this.building3D.name;
		}

		public override Jalsato.Service.Noraneco.Master.Asset.Type GetFieldObjectType()
		{
			return this.fieldObjectType;
		}

		public override EffectPlayer GetEffectPlayer()
		{
			return this.gateModel.GetEffectPlayer();
		}

		public override VoicePlayer GetVoicePlayer()
		{
			return this.gateModel.GetVoicePlayer();
		}

		public override IHasEffectModel GetModel()
		{
			return this.gateModel;
		}

		public override int GetHp()
		{
			return 0;
		}

		public override int GetMaxHp()
		{
			return 0;
		}

		public override int GetHpPercent()
		{
			return 0;
		}

		public override int GetSpPercent()
		{
			return 0;
		}

		public override int GetMasterWeaponId()
		{
			return 0;
		}

		public override int GetElement()
		{
			return 0;
		}

		public override FieldObjectUI GetFieldObjectUI()
		{
			return null;
		}

		public override void Destroy()
		{
			// Destroying the container also removes the loaded asset and GateModel beneath it.
			UnityEngine.Object.Destroy(this.building3D);
			base.Destroy();
		}

		/// <summary>
		/// Toggles only the model and state effects; building3D stays active.
		/// </summary>
		public override void Appear()
		{
			if (!this.isVisible)
			{
				this.gateModel.Appear();
				base.AppearStateEffects();
				this.isVisible = true;
			}
		}

		public override void Disappear()
		{
			if (this.isVisible)
			{
				base.DisappearStateEffects();
				this.gateModel.Disappear();
				this.isVisible = false;
			}
		}

		public override bool IsAppearance()
		{
			return this.isVisible;
		}
	}
}
