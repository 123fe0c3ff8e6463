// Stand-in for UnityEngine.Mesh and MeshFilter: the mesh's arrays stored and returned as copies (as Unity does).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0], normalsValue = new Vector3[0];
        Vector2[] uvValue = new Vector2[0], uv2Value = new Vector2[0], uv3Value = new Vector2[0], uv4Value = new Vector2[0];
        Color[] colorsValue = new Color[0];
        int[] trianglesValue = new int[0];

        public Mesh() { }

        internal override Object CloneObject() { var m = new Mesh(); m.CopyFrom(this); return m; }
        void CopyFrom(Mesh o)
        {
            name = o.name;
            verticesValue = o.vertices; normalsValue = o.normals;
            uvValue = o.uv; uv2Value = o.uv2; uv3Value = o.uv3; uv4Value = o.uv4; colorsValue = o.colors;
            trianglesValue = o.triangles; bounds = o.bounds;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(verticesValue); } set { verticesValue = Copy(value); } }
        public Vector3[] normals { get { return Copy(normalsValue); } set { normalsValue = Copy(value); } }
        public Vector2[] uv { get { return Copy(uvValue); } set { uvValue = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(uv2Value); } set { uv2Value = Copy(value); } }
        public Vector2[] uv3 { get { return Copy(uv3Value); } set { uv3Value = Copy(value); } }
        public Vector2[] uv4 { get { return Copy(uv4Value); } set { uv4Value = Copy(value); } }
        public Color[] colors { get { return Copy(colorsValue); } set { colorsValue = Copy(value); } }
        /// <summary>
        /// Indices are not checked here; Unity rejects triangles that point past the vertex array,
        /// which RecalculateNormals would otherwise index out of range.
        /// </summary>
        public int[] triangles { get { return Copy(trianglesValue); } set { trianglesValue = Copy(value); } }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            verticesValue = new Vector3[0]; normalsValue = new Vector3[0];
            uvValue = new Vector2[0]; uv2Value = new Vector2[0]; uv3Value = new Vector2[0]; uv4Value = new Vector2[0];
            colorsValue = new Color[0]; trianglesValue = new int[0]; bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0) { bounds = default(Bounds); return; }
            var b = new Bounds(verticesValue[0], Vector3.zero);
            foreach (var v in verticesValue) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Vertex normals as the normalised sum of the face normals around each vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[verticesValue.Length];
            var s = trianglesValue;
            for (int i = 0; i + 2 < s.Length; i += 3)
            {
                var a = verticesValue[s[i]]; var b = verticesValue[s[i + 1]]; var c = verticesValue[s[i + 2]];
                var f = Vector3.Cross(b - a, c - a);
                n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normalsValue = n;
        }
    }

    public class MeshFilter : Component
    {
        Mesh sharedMeshValue;
        bool instanced;

        internal override Component CloneFor(GameObject go)
        {
            var f = (MeshFilter)base.CloneFor(go);
            f.instanced = false;
            return f;
        }

        public Mesh sharedMesh { get { return sharedMeshValue; } set { sharedMeshValue = value; instanced = false; } }
        /// <summary>This filter's own copy of the mesh, made on first use (as Unity does); a new empty mesh when there is none.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMeshValue == null) { sharedMeshValue = new Mesh(); instanced = true; }
                else if (!instanced)
                {
                    var src = sharedMeshValue;
                    sharedMeshValue = (Mesh)Instantiate(src);
                    sharedMeshValue.name = src.name + " Instance";
                    instanced = true;
                }
                return sharedMeshValue;
            }
            set { sharedMesh = value; }
        }
    }
}
