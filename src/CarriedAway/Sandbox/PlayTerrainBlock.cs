/*
 * Builds a row of terrain meshes along z from the block list held by meshSettings, and answers
 * spatial queries about them through static getters on the single instance. The code needs this
 * order: desiredWidth and startX are set, SetVars sizes each block and finds the starting z, Init
 * links neighbours and caches edge rows, then Generate runs. Generate builds at once or defers to
 * the next Update. The private generate chains the blocks so each starts at the z where the
 * previous one ended, then raises a terrain-changed event.
 */
using CarriedAway.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
	public class PlayTerrainBlock : SingletonA<PlayTerrainBlock>
	{
		public MountainStyleSettings styleSettings;
		public PlayTerrainPlugIn meshSettings;

		public bool showMeshGrid;
		public bool generateMeshColliders;
		public bool reduceVerts;
		[HideInInspector]
		public float desiredWidth; // (x - borderSize) to (x + borderSize) = width, 
								   // not (x) to (x + borderSize) = width
		[HideInInspector]
		public float startX;
		/// <summary>
		/// These forward to the meshSettings asset, so every block's sizing follows that asset the
		/// next time SetVars runs.
		/// </summary>
		public float borderSize { get { return meshSettings.borderSize; } }
		public float tentBottomY { get { return meshSettings.tentBottomY; } }
		public AnimationCurve tentRolloffCurve { get { return meshSettings.tentRolloffCurve; } }
		public List<TerrainBlock> terrainBlocks { get { return meshSettings.terrainBlocks; } }

		/// <summary>
		/// Passed to SetSeed at the start of every generate, so the random offsets drawn while
		/// generating repeat for the same seed and block settings.
		/// </summary>
		public int RNGSeed = 0;

		/// <summary>
		/// Front z of the first block: SetVars sets it from the centred block, and generate then
		/// advances it to each block's end z.
		/// </summary>
		private float mCurrentMeshZPosition = 0;
		/// <summary>
		/// Deferred-generation flag polled by Update.
		/// </summary>
		private bool mNeedsGenerating = false;

		private void Update()
		{
			// Several Generate calls in one frame collapse into one build, because generate clears
			// the flag before doing any work.
			if (mNeedsGenerating)
			{
				generate();
			}
		}

		public void Generate(bool now = false)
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

		public void SetVars()
		{
			// totalElseDepths[i] is the summed depth of enabled blocks before index i. A value is
			// added even for disabled blocks so the list stays aligned with terrainBlocks indices.
			List<float> totalElseDepths = new List<float>();
			float totalElseDepth = 0;
			mCurrentMeshZPosition = 0;

			// Front to back
			int nxBlocks = terrainBlocks.Count;
			for (int i = 0; i < nxBlocks; i++)
			{
				totalElseDepths.Add(totalElseDepth);
				TerrainBlock terrainBlock = terrainBlocks[i];
				if (terrainBlock.enabled == false) { continue; }
				// Example: depth 10, spacing 2 gives 4 steps. With desiredWidth 20, border 5 and
				// ratio 0.5, (20 + 10) * 0.5 = 15 adds 7 more steps. A first or last block adds
				// (int)(5 / 2) = 2, so 13 steps and 26 units deep.
				int nzTerrainBlock = (int)(terrainBlock.depth / terrainBlock.pointSpacing) - 1;
				// Apply the additional depth on width
				if (terrainBlock.addAdditionalDepthOnWidth)
				{
					float totalWidth = (desiredWidth + borderSize * 2) * terrainBlock.depthToWidthRatio;
					nzTerrainBlock += (int)(totalWidth / terrainBlock.pointSpacing);
				}
				// Apply the borderSize if it is the front or back block
				if (i == 0 || i == nxBlocks - 1)
				{
					// With a single block, it is both first and last, but the border is added only
					// once.
					nzTerrainBlock += (int)(borderSize / terrainBlock.pointSpacing);
				}

				float depthTerrainBlock = nzTerrainBlock * terrainBlock.pointSpacing;

				// If several blocks are centred, the last enabled one wins; with none, the start
				// stays 0. Example: 30 units before a 26-deep block with offset 0 gives -30 - 13 =
				// -43, putting its middle at z 0.
				if (terrainBlock.centreThisBlock)
				{
					mCurrentMeshZPosition = -totalElseDepth - depthTerrainBlock / 2 + terrainBlock.centreThisBlockOffset;
				}

				totalElseDepth += depthTerrainBlock;
			}

			// Back to front
			for (int i = 0; i < nxBlocks; i++)
			{
				// Each block gets the total depth of all enabled blocks and the depth before it.
				// zBorderDirection marks the first index as -1 and the last as 1; a lone block
				// gets -1.
				if (terrainBlocks[i].enabled == false) { continue; }
				// Apply the borderSize if it is the front or back block
				int zBorderDirection = 0;
				if (i == 0)
				{
					zBorderDirection = -1;
				}
				else if (i == nxBlocks - 1)
				{
					zBorderDirection = 1;
				}

				terrainBlocks[i].SetVars(
					desiredWidth,
					startX,
					mCurrentMeshZPosition,
					borderSize,
					tentBottomY,
					tentRolloffCurve,
					totalElseDepth,
					zBorderDirection,
					totalElseDepths[i]);
			}
		}

		public void Init()
		{
			// Neighbours are linked first; the edge rows cached by block Init use positions set in
			// SetVars, so SetVars has to run before this.
			setPrevNextBlocks();
			int nxBlocks = terrainBlocks.Count;
			for (int i = 0; i < nxBlocks; i++)
			{
				if (terrainBlocks[i].enabled == false) { continue; }
				terrainBlocks[i].Init();
			}
		}

		private void generate()
		{
			mNeedsGenerating = false;

			MeshFormer.SetSteepnessMaterials(styleSettings.steepnessMaterials, styleSettings.steepnessThresholds);

			// Unity's Destroy is deferred to the end of the frame, so old children still exist
			// while the new meshes are built.
			destroyChildElements();

			// Random seeds
			SetSeed(RNGSeed);
			int nxBlocks = terrainBlocks.Count;
			for (int i = 0; i < nxBlocks; i++)
			{
				TerrainBlock block = terrainBlocks[i];
				if (block.enabled == false) { continue; }
				// Each block returns its end z, which becomes the next block's start. Because this
				// overwrites mCurrentMeshZPosition, SetVars has to run again before another build
				// to restart from the centred front.
				mCurrentMeshZPosition = block.Generate(
					0,
					mCurrentMeshZPosition,
					transform,
					showMeshGrid,
					generateMeshColliders,
					reduceVerts);
			}

			EventManager.TriggerEvent(GameEvent.MapEditorTerrainChanged);
		}

		private void setPrevNextBlocks()
		{
			int nxBlocks = terrainBlocks.Count;
			// For each enabled block, finds the nearest enabled non-transition block on each side;
			// the ends get null.
			for (int ibc = 0; ibc < nxBlocks; ibc++)
			{
				if (terrainBlocks[ibc].enabled == false) { continue; }
				TerrainBlock prevBlock = null;
				TerrainBlock nextBlock = null;

				// Find next
				for (int ix = ibc + 1; ix < nxBlocks; ix++)
				{
					TerrainBlock block = terrainBlocks[ix];
					if (block.enabled == false) { continue; }
					if (block is TransitionTerrainBlock) { continue; }
					nextBlock = block;
					break;
				}

				// Find prev
				for (int ix = ibc - 1; ix >= 0; ix--)
				{
					TerrainBlock block = terrainBlocks[ix];
					if (block.enabled == false) { continue; }
					if (block is TransitionTerrainBlock) { continue; }
					prevBlock = block;
					break;
				}

				terrainBlocks[ibc].SetPrevNextBlocks(prevBlock, nextBlock);
			}
		}

		#region Random Seed

		public void RandomSeed()
		{
			// The integer overload excludes the maximum, so seeds fall in -255 to 254. Every
			// block, enabled or not, then redraws its offsets.
			SetSeed(UnityEngine.Random.Range(-255, 255));
			terrainBlocks.ForEach(e => { e.RandomSeed(); });
		}

		public void SetSeed(int seed)
		{
			RNGSeed = seed;
			UnityEngine.Random.InitState(RNGSeed);
		}

		#endregion Random Seed

		#region Static Getters

		/// <summary>
		/// Returns the first block whose z range strictly contains pos.z, or null. Disabled blocks
		/// are checked too.
		/// </summary>
		public static TerrainBlock GetTerrainBlock(Vector3 pos)
		{
			TerrainBlock returnBlock = null;

			int nBlocks = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Count;
			for (int i = 0; i < nBlocks; i++)
			{
				if (SingletonA<PlayTerrainBlock>.instance.terrainBlocks[i].ContainsPoint(pos))
				{
					returnBlock = SingletonA<PlayTerrainBlock>.instance.terrainBlocks[i];
					break;
				}
			}

			return returnBlock;
		}

		public static List<Vector2> GetUpSlopeLineIntersection(Vector2 p1, Vector2 p2)
		{
			// Returns an empty list when no up-slope block exists.
			TerrainBlock block = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is UpSlopeTerrainBlock);

			if (block == null) { return new List<Vector2>(); }

			return block.GetLineIntersection(p1, p2);
		}

		public static Bounds GetUpSlopeBounds()
		{
			TerrainBlock block = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is UpSlopeTerrainBlock);
			// Stays a zero-size box at the origin when no up-slope block exists.
			Bounds bounds = new Bounds();

			if (block != null)
			{
				float minX = block.minX;
				float maxX = block.maxX;
				float minY = block.minY;
				float maxY = block.maxY;
				float minZ = block.minZ;
				float maxZ = block.maxZ;

				Vector3 centre = new Vector3((minX + maxX) / 2, (minY + maxY) / 2, (minZ + maxZ) / 2);
				Vector3 extents = new Vector3(maxX - centre.x, maxY - centre.y, maxZ - centre.z);

				bounds.center = centre;
				bounds.extents = extents;
			}

			return bounds;
		}

		public PolygonCollider2D GetUpSlopeCollider()
		{
			UpSlopeTerrainBlock block
				= SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is UpSlopeTerrainBlock) as UpSlopeTerrainBlock;

			// This is the collider made by the block's last add2DColliderAtZ call.
			return block.collider;
		}

		public PolygonCollider2D GetDownSlopeCollider()
		{
			DownSlopeTerrainBlock block
				= SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is DownSlopeTerrainBlock) as DownSlopeTerrainBlock;

			return block.collider;
		}

		/// <summary>
		/// Toggles the down-slope block together with the block listed just before it. SetVars,
		/// Init and generate skip disabled blocks, so the change shows after those run again.
		/// </summary>
		public void SetDownSlopeOnOff(bool enabled)
		{
			TerrainBlock block = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is DownSlopeTerrainBlock);
			TerrainBlock prevBlock
				= SingletonA<PlayTerrainBlock>.instance.terrainBlocks[SingletonA<PlayTerrainBlock>.instance.terrainBlocks.IndexOf(block) - 1];
			block.enabled = enabled;
			prevBlock.enabled = enabled;
		}

		/// <summary>
		/// Union of every listed block's extents, including disabled ones. An empty list gives a
		/// zero-size box.
		/// </summary>
		public static Bounds GetBounds()
		{
			Bounds bounds = new Bounds();
			int nTerrainBlocks = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Count;

			if (nTerrainBlocks > 0)
			{
				TerrainBlock frontBlock = SingletonA<PlayTerrainBlock>.instance.terrainBlocks[0];
				TerrainBlock backBlock = SingletonA<PlayTerrainBlock>.instance.terrainBlocks[(nTerrainBlocks - 1)];

				// Sentinels that the first block's values replace.
				float minX = 10000000;
				float maxX = -10000000;
				float minY = 10000000;
				float maxY = -10000000;
				float minZ = 10000000;
				float maxZ = -10000000;

				for (int i = 0; i < nTerrainBlocks; i++)
				{
					TerrainBlock block = SingletonA<PlayTerrainBlock>.instance.terrainBlocks[i];
					minX = Mathf.Min(minX, block.minX);
					maxX = Mathf.Max(maxX, block.maxX);
					minY = Mathf.Min(minY, block.minY);
					maxY = Mathf.Max(maxY, block.maxY);
					minZ = Mathf.Min(minZ, block.minZ);
					maxZ = Mathf.Max(maxZ, block.maxZ);
				}

				Vector3 centre = new Vector3((minX + maxX) / 2, (minY + maxY) / 2, (minZ + maxZ) / 2);
				Vector3 extents = new Vector3(maxX - centre.x, maxY - centre.y, maxZ - centre.z);

				bounds.center = centre;
				bounds.extents = extents;
			}

			return bounds;
		}

		public static List<Vector2> GetUpSlopePoints()
		{
			TerrainBlock block = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is UpSlopeTerrainBlock);
			if (block == null) { return new List<Vector2>(); }
			// These are the surface points from the block's last collider build.
			return block.GetColliderPoints();
		}

		#endregion Static Getters

		#region Tidy

		private void destroyChildElements()
		{
			// Removes the meshes and colliders from the previous build, which generate parents
			// under this transform.
			foreach (Transform child in transform)
			{
				Destroy(child.gameObject);
			}
		}

		#endregion Tidy
	}
}
