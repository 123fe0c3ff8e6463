/*
 * Sets up a static map piece once in Init and never updates it afterwards; its facing gets a
 * random yaw of up to ten degrees either way.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Obstacle : Building
	{
		public override void Init (ref NoranecoPlugin.MapObject obj)
		{
			this.InitCommon (ref obj);
			this.InitPrefabBuilding3D<StaticBuildingModel> (ref obj);
			this.buildingModel.SetRenderQueue (2417);
			this.InitPosition3D (ref obj);

			// A zero direction keeps the default rotation; otherwise the 2D y component becomes
			// world z.
			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation = Quaternion.LookRotation (new Vector3 (obj.direction.x, 0, obj.direction.y));
			}
			this.object3D.transform.Rotate (0f, UnityEngine.Random.Range (-10f, 10f), 0f);
		}

		public override void Update (ref NoranecoPlugin.MapObject obj)
		{
		}
	}
}
