/*
 * Draws concentric rings with one LineRenderer, one ring per Radius entry, and places a text label
 * showing each radius beside its ring. Init must run first: it reparents and scales the object,
 * grabs components and sizes the position buffer, then CreatePoints fills that buffer ring by ring
 * and calls CreateNumber once per ring.
 */
using UnityEngine;

namespace Jalsato.Viewer
{
	public class ViewerNaviCircle : MonoBehaviour
	{
		public int Segments;
		public int[] Radius;
		private LineRenderer line;
		private TextMesh text;

		public void Init(ViewerObject parent)
		{
			// Passing through the map root first fixes the world rotation to the map's, which the
			// next reparent keeps.
			transform.SetParent (Jalsato.Service.Noraneco.Map.MapRootObject3D.Instance.transform);
			transform.localRotation = Quaternion.identity;
			transform.SetParent(parent.playGameObject.transform);
			transform.localPosition = Vector3.zero;
			transform.localScale = parent.model.GetEffectScale ();
			line = this.gameObject.GetComponent<LineRenderer>();
			text = this.gameObject.GetComponent<TextMesh> ();
			line.numPositions = (Segments + 1) * Radius.Length;
			line.useWorldSpace = false;
			CreatePoints();
		}

		void CreatePoints()
		{
			float x = 0f;
			float y = 0f;
			float z = 0f;
			float angle = 0f;
			int j = 0;
			for (int i = 0; i < Radius.Length; i++) {
				angle = 0f;
				// Ring i fills indices (Segments+1)*i up to (Segments+1)*(i+1)-1; e.g. Segments=4
				// plots 0, 90, 180, 270 and 360 degrees, repeating the start to close the loop.
				while (j - (Segments + 1) * i < (Segments + 1)) {
					x = Mathf.Sin (Mathf.Deg2Rad * angle) * Radius [i];
					z = Mathf.Cos (Mathf.Deg2Rad * angle) * Radius [i];
					line.SetPosition (j, new Vector3 (x, y, z));
					angle += (360f / Segments);
					j++;
				}
			
				// After the loop x and z hold the 360-degree point, so each label sits near (0,
				// r).
				CreateNumber (i, x, z);
			}
		}

		void CreateNumber(int j, float x, float z) 
		{
			GameObject obj = new GameObject("Number_" + j);
			obj.transform.SetParent (this.transform);
			obj.transform.localPosition = new Vector3 (x, 1.3f ,z);
			obj.transform.localScale = Vector3.one;
			TextMesh txt = obj.AddComponent<TextMesh> ();

			txt.GetComponent<MeshRenderer> ().sharedMaterial = this.text.GetComponent<MeshRenderer> ().sharedMaterial;
			txt.text = Radius [j].ToString ();
			txt.font = text.font;
			txt.characterSize = text.characterSize;
			txt.lineSpacing = text.lineSpacing;
			txt.alignment = text.alignment;
			txt.anchor = text.anchor;
			obj.AddComponent<ViewerNumber> ();
		}
		public void ChangeVisiblity(bool visible)
		{
			this.gameObject.SetActive(visible);
		}

		public void Update()
		{

		}
	}
}
