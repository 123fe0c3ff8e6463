/*
 * Builds flat meshes in the XZ plane that show a rectangular or fan-shaped area. Vertex colors
 * make each shape faint at the center and stronger at the rim. Awake ensures a MeshRenderer and
 * MeshFilter exist, so the Setting methods can assign a new mesh to innerMesh. Appear and
 * Disappear only toggle the renderer. OnDestroy frees whichever mesh the filter currently holds.
 */
using UnityEngine;

/// <summary>
/// 効果範囲表示オブジェクトのクラス
/// 
/// 攻撃範囲、効果範囲、影響範囲などの表示を担当する
/// 
/// </summary>
namespace Jalsato.Service.Noraneco.Map
{
	public class EffectAreaObject : MonoBehaviour
	{
		public const string PREFAB_PATH = "Assets3D/Others/AttackRange";
		
		// 表示
		private MeshRenderer innerRenderer;

		// 中身
		private MeshFilter innerMesh;

		// 色
		private static readonly Color outsideEnemyColor	= new Color( 0.862f, 0.156f, 0.156f, 0.392f );
		/// <summary>
		/// Same tint as the edge color, but with near-zero alpha, so each triangle fades from 0.019
		/// at the center to 0.392 at the rim.
		/// </summary>
		private static readonly Color insideEnemyColor	= new Color( 0.862f, 0.156f, 0.156f, 0.019f );

		// 状態
		public float halfLength = 0.0f;
		/// <summary>
		/// These public fields record the last requested sizes. The rectangle halves come from
		/// SettingRect; angle and radius come from SettingCircle, and angle is stored before
		/// clamping.
		/// </summary>
		public float halfWidth = 0.0f;
		public float angle = 0.0f;
		public float radius = 0.0f;
		

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <returns>void</returns>
		private void Awake()
		{
			innerRenderer = base.gameObject.GetComponent<MeshRenderer>();
			if (innerRenderer == null) {
				innerRenderer = base.gameObject.AddComponent<MeshRenderer>();
			}

			innerMesh = base.gameObject.GetComponent<MeshFilter>();
			if (innerMesh == null) {
				innerMesh = base.gameObject.AddComponent<MeshFilter>();
			}

		}

		/// <summary>
		/// 表示範囲が長方形の場合の表示をセットする
		/// </summary>
		/// <param name="halfZ">Half z.</param>
		/// <param name="halfX">Half x.</param>
		/// <returns>void</returns>
		public void SettingRect(float halfZ, float halfX) {
			halfLength = halfZ;
			halfWidth = halfX;

			Mesh mesh = new Mesh();

			// Each triangle fans from the center to one side of the rectangle. No vertices are
			// shared, so every triangle carries its own colors.
			int l = 3 * 4; // 三角形は３頂点を持つ。それを4つ

			Vector3[] vertices = new Vector3[ l ];
			int[] triangles = new int[ l ];
			Color[] colors = new Color[ l ];

			Vector3 centerPos = new Vector3( 0.0f, 0.0f, 0.0f );
			vertices[0] = centerPos;
			// Corners run (-x,+z), (+x,+z), (+x,-z), (-x,-z), which is clockwise seen from +y;
			// Unity treats that winding as front-facing.
			vertices[1] = new Vector3( -halfX, 0.0f,  halfZ );
			vertices[2] = new Vector3(  halfX, 0.0f,  halfZ );

			vertices[3] = centerPos;
			vertices[4] = vertices[2];
			vertices[5] = new Vector3(  halfX, 0.0f, -halfZ );

			vertices[6] = centerPos;
			vertices[7] = vertices[5];
			vertices[8] = new Vector3( -halfX, 0.0f, -halfZ );

			vertices[9] = centerPos;
			vertices[10] = vertices[8];
			vertices[11] = vertices[1];

			// i takes 2, 5, 8, 11, and index buffer entries equal vertex indices.
			for( int i=2; i<l; i+=3 ) {
				triangles[i-2] = i-2;
				triangles[i-1] = i-1;
				triangles[i] = i;

				colors[i-2] = insideEnemyColor;
				colors[i-1] = outsideEnemyColor;
				colors[i] = outsideEnemyColor;
			}

			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.colors = colors;

			innerMesh.mesh = mesh;
		}

		/// <summary>
		/// 表示範囲が扇型の場合の表示をセットする
		/// </summary>
		/// <param name="ang">Ang.</param>
		/// <param name="rad">Rad.</param>
		/// <returns>void</returns>
		public void SettingCircle( float ang, float rad ) {
			angle = ang;
			radius = rad;

			// The angle is clamped to 4.5–360 degrees, and 4.5 gives the minimum of 3 slices.
			if( ang < 4.5f ) {
				ang = 4.5f;
			}

			if( ang > 360.0f ) {
				ang = 360.0f;
			}

			Mesh mesh = new Mesh();

			// 描画部位にするのは３角形単位
			// 2半径と扇頭の１終点で３角形なので3.
			const float subdiv = 1.5f;

			// One triangle per 1.5 degrees, truncated. Example: 90 gives 60 triangles and 180
			// vertices; 100.7 gives 67 triangles covering only 100.5 degrees.
			int l  = (int)( ang / subdiv ) * 3;

			Vector3[] vertices = new Vector3[ l ];
			int[] triangles = new int[ l ];
			Color[] colors = new Color[ l ];

			// The sweep is centered on +z, with x = sin and z = cos, e.g. 90 spans -45 to +45.
			// With truncation it ends slightly short of +ang/2.
			float startAng = - ang / 2.0f;
			Vector3 prevEndPos = Vector3.zero;
			for(int i = 2;i < l;i += 3) {
				vertices[i-2] = Vector3.zero;
				// Each slice reuses the previous slice's end point, so neighbouring triangles meet
				// without gaps.
				if( i != 2 ) {
					vertices[i-1] = prevEndPos;
				} else {
					vertices[i-1] = new Vector3( Mathf.Sin( startAng * Mathf.Deg2Rad ) * rad, 0.0f, Mathf.Cos( startAng * Mathf.Deg2Rad ) * rad );
				}

				startAng += subdiv;
				vertices[i] = new Vector3( Mathf.Sin( startAng * Mathf.Deg2Rad ) * rad, 0.0f, Mathf.Cos( startAng * Mathf.Deg2Rad ) * rad );
				prevEndPos = vertices[i];
				triangles[i-2] = i-2;
				triangles[i-1] = i-1;
				triangles[i] = i;

				colors[i-2] = insideEnemyColor;
				colors[i-1] = outsideEnemyColor;
				colors[i] = outsideEnemyColor;
			}

			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.colors = colors;

			innerMesh.mesh = mesh;
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <returns>void</returns>
		public void Appear()
		{
			if ( innerRenderer != null ) {
				innerRenderer.enabled = true;
			}
		}

		/// <summary>
		/// 非表示
		/// </summary>
		/// <returns>void</returns>
		public void Disappear()
		{
			if ( innerRenderer != null ) {
				innerRenderer.enabled = false;
			}
		}

		
		#region Delegate Methods

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public void OnDestroy()
		{
			// Meshes created at runtime are not freed with their GameObject, so the current mesh
			// is destroyed explicitly.
			if( innerMesh != null && innerMesh.mesh != null ) {
				Object.Destroy( innerMesh.mesh );
			}
		}

		#endregion

	}
}
