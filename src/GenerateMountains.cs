/*
 * Declares two asset types that hold editor-tunable data and have no behaviour.
 * MountainMeshSettings groups footprint size, position, noise and rough-surface values, plus five
 * parameter groups for front, two back, left and right mountains; each group holds a position, an
 * extent and a signed height. MountainStyleSettings holds steepness thresholds and materials in
 * two separate lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


	[CreateAssetMenu(menuName = "Mountain Mesh Settings")]
	public class MountainMeshSettings : ScriptableObject
	{
		/// <summary>
		/// Footprint values are ints and each defaults to 100.
		/// </summary>
		[Header("Footprint Size")] public int width = 100;
		public int depth = 100;
		public int height = 100;

		[Header("Position")] public Vector3 topNearLeftPosition = Vector3.zero;

		[Header("Mountain Generation Settings")]
		[Range(0.0f, 0.05f)]
		public float density = 0.01f;
		[Range(0.1f, 500)]
		public float pointSpacing = 10f;
		public float startXSeed;
		public float startZSeed;
		[Range(0.0f, 1.0f)]
		public float minHeight;
		[Range(0.0f, 1.0f)]
		public float maxHeight = 1.0f;

		[Header("Rough surface")]
		[Range(0.0f, 0.1f)]
		public float roughSurfaceDensity;
		public float roughSurfaceHeight;
		[Range(0.0f, 2f)] 
		public float distortion = 0.2f;

		[Header("Front Mountains")] 
		[Range(0.0f, 1.0f)]
		public float frontMountainX = 0.5f;

		[Range(0.0f, 1.0f)]
		public float frontMountainZ = 0.8f;

		[Range(0.01f, 2f)]
		public float frontMountainWidth = 1f;

		[Range(0.01f, 2f)]
		public float frontMountainDepth = 0.2f;

		[Range(-1.0f, 1f)]
		public float frontMountainGaussianHeight = 1f;

		[Header("Back Mountains 1")] 
		[Range(0.0f, 1.0f)]
		public float backMountain1X = 0.5f;

		[Range(0.0f, 1.0f)]
		public float backMountain1Z = 0.8f;

		[Range(0.01f, 2f)]
		public float backMountain1Width = 1f;

		[Range(0.01f, 2f)]
		public float backMountain1Depth = 0.2f;

		[Range(-1.0f, 1f)]
		public float backMountain1GaussianHeight = 1f;

		[Header("Back Mountains 2")] 
		[Range(0.0f, 1.0f)]
		public float backMountain2X = 0.5f;

		[Range(0.0f, 1.0f)]
		public float backMountain2Z = 0.8f;

		[Range(0.01f, 2f)]
		public float backMountain2Width = 1f;

		[Range(0.01f, 2f)]
		public float backMountain2Depth = 0.2f;

		[Range(-1.0f, 1f)]
		public float backMountain2GaussianHeight = 1f;

		[Header("Left Mountains")]
		[Range(0.0f, 1.0f)]
		public float leftMountainX = 0.1f;

		[Range(0.0f, 1.0f)]
		public float leftMountainZ = 0.5f;

		[Range(0.01f, 2f)]
		public float leftMountainWidth = 0.1f;

		[Range(0.01f, 2f)]
		public float leftMountainDepth = 1f;

		[Range(-1.0f, 1f)]
		public float leftMountainGaussianHeight = 1f;

		[Header("Right Mountains")]
		[Range(0.0f, 1.0f)]
		public float rightMountainX = 0.9f;

		[Range(0.0f, 1.0f)]
		public float rightMountainZ = 0.5f;

		[Range(0.01f, 2f)]
		public float rightMountainWidth = 0.1f;

		[Range(0.01f, 2f)]
		public float rightMountainDepth = 1f;

		[Range(-1.0f, 1f)]
		public float rightMountainGaussianHeight = 1f;
	}


	[CreateAssetMenu(menuName = "Mountain Style Settings")]
	public class MountainStyleSettings : ScriptableObject
	{
		/// <summary>
		/// The two lists are independent: nothing here keeps them the same length or in matching
		/// order.
		/// </summary>
		public List<float> steepnessThresholds;
		public List<Material> steepnessMaterials;
	}
