/*
 * Runs a map turret that turns toward its target while waiting to attack, and fires a projectile
 * effect on Attack1 or Attack2. Init reads the projectile speed and orbit type from weapon master
 * data before the shared building setup. Those two values then drive both the aiming pitch and the
 * shot effect. Each Update checks activation state first. If that check passes, it updates
 * rotation, then the base trigger, animation and UI work, then HP and state effects.
 */
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Artillery : Building
	{
		/// <summary>
		/// Raw master value. UpdateRotation clamps its own copies of speed and orbit type before
		/// use, while Attack passes these fields through unchanged.
		/// </summary>
		private float bulletSpeed;
		private int bulletOrbitType;

		#region Delegate Methods

		public override void Init(ref NoranecoPlugin.MapObject obj)
		{
			int militaryProjectileId = MasterWeapon.GetMilitaryProjectileId(obj.weaponId);
			this.bulletSpeed = MasterMilitaryProjectile.GetSpeed(militaryProjectileId);
			this.bulletOrbitType = MasterMilitaryProjectile.GetOrbitType(militaryProjectileId);
			// base.Init creates buildingModel, so it must run before the render queue and material
			// calls below.
			base.Init(ref obj);
			this.buildingModel.SetRenderQueue(2412);
			if (!Settings.SharedInstance().AllowedEnegySave())
			{
				this.buildingModel.CreateSharedMaterial();
			}
			this.InitFieldObjectUI(ref obj, false, false);
			this.InitHp(ref obj);
			this.InitStateEffect();
		}

		public override void Update(ref NoranecoPlugin.MapObject obj)
		{
			// A false result means typeSpecific was 0 and the object has just been deactivated, so
			// nothing else updates this frame.
			if (!base.UpdateActivationState(ref obj))
			{
				return;
			}
			// This runs before base.Update, so prevAnimation still holds last frame's value.
			// Turning therefore triggers only on the frame WaitAttack begins, unless back
			// animation is being skipped.
			this.UpdateRotation(ref obj);
			base.Update(ref obj);
			this.UpdateHp(ref obj);
			this.UpdateStateEffect();
		}

		#endregion

		private void UpdateRotation(ref NoranecoPlugin.MapObject obj)
		{
			if (obj.animation != NoranecoPlugin.Animation.WaitAttack)
			{
				return;
			}
			if (!base.IsSkipBackAnimation() && obj.animation == this.prevAnimation)
			{
				return;
			}
			// A zero speed becomes 1 and a negative one is made positive, e.g. -8 gives 8. A
			// negative orbit type is treated as 0.
			float absTravelSpeed = (this.bulletSpeed != 0f) ? Mathf.Abs(this.bulletSpeed) : 1f;
			int orbitType = (this.bulletOrbitType >= 0) ? this.bulletOrbitType : 0;
			Vector3 targetPos = MapRootObject3D.GridToWorldPosition(obj.targetCenter.x, obj.targetCenter.y, obj.targetCenter.z);
			float muzzleTime;
			float upTime;
			float downTime;
			float vec;
			float pitch;
			// Pitch comes from the target's distances to the Muzzle part and to the Root part.
			// Only pitch is used; the other outputs are discarded.
			BulletModel.CalculateBulletParam(Vector3.Distance(targetPos, base.model.GetPartsObject(EffectParameter.PlayPartsId.Muzzle).transform.position), Vector3.Distance(targetPos, base.model.GetPartsObject(EffectParameter.PlayPartsId.Root).transform.position), absTravelSpeed, orbitType, out muzzleTime, out upTime, out downTime, out vec, out pitch);
			// The turn takes three quarters of the animation duration, e.g. a 2 s duration gives a
			// 1.5 s turn.
			this.buildingModel.Turning(obj.direction, pitch, obj.GetAnimationDuration() * 3f / 4f);
			this.buildingModel.Rotation();
		}

		protected override void UpdateHp(ref NoranecoPlugin.MapObject obj)
		{
			if (OverallEffect.SharedInstance().IsBattleEnd)
			{
				return;
			}
			if (!Settings.SharedInstance().AllowedEnegySave() && obj.hp != this.prevHp && this.prevHp > obj.hp)
			{
				this.buildingModel.ChangeDamageColor();
			}
			base.UpdateHp(ref obj);
		}

		/// <summary>
		/// Attack1 and Attack2 share one implementation, while Attack3 keeps Building's default.
		/// </summary>
		protected override void Attack1(ref NoranecoPlugin.MapObject obj)
		{
			this.Attack(ref obj);
		}

		protected override void Attack2(ref NoranecoPlugin.MapObject obj)
		{
			this.Attack(ref obj);
		}

		private void Attack(ref NoranecoPlugin.MapObject obj)
		{
			this.GetEffectPlayer().SetEffectInfo(base.model, null, obj.targetCenter, 1f, this.bulletSpeed, this.bulletOrbitType, false);
			this.buildingModel.Attack1();
		}

		protected override void Break(ref NoranecoPlugin.MapObject obj)
		{
			// Break plays a burn effect and collapses the model, replacing the base Break call.
			this.GetEffectPlayer().PlayEffect("eff_a_burn01", -1f, 1f, false, 1f);
			this.buildingModel.Collapse();
		}
	}
}
