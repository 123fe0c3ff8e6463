/*
 * Draws one triangle from the public vertices and uvs arrays and rebuilds the mesh each frame into
 * this object's MeshFilter. It also advances a looping time value on the renderer's material.
 * Start must run before Update, because Start creates the mesh and finds the filter.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco {
    public class LineMeshRenderer : MonoBehaviour
    {
        public Mesh mesh;

        public Vector3[] vertices;
        public Vector2[] uvs;

        private MeshFilter meshFilter;
        private int[] triangles;
        private float time;

        public void Start ()
        {
            mesh = new Mesh();//Assign new mesh so that mesh in your scene is not modified.
            meshFilter = (MeshFilter)GetComponent("MeshFilter");
        }

        public void Update ()
        {
            mesh.Clear ();

            // Only indices 0, 1 and 2 are used, so vertices must hold at least three points; any
            // further points are not drawn.
            triangles = new int[3];
            triangles[0] = 0;
            triangles[1] = 1;
            triangles[2] = 2;

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.RecalculateNormals ();
            mesh.RecalculateBounds ();

            meshFilter.sharedMesh = mesh;
            meshFilter.sharedMesh.name = "LineMesh";

            //アニメーション
            UpdateAnimation();
        }

        public void SetColor(Color color1, Color color2)
        {
            // Reading Renderer.material gives this renderer its own material instance, so these
            // colours do not change other objects that share the material.
            GetComponent<Renderer>().material.SetColor("_Color1",color1);
            GetComponent<Renderer>().material.SetColor("_Color2",color2);
        }

        /// <summary>
        /// アニメーションを更新します。
        /// </summary>
        private void UpdateAnimation()
        {
            time += Time.deltaTime;
            // time wraps to 0 once it passes 1 second, so _AnimationTime stays between 0 and about
            // 1 and the animation repeats every second.
            if (time > 1.0f) { time = 0.0f; }
            GetComponent<Renderer>().material.SetFloat("_AnimationTime", time);
        }
    }
}
