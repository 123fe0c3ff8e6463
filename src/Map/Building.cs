/*
 * Base map object that wraps a loaded 3D building asset. Subclasses build it with InitCommon,
 * InitPrefabBuilding3D, InitPosition3D and InitAnimation in that order, then optionally UI, HP and
 * state effects. Each Update forwards trigger actions and turns a change in the plugin's animation
 * value into a call to one virtual handler. It also mirrors global and per-object pause onto the
 * model and keeps the UI positioned. HP is cached in prevHp and prevHpPercent, so the getters and
 * subclass damage checks compare against the last processed value.
 */
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.Master.Asset;
using Jalsato.Service.Noraneco.Sound;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Building : FieldObject
	{
		private int assetId;
		private Jalsato.Service.Noraneco.Master.Asset.Type fieldObjectType;
		/// <summary>
		/// Last dispatched animation. Handlers fire only when obj.animation differs from it, unless
		/// IsSkipBackAnimation is true.
		/// </summary>
		protected NoranecoPlugin.Animation prevAnimation;
		protected int maxHp;
		protected int prevHp;
		/// <summary>
		/// Rounded up. It keeps its old value whenever maxHp is zero or negative.
		/// </summary>
		private int prevHpPercent;
		private Vector3 prevPosition;
		/// <summary>
		/// buildingModel and model point to the same component, set in InitPrefabBuilding3D.
		/// </summary>
		protected BuildingModel buildingModel;
		protected IHasEffectModel model;
		protected FieldObjectUI ui;
		protected GameObject building3D;
		protected GameObject object3D;

		#region Delegate Methods

		public override void Init(ref NoranecoPlugin.MapObject obj)
		{
			this.isVisible = true;
			this.InitCommon(ref obj);
			this.InitPrefabBuilding3D<BuildingModel>(ref obj);
			this.InitPosition3D(ref obj);
			this.InitAnimation();
			// direction.y maps onto world z; a zero vector is skipped because LookRotation cannot
			// use it.
			if (obj.direction != Vector3.zero)
			{
				this.object3D.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0f, obj.direction.y));
			}
		}

		#endregion

		protected void InitCommon(ref NoranecoPlugin.MapObject obj)
		{
			this.assetId = obj.assetId;
			this.fieldObjectType = MasterAsset.GetObjectTypeById(obj.assetId);
			base.SetHitAndBuffEffectScale(MasterAsset.GetEffectScale(obj.assetId));
		}

		protected virtual void InitFieldObjectUI(ref NoranecoPlugin.MapObject obj, bool isSmall = false, bool isFadeOutHp = false)
		{
			// An existing FieldObjectUI means this is a repeat init, so the pointer the model
			// already holds is reused instead of creating another.
			this.ui = this.building3D.GetComponent<FieldObjectUI>();
			GameObject hpBarPointer;
			if (this.ui == null)
			{
				this.ui = this.building3D.AddComponent<FieldObjectUI>();
				hpBarPointer = new GameObject("HpBarPoint");
				this.buildingModel.SetHpBarPointer(hpBarPointer);
			}
			else
			{
				hpBarPointer = this.buildingModel.GetHpBarPointer();
			}
			hpBarPointer.transform.SetParent(this.building3D.transform);
			// The pointer sits at the Top part's world position, with rotation and scale reset
			// relative to building3D.
			hpBarPointer.transform.position = this.model.GetPartsObject(EffectParameter.PlayPartsId.Top).transform.position;
			hpBarPointer.transform.localRotation = Quaternion.identity;
			hpBarPointer.transform.localScale = Vector3.one;
			FieldObjectUI.ObjectType type = isSmall ? FieldObjectUI.ObjectType.SmallBuilding : FieldObjectUI.ObjectType.Building;
			// Boss status overrides the small/normal choice.
			if (obj.IsBoss())
			{
				type = FieldObjectUI.ObjectType.Boss;
			}
			Transform center = this.model.GetPartsObject(EffectParameter.PlayPartsId.Center).transform;
			this.ui.Init(type, hpBarPointer.transform, center, isFadeOutHp, 0f, 0f);
			// With isFadeOutHp the bar is deferred; Bomb creates it in Prepare.
			if (!isFadeOutHp)
			{
				this.CreateHpBar(ref obj);
			}
		}

		protected void CreateHpBar(ref NoranecoPlugin.MapObject obj)
		{
			if (this.ui != null)
			{
				int num = obj.maxHp;
				// A zero or negative max is logged and replaced with 100, e.g. hp 30 with maxHp 0
				// shows a 30/100 bar.
				if (num <= 0)
				{
					Debug.LogError("Max HP is 0. Map object id : " + obj.id);
					num = 100;
				}
				this.ui.CreateHpBar(obj.hp, num, -1);
			}
		}

		protected void InitPrefabBuilding3D<T>(ref NoranecoPlugin.MapObject obj) where T : BuildingModel
		{
			// building3D is an empty container under the map root, and the loaded asset becomes
			// its child object3D.
			this.building3D = new GameObject();
			this.building3D.transform.SetParent(MapRootObject3D.Instance.transform);
			string assetName = BaseModel.GetAssetName(obj.assetId);
			GameObject path;
			BuildingModel.LoadBuildingAsset(assetName, out path);
			this.object3D = BaseModel.InitAsset(path, this.building3D.transform, string.Empty);
			// For a missing asset, an empty child stands in so AddComponent and later calls still
			// have an object.
			if (this.object3D == null)
			{
				Debug.LogError(string.Concat(new object[]
				{
					"Not found asset. ",
					assetName,
					". stageId",
					MapEngine.SharedInstance().StageId,
					". asset id = ",
					obj.assetId,
					". map object id = ",
					obj.id
				}));
				this.object3D = new GameObject();
				this.object3D.transform.SetParent(this.building3D.transform);
			}
			// T picks the model component type, e.g. HasColorMeshModel for Bomb.
			this.buildingModel = this.object3D.AddComponent<T>();
			this.model = this.buildingModel;
			this.building3D.name = this.object3D.name;
			this.buildingModel.Init();
		}

		protected void InitPosition3D(ref NoranecoPlugin.MapObject obj)
		{
			this.prevPosition = obj.positionCenter;
			MapRootObject3D.Instance.PlaceObject(this.building3D, this.prevPosition);
			this.building3D.transform.localScale = Vector3.one;
			this.building3D.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		protected void InitAnimation()
		{
			this.Idle();
			this.prevAnimation = NoranecoPlugin.Animation.Idle;
		}

		protected virtual void InitHp(ref NoranecoPlugin.MapObject obj)
		{
			this.maxHp = obj.maxHp;
			this.prevHp = obj.hp;
			if (obj.maxHp > 0)
			{
				// hp * 100 is evaluated in int before the float cast. Example: hp 33, maxHp 200
				// gives 16.5, rounded up to 17.
				this.prevHpPercent = Mathf.CeilToInt((float)(obj.hp * 100) / (float)obj.maxHp);
			}
		}

		public override void Update(ref NoranecoPlugin.MapObject obj)
		{
			// Trigger actions are processed before the animation dispatch, and the UI is
			// repositioned last.
			this.UpdateTriggerAction();
			this.UpdateAnimation(ref obj);
			this.UpdateFieldObjectUI();
		}

		private void UpdateFieldObjectUI()
		{
			if (this.ui != null)
			{
				this.ui.UpdatePosition();
			}
		}

		/// <summary>
		/// typeSpecific 0 deactivates and hides the object and returns false, so callers skip their
		/// updates. A nonzero value always reactivates it. Bit 1 shows it; otherwise bit 2 hides
		/// it; neither bit leaves visibility unchanged. Example: 2 gives an active but hidden
		/// object.
		/// </summary>
		protected virtual bool UpdateActivationState(ref NoranecoPlugin.MapObject obj)
		{
			bool result;
			if (obj.typeSpecific == 0)
			{
				if (this.building3D.gameObject.activeSelf)
				{
					this.building3D.gameObject.SetActive(false);
				}
				this.Disappear();
				result = false;
			}
			else
			{
				if ((obj.typeSpecific & 1) != 0)
				{
					this.Appear();
				}
				else if ((obj.typeSpecific & 2) != 0)
				{
					this.Disappear();
				}
				if (!this.building3D.gameObject.activeSelf)
				{
					this.building3D.gameObject.SetActive(true);
				}
				result = true;
			}
			return result;
		}

		private void UpdateTriggerAction()
		{
			this.buildingModel.UpdateTriggerAction();
		}

		protected virtual void UpdateHp(ref NoranecoPlugin.MapObject obj)
		{
			if (OverallEffect.SharedInstance().IsBattleEnd)
			{
				return;
			}
			// Damage numbers appear only while visible with a UI. Per-entry diffs from the plugin
			// take precedence over storedHpDiff.
			if (this.isVisible && this.ui != null)
			{
				if (obj.hpDiffNum > 0)
				{
					for (int i = 0; i < obj.hpDiffNum; i++)
					{
						this.ui.ApplyDamage(obj.HpDiffAt(i));
					}
				}
				else if (this.storedHpDiff > 0u)
				{
					this.ui.ApplyDamage(this.storedHpDiff);
				}
			}
			// Bar changes and the cached HP refresh only when HP actually changed; at zero or
			// below, the bar fades out.
			if (obj.hp != this.prevHp)
			{
				if (this.ui != null)
				{
					this.ui.ChangeHpByEnemy(obj.hp, obj.maxHp, this.prevHp);
					if (obj.hp <= 0)
					{
						this.ui.FadeOutBar();
					}
				}
				this.prevHp = obj.hp;
				if (obj.maxHp > 0)
				{
					this.prevHpPercent = Mathf.CeilToInt((float)(obj.hp * 100) / (float)obj.maxHp);
				}
			}
		}

		protected void UpdateAnimation(ref NoranecoPlugin.MapObject obj)
		{
			if (base.IsSkipBackAnimation() || obj.animation != this.prevAnimation)
			{
				switch (obj.animation)
				{
				case NoranecoPlugin.Animation.Idle:
				// Unlisted animation values fall through to Idle.
				default:
					this.Idle();
					break;
				case NoranecoPlugin.Animation.WaitAttack:
					this.Prepare(ref obj);
					break;
				case NoranecoPlugin.Animation.Attack1:
					this.Attack1(ref obj);
					break;
				case NoranecoPlugin.Animation.Attack2:
					this.Attack2(ref obj);
					break;
				case NoranecoPlugin.Animation.Attack3:
					this.Attack3(ref obj);
					break;
				case NoranecoPlugin.Animation.Dead:
					this.Break(ref obj);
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
			// Global pause stops the animation and all effects, while the object's own pause stops
			// only motion effects. Playback resumes only when neither pause applies.
			if (this.pausingAnimation)
			{
				if (!OverallEffect.SharedInstance().IsPause() && !this.IsPauseAnimation())
				{
					this.buildingModel.ResumeAnimation();
					this.buildingModel.ResumeAllEffect();
					this.pausingAnimation = false;
				}
			}
			else if (OverallEffect.SharedInstance().IsPause())
			{
				this.buildingModel.PauseAnimation();
				this.buildingModel.PauseAllEffect();
				this.pausingAnimation = true;
			}
			else if (this.IsPauseAnimation())
			{
				this.buildingModel.PauseAnimation();
				this.buildingModel.PauseMotionEffect();
				this.pausingAnimation = true;
			}
		}

		protected virtual void Break(ref NoranecoPlugin.MapObject obj)
		{
			this.buildingModel.Break();
		}

		/// <summary>
		/// Empty by default, so WaitAttack does nothing unless a subclass overrides it.
		/// </summary>
		protected virtual void Prepare(ref NoranecoPlugin.MapObject obj)
		{
		}

		protected virtual void Attack1(ref NoranecoPlugin.MapObject obj)
		{
			this.buildingModel.Attack1();
		}

		protected virtual void Attack2(ref NoranecoPlugin.MapObject obj)
		{
			this.buildingModel.Attack2();
		}

		protected virtual void Attack3(ref NoranecoPlugin.MapObject obj)
		{
			this.buildingModel.Attack3();
		}

		protected virtual void Idle()
		{
			this.buildingModel.Idle();
		}

		protected virtual void Open()
		{
			this.buildingModel.Open();
		}

		protected virtual void Close()
		{
			this.buildingModel.Close();
		}

		protected virtual void Opened()
		{
			this.buildingModel.Opened();
		}

		protected virtual void Closed()
		{
			this.buildingModel.Closed();
		}

		public override GameObject GetGameObject()
		{
			return this.building3D;
		}

		public override bool HasThisCollider(Collider col)
		{
			return !(this.model == null) && this.model.HasThisCollider(col);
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
			return this.model.GetEffectPlayer();
		}

		public override VoicePlayer GetVoicePlayer()
		{
			return this.buildingModel.GetVoicePlayer();
		}

		public override IHasEffectModel GetModel()
		{
			return this.model;
		}

		/// <summary>
		/// The cached value, which changes only when UpdateHp runs.
		/// </summary>
		public override int GetHp()
		{
			return this.prevHp;
		}

		public override int GetMaxHp()
		{
			return this.maxHp;
		}

		public override int GetHpPercent()
		{
			return this.prevHpPercent;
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
			return this.ui;
		}

		public override void Destroy()
		{
			// Object.Destroy is deferred to the end of the frame, so the UI component on
			// building3D can still be told to clean up.
			UnityEngine.Object.Destroy(this.building3D);
			if (this.ui != null)
			{
				this.ui.Destroy();
			}
			base.Destroy();
		}

		/// <summary>
		/// This does not reactivate building3D; UpdateActivationState handles that.
		/// </summary>
		public override void Appear()
		{
			if (!this.isVisible)
			{
				this.buildingModel.Appear();
				if (this.ui != null)
				{
					this.ui.AppearHpBar();
					this.ui.UpdateHpBarPosition();
				}
				base.AppearStateEffects();
				this.isVisible = true;
			}
		}

		public override void Disappear()
		{
			if (this.isVisible)
			{
				base.DisappearStateEffects();
				this.buildingModel.Disappear();
				if (this.ui != null)
				{
					this.ui.Disappear();
				}
				this.isVisible = false;
			}
		}

		public override bool IsAppearance()
		{
			return this.isVisible;
		}
	}
}
