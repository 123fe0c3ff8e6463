/*
 * Each frame turns a label to match the map camera's facing direction while keeping its own
 * position.
 */
using UnityEngine;

namespace Jalsato.Viewer
{
	public class ViewerNumber : MonoBehaviour
	{
		public void Update()
		{
			var lookPos = this.transform.position;
			this.transform.position = MapCamera.Instance.transform.position;
			this.transform.LookAt (MapCamera.Instance.transform.position + MapCamera.Instance.transform.forward);
			this.transform.position = lookPos;
		}
	}
}
