/*
 * A building whose visibility is set on every Update from bit 0 of typeSpecific; while it is
 * hidden, the base Update is skipped.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class SpikeTrap : Building
	{
		public override void Init (ref NoranecoPlugin.MapObject obj)
		{
			base.Init (ref obj);

			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation = Quaternion.LookRotation (new Vector3 (obj.direction.x, 0, obj.direction.y));
			}
		}

		public override void Update (ref NoranecoPlugin.MapObject obj)
		{
			// For example, typeSpecific 6 has bit 0 clear, so the trap hides; 7 has it set, so the
			// trap shows.
			if ((obj.typeSpecific & 1) == 0) {
				this.Disappear ();
				return;
			}
			this.Appear ();

			base.Update (ref obj);
		}

		public override void Appear ()
		{
			if (!this.isVisible) {
				// The activeSelf check avoids redundant SetActive calls, and isVisible keeps the
				// model's appear from replaying more than once per change.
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
