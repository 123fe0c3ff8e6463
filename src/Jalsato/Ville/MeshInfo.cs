/*
 * `MeshInfo` holds the per-vertex arrays and triangle indices of one mesh. `MeshTable` holds lists
 * of such arrays, grouped by element type.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;

namespace Jalsato.Ville
{
public class MeshInfo {
    public Vector3[] vertices;
    public Vector2[] uv;
    public Vector2[] uv2;
    public Color[] color;
    public Vector3[] normals;
    public int[] triangles;
}

public class MeshTable {
    public List<Vector2[]> vec2Array;
    public List<Vector3[]> vec3Array;
    public List<int[]> intArray;
    public List<Color[]> colorArray;
}
}
