using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// Builds terrain meshes in one of two ways: a template grid of nx by nz vertices filled one
    /// vertex at a time, or a free list of triangles. Every triangle takes the steepness material
    /// that matches its slope.
    /// </summary>
    public static class MeshFormer
    {
        private static List<Material> mMaterials;
        private static List<float> mThresholds;

        private static Vector3[,] mGrid;
        private static int mNx;
        private static int mNz;

        private static List<Vector3> mTriangleCorners = new List<Vector3>();

        /// <summary>
        /// The thresholds are slope angles in degrees (0 is flat, 90 is upright) in ascending
        /// order, one per material. A triangle takes the material of the highest threshold its
        /// slope reaches, or the first material when it reaches none.
        /// </summary>
        public static void SetSteepnessMaterials(List<Material> materials, List<float> thresholds)
        {
            mMaterials = materials;
            mThresholds = thresholds;
        }

        public static void BeginTemplateMesh(int nx, int nz)
        {
            mNx = nx;
            mNz = nz;
            mGrid = new Vector3[nx, nz];
        }

        public static void TemplateMeshVertexHeight(int x, int z, Vector3 v)
        {
            mGrid[x, z] = v;
        }

        /// <summary>
        /// Puts the grid's mesh under the parent, two triangles per cell. With reduceVerts
        /// the cells share their corner vertices; without it every triangle has its own three, so
        /// each face is shaded flat. The distortion is already in the vertices, and no grid lines
        /// are drawn, so parallelDistortion and showMeshGrid change nothing here.
        /// </summary>
        public static void EndTemplateMesh(Transform parent, float parallelDistortion, bool showMeshGrid, bool generateMeshColliders, bool reduceVerts)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();

            if (reduceVerts)
            {
                for (int z = 0; z < mNz; z++)
                {
                    for (int x = 0; x < mNx; x++)
                    {
                        vertices.Add(mGrid[x, z]);
                    }
                }
            }

            for (int z = 0; z < mNz - 1; z++)
            {
                for (int x = 0; x < mNx - 1; x++)
                {
                    // Pairs of (x, z): two triangles, clockwise seen from above, so they face up.
                    int[] corners = { x, z, x, z + 1, x + 1, z + 1, x, z, x + 1, z + 1, x + 1, z };
                    for (int i = 0; i < corners.Length; i += 2)
                    {
                        if (reduceVerts)
                        {
                            triangles.Add(corners[i + 1] * mNx + corners[i]);
                        }
                        else
                        {
                            triangles.Add(vertices.Count);
                            vertices.Add(mGrid[corners[i], corners[i + 1]]);
                        }
                    }
                }
            }

            form(parent, vertices, triangles, true, generateMeshColliders);
        }

        public static void BeginMesh()
        {
            mTriangleCorners.Clear();
        }

        /// <summary>
        /// The corners are kept in the given order; clockwise seen from a side is the front face.
        /// </summary>
        public static void MakeTri(Vector3 a, Vector3 b, Vector3 c)
        {
            mTriangleCorners.Add(a);
            mTriangleCorners.Add(b);
            mTriangleCorners.Add(c);
        }

        /// <summary>
        /// Puts the triangles made since BeginMesh under the parent, without a collider.
        /// </summary>
        public static void FormMesh(Transform parent)
        {
            List<Vector3> vertices = new List<Vector3>(mTriangleCorners);
            List<int> triangles = new List<int>();
            for (int i = 0; i < vertices.Count; i++)
            {
                triangles.Add(i);
            }

            form(parent, vertices, triangles, false, false);
        }

        /// <summary>
        /// Each steepness material gets its own child object holding the triangles of that
        /// material, on the parent's layer. UVs are the world X and Z seen from above for grids,
        /// and X and Y seen from the front for free triangles, one unit per texture repeat.
        /// </summary>
        private static void form(Transform parent, List<Vector3> vertices, List<int> triangles, bool uvFromAbove, bool addCollider)
        {
            int nMaterials = mMaterials == null ? 1 : Mathf.Max(1, mMaterials.Count);
            List<List<int>> parts = new List<List<int>>();
            for (int i = 0; i < nMaterials; i++)
            {
                parts.Add(new List<int>());
            }

            for (int i = 0; i < triangles.Count; i += 3)
            {
                Vector3 a = vertices[triangles[i]];
                Vector3 b = vertices[triangles[i + 1]];
                Vector3 c = vertices[triangles[i + 2]];
                List<int> part = parts[steepnessMaterial(a, b, c, nMaterials)];
                part.Add(triangles[i]);
                part.Add(triangles[i + 1]);
                part.Add(triangles[i + 2]);
            }

            Vector2[] uvs = new Vector2[vertices.Count];
            for (int i = 0; i < uvs.Length; i++)
            {
                Vector3 v = vertices[i];
                uvs[i] = uvFromAbove ? new Vector2(v.x, v.z) : new Vector2(v.x, v.y);
            }

            for (int i = 0; i < nMaterials; i++)
            {
                if (parts[i].Count == 0)
                {
                    continue;
                }

                Mesh mesh = new Mesh();
                mesh.vertices = vertices.ToArray();
                mesh.uv = uvs;
                mesh.triangles = parts[i].ToArray();
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                GameObject go = new GameObject(string.Format("Steepness {0}", i));
                go.transform.SetParent(parent, false);
                go.layer = parent.gameObject.layer;
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
                if (mMaterials != null && i < mMaterials.Count)
                {
                    meshRenderer.sharedMaterial = mMaterials[i];
                }
                if (addCollider)
                {
                    go.AddComponent<MeshCollider>().sharedMesh = mesh;
                }
            }
        }

        private static int steepnessMaterial(Vector3 a, Vector3 b, Vector3 c, int nMaterials)
        {
            // The face normal of a clockwise triangle; its angle from up is the slope.
            Vector3 normal = Vector3.Cross(b - a, c - a);
            float slope = Mathf.Atan2(Mathf.Sqrt(normal.x * normal.x + normal.z * normal.z), normal.y) * Mathf.Rad2Deg;
            int material = 0;
            for (int i = 0; mThresholds != null && i < mThresholds.Count && i < nMaterials; i++)
            {
                if (slope >= mThresholds[i])
                {
                    material = i;
                }
            }
            return material;
        }
    }
}
