using CarriedAway.Sandbox;
using UnityEngine;

namespace CarriedAway.TerrainGeneration
{
    /// <summary>
    /// Builds the background mountain range from its mesh settings: clamped Perlin noise plus the
    /// five Gaussian mountain groups, scaled by the height, with a rough surface and jittered grid
    /// points, coloured by the style's steepness materials.
    /// </summary>
    public class MountainGenerator : MonoBehaviour
    {
        public MountainMeshSettings meshSettings;
        public MountainStyleSettings styleSettings;
        public float xSeed;
        public float zSeed;

        private bool mNeedsGenerating = false;

        private void Update()
        {
            if (mNeedsGenerating)
            {
                generate();
            }
        }

        /// <summary>
        /// Deferred generation runs on the next Update, so seeds and settings set later in the
        /// same frame are used.
        /// </summary>
        public void GenerateMesh(bool now)
        {
            if (now)
            {
                generate();
            }
            else
            {
                mNeedsGenerating = true;
            }
        }

        public void RandomSeed()
        {
            xSeed = Random.Range(-100000, 100000);
            zSeed = Random.Range(-100000, 100000);
        }

        private void generate()
        {
            mNeedsGenerating = false;

            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            float spacing = meshSettings.pointSpacing;
            int nx = (int)(meshSettings.width / spacing) + 1;
            int nz = (int)(meshSettings.depth / spacing) + 1;
            // The jitter follows the seeds, so a loaded map gets the same mountains back.
            System.Random random = new System.Random((int)xSeed * 31 + (int)zSeed);
            float range = meshSettings.distortion * spacing;

            MeshFormer.SetSteepnessMaterials(styleSettings.steepnessMaterials, styleSettings.steepnessThresholds);
            MeshFormer.BeginTemplateMesh(nx, nz);
            for (int z = 0; z < nz; z++)
            {
                for (int x = 0; x < nx; x++)
                {
                    float localX = x * spacing;
                    float localZ = z * spacing;
                    // Points on the footprint's edge are not moved.
                    if (x > 0 && x < nx - 1 && z > 0 && z < nz - 1)
                    {
                        localX += ((float)random.NextDouble() * 2 - 1) * range;
                        localZ += ((float)random.NextDouble() * 2 - 1) * range;
                    }
                    Vector3 vertex = new Vector3(localX, getHeight(localX, localZ), localZ);
                    MeshFormer.TemplateMeshVertexHeight(x, z, meshSettings.topNearLeftPosition + vertex);
                }
            }

            Transform meshParent = new GameObject("Mountains Mesh").transform;
            meshParent.SetParent(transform, false);
            meshParent.gameObject.layer = gameObject.layer;
            MeshFormer.EndTemplateMesh(meshParent, meshSettings.distortion, false, false, false);
        }

        private float getHeight(float localX, float localZ)
        {
            MountainMeshSettings s = meshSettings;
            float sample = Mathf.PerlinNoise(localX * s.density + s.startXSeed + xSeed, localZ * s.density + s.startZSeed + zSeed);
            sample = Mathf.Clamp(sample, s.minHeight, s.maxHeight);

            // The groups are placed in fractions of the footprint.
            float u = localX / s.width;
            float v = localZ / s.depth;
            sample += gaussian(u, v, s.frontMountainX, s.frontMountainZ, s.frontMountainWidth, s.frontMountainDepth, s.frontMountainGaussianHeight);
            sample += gaussian(u, v, s.backMountain1X, s.backMountain1Z, s.backMountain1Width, s.backMountain1Depth, s.backMountain1GaussianHeight);
            sample += gaussian(u, v, s.backMountain2X, s.backMountain2Z, s.backMountain2Width, s.backMountain2Depth, s.backMountain2GaussianHeight);
            sample += gaussian(u, v, s.leftMountainX, s.leftMountainZ, s.leftMountainWidth, s.leftMountainDepth, s.leftMountainGaussianHeight);
            sample += gaussian(u, v, s.rightMountainX, s.rightMountainZ, s.rightMountainWidth, s.rightMountainDepth, s.rightMountainGaussianHeight);

            // Centred on 0, so the roughness is within half its height either way.
            float rough = (Mathf.PerlinNoise(localX * s.roughSurfaceDensity + xSeed, localZ * s.roughSurfaceDensity + zSeed) - 0.5f) * s.roughSurfaceHeight;
            return sample * s.height + rough;
        }

        private static float gaussian(float u, float v, float centreX, float centreZ, float width, float depth, float peak)
        {
            float du = (u - centreX) / width;
            float dv = (v - centreZ) / depth;
            return peak * (float)System.Math.Exp(-(du * du + dv * dv) / 2);
        }
    }
}
