/*
 * A destructible building with toggled visibility. Init builds a coloured-mesh model with
 * damage-colour meshes, UI, HP and state effects, and gives it a slightly random facing. Update
 * hides it when bit 0 of typeSpecific is clear; otherwise it shows the building and runs the base
 * update, HP and state effects. Breaking plays a burn effect and hides the model instead of
 * collapsing it.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class WireTrap : Building
	{
		public override void Init (ref NoranecoPlugin.MapObject obj)
		{
			// Starting visible means the first Update with bit 0 set calls Appear to no effect.
			this.isVisible = true;
			this.InitCommon (ref obj);

			this.InitPrefabBuilding3D<HasColorMeshModel> (ref obj);
			(this.buildingModel as HasColorMeshModel).CreateDamageColorMeshes (this.buildingModel.name);

			this.buildingModel.SetRenderQueue (2415);
			this.InitPosition3D (ref obj);
			this.InitAnimation ();

			//unit以外共通のインスタンス生成
			this.InitFieldObjectUI (ref obj, true, true);

			this.InitHp (ref obj);
			this.InitStateEffect ();

			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation = Quaternion.LookRotation (new Vector3 (obj.direction.x, 0, obj.direction.y));
			}
			// After the model is faced along the direction, a random yaw of up to ten degrees
			// either way is added.
			this.object3D.transform.Rotate (0f, UnityEngine.Random.Range (-10f, 10f), 0f);
		}

		public override void Update (ref NoranecoPlugin.MapObject obj)
		{
			if ((obj.typeSpecific & 1) == 0) {
				this.Disappear ();
				return;
			}
			this.Appear ();

			base.Update (ref obj);

			this.UpdateHp (ref obj);
			this.UpdateStateEffect ();
		}

		protected override void UpdateHp (ref NoranecoPlugin.MapObject obj)
		{
			if (OverallEffect.SharedInstance ().IsBattleEnd) {
				return;
			}
			if (!Settings.SharedInstance ().AllowedEnegySave ()) {
				if (obj.hp != this.prevHp) {
					if (this.prevHp > obj.hp) {
						this.buildingModel.ChangeDamageColor ();
					}
				}
			}

			base.UpdateHp (ref obj);
		}
		protected override void Break (ref NoranecoPlugin.MapObject obj)
		{
			GetEffectPlayer ().PlayEffect ("eff_a_burn_s");
			// Break only hides the model; the root stays active and isVisible is unchanged, so a
			// later Appear does not show it again unless Disappear has run first.
			this.buildingModel.Disappear ();
		}

		public override void Appear ()
		{
			if (!this.isVisible) {
				if (!this.building3D.gameObject.activeSelf) {
					this.building3D.gameObject.SetActive (true);
				}
				this.buildingModel.Appear ();
				this.AppearStateEffects ();
				this.isVisible = true;
			}
		}

		public override void Disappear ()
		{
			if (this.isVisible) {
				if (this.building3D.gameObject.activeSelf) {
					this.building3D.gameObject.SetActive (false);
				}
				this.DisappearStateEffects ();
				this.buildingModel.Disappear ();
				this.isVisible = false;
			}
		}
	}
}
