/*
 * Pairs a MeshTable with integer ids for vertices, uvs, colors, normals and triangles.
 */
using UnityEngine;
using LWF.UnityRenderer;

namespace Jalsato.Ville
{
    public class MeshInfo2
    {
        public MeshTable table;
        public int verticesId;
        public int uvId;
        public int uv2Id;
        public int colorsId;
        public int normalsId;
        public int trianglesId;
    }
}
