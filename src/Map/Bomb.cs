/*
 * Shows a map object only once the first typeSpecific bit is set or it has opened. While it waits
 * to attack, a countdown gauge is shown, and the object vanishes when any attack or break
 * animation plays. Unlike Building.Init, it builds the model as a HasColorMeshModel and creates
 * damage color meshes for it. Prepare opens the model, records the wait duration and shows the HP
 * bar. Update then expresses the current animation duration as a percentage of that recorded wait.
 * isOpen links these steps: Prepare sets it and DisappearByBreaking clears it.
 */
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Bomb : Building
	{
		/// <summary>
		/// Keeps the object shown after typeSpecific bit 1 clears, until an attack or break resets
		/// it.
		/// </summary>
		private bool isOpen;
		/// <summary>
		/// Reference duration captured in Prepare; it is the 100% value for the countdown bar.
		/// </summary>
		private float waitAttackDuration;

		#region Delegate Methods

		public override void Init(ref NoranecoPlugin.MapObject obj)
		{
			this.isVisible = true;
			base.InitCommon(ref obj);
			// The generic argument makes the model a HasColorMeshModel, which is what lets the
			// cast on the next line succeed.
			base.InitPrefabBuilding3D<HasColorMeshModel>(ref obj);
			((HasColorMeshModel)this.buildingModel).CreateDamageColorMeshes(this.buildingModel.name);
			this.buildingModel.SetRenderQueue(2414);
			base.InitPosition3D(ref obj);
			base.InitAnimation();
			// isFadeOutHp is true, so the base method skips the HP bar; Prepare creates it later.
			this.InitFieldObjectUI(ref obj, true, true);
			base.InitHp(ref obj);
			this.InitStateEffect();
			// direction.y maps onto world z. A zero vector is skipped because LookRotation cannot
			// build a rotation from it.
			if (obj.direction != Vector3.zero)
			{
				this.object3D.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0f, obj.direction.y));
			}
		}

		protected override void InitFieldObjectUI(ref NoranecoPlugin.MapObject obj, bool isSmall = false, bool isFadeOutHp = false)
		{
			base.InitFieldObjectUI(ref obj, isSmall, isFadeOutHp);
			this.ui.SortGaugeOrder(10, 0);
			// The bar starts at 100 of 100 and stays hidden until an opened Update fills it.
			this.ui.CreateGeneralBar(100, 100);
			this.ui.DisappearGeneralBar();
		}

		public override void Update(ref NoranecoPlugin.MapObject obj)
		{
			// When the object is neither opened nor flagged by bit 1, it is hidden and skips all
			// other updates.
			if (!this.isOpen && (obj.typeSpecific & 1) == 0)
			{
				this.Disappear();
				return;
			}
			this.Appear();
			base.Update(ref obj);
			this.UpdateHp(ref obj);
			this.UpdateStateEffect();
			// The duration check guards the division below against zero.
			if (this.isOpen && this.ui != null && this.waitAttackDuration > 0f)
			{
				// Example: a duration of 1.5 against a recorded 4 gives CeilToInt(37.5) = 38.
				this.ui.ChangeGeneral(Mathf.CeilToInt(obj.GetAnimationDuration() * 100f / this.waitAttackDuration));
				this.ui.SetShownTimer();
			}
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

		protected override void Attack1(ref NoranecoPlugin.MapObject obj)
		{
			base.Attack1(ref obj);
			this.AttackCommon();
		}

		protected override void Attack2(ref NoranecoPlugin.MapObject obj)
		{
			base.Attack2(ref obj);
			this.AttackCommon();
		}

		protected override void Attack3(ref NoranecoPlugin.MapObject obj)
		{
			base.Attack3(ref obj);
			this.AttackCommon();
		}

		private void AttackCommon()
		{
			// Clearing isOpen means the next Update hides the whole object unless typeSpecific bit
			// 1 is still set.
			this.DisappearByBreaking();
			this.ui.FadeOutBar();
		}

		protected override void Prepare(ref NoranecoPlugin.MapObject obj)
		{
			this.buildingModel.Open();
			// Captured when WaitAttack begins, so the countdown measures against the full wait.
			this.waitAttackDuration = obj.GetAnimationDuration();
			this.CreateHpBar(ref obj);
			if (this.ui != null)
			{
				this.ui.Appear();
			}
			this.isOpen = true;
		}

		protected override void Break(ref NoranecoPlugin.MapObject obj)
		{
			this.GetEffectPlayer().PlayEffect("eff_a_burn_s", -1f, 1f, false, 1f);
			this.DisappearByBreaking();
		}

		/// <summary>
		/// Unlike Building, this also toggles the GameObject's active state and leaves the HP bar
		/// alone.
		/// </summary>
		public override void Appear()
		{
			if (!this.isVisible)
			{
				if (!this.building3D.gameObject.activeSelf)
				{
					this.building3D.gameObject.SetActive(true);
				}
				this.buildingModel.Appear();
				base.AppearStateEffects();
				this.isVisible = true;
			}
		}

		public override void Disappear()
		{
			if (this.isVisible)
			{
				if (this.building3D.gameObject.activeSelf)
				{
					this.building3D.gameObject.SetActive(false);
				}
				base.DisappearStateEffects();
				this.buildingModel.Disappear();
				this.isVisible = false;
			}
		}

		#endregion

		/// <summary>
		/// This hides only the model and leaves isVisible true, so a later Disappear still runs and
		/// deactivates building3D.
		/// </summary>
		private void DisappearByBreaking()
		{
			this.buildingModel.Disappear();
			this.isOpen = false;
		}
	}
}
