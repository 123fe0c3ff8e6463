/*
 * Drives a destructible map building: Init builds the base model, UI, HP and state effects, and
 * each Update stops early when UpdateActivationState returns false, otherwise refreshing HP and
 * effects with a damage-colour flash when HP drops.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class PipeTrap : Building
	{
		public override void Init (ref NoranecoPlugin.MapObject obj)
		{
			base.Init (ref obj);
			this.buildingModel.SetRenderQueue (2413);

			// The same energy-saving setting also gates the damage-colour flash in UpdateHp.
			if (!Settings.SharedInstance ().AllowedEnegySave ()) {
				this.buildingModel.CreateSharedMaterial ();
			}

			//unit以外共通のインスタンス生成
			this.InitFieldObjectUI (ref obj, false, true);

			this.InitHp (ref obj);
			this.InitStateEffect ();

			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation = Quaternion.LookRotation (new Vector3 (obj.direction.x, 0, obj.direction.y));
			}
		}

		public override void Update (ref NoranecoPlugin.MapObject obj)
		{
			if (!this.UpdateActivationState (ref obj)) {
				return;
			}

			base.Update (ref obj);

			this.UpdateHp (ref obj);
			this.UpdateStateEffect ();
		}

		protected override void UpdateHp (ref NoranecoPlugin.MapObject obj)
		{
			// Once the battle has ended, HP changes are ignored entirely: neither the flash nor
			// the base HP handling runs.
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
			GetEffectPlayer ().PlayEffect ("eff_a_burn01");

			this.buildingModel.Collapse ();
		}
	}
}
