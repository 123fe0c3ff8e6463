/*
 * Works like the other destructible buildings, but Update also turns the model toward
 * obj.direction, and only when that direction changes; when UpdateActivationState returns false,
 * rotation, base update, HP and effects are all skipped.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Turret : Building
	{
		private Vector3 prevDirection;

		public override void Init (ref NoranecoPlugin.MapObject obj)
		{
			base.Init (ref obj);
			this.buildingModel.SetRenderQueue (2411);

			if (!Settings.SharedInstance ().AllowedEnegySave ()) {
				this.buildingModel.CreateSharedMaterial ();
			}

			//unit以外共通のインスタンス生成
			this.InitFieldObjectUI (ref obj, false, false);

			this.InitHp (ref obj);
			this.InitStateEffect ();

			// Starting at zero means the first non-zero direction triggers a turn, while a zero
			// direction on the first frame does not.
			this.prevDirection = Vector3.zero;
		}

		public override void Update (ref NoranecoPlugin.MapObject obj)
		{
			if (!this.UpdateActivationState (ref obj)) {
				return;
			}

			this.UpdateRotation (ref obj);
			base.Update (ref obj);

			this.UpdateHp (ref obj);
			this.UpdateStateEffect ();
		}

		private void UpdateRotation (ref NoranecoPlugin.MapObject obj)
		{
			if (obj.direction != this.prevDirection) {
				this.buildingModel.Turning (obj.direction, 0f, 0f);
				this.prevDirection = obj.direction;
			}
		}

		protected override void UpdateHp (ref NoranecoPlugin.MapObject obj)
		{
			if (OverallEffect.SharedInstance ().IsBattleEnd) {
				return;
			}
			if (!Settings.SharedInstance ().AllowedEnegySave ()) {
				if (obj.hp != this.prevHp) {
					// Only a drop flashes: prevHp 80 with hp 50 flashes, but prevHp 50 with hp 80
					// does not.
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
