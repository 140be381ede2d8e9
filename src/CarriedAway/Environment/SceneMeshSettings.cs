/*
 * Editor-created asset that pairs a language-keyed label and an enabled flag with foreground
 * terrain and background mountain settings.
 */
using CarriedAway.Lang;
using CarriedAway.Sandbox;
using UnityEngine;

namespace CarriedAway.Environment
{
	[CreateAssetMenu(menuName = "Scene Mesh Settings")]
	public class SceneMeshSettings : ScriptableObject
	{
		public StringSet.LanguageKey label;
		public bool enabled;
		public PlayTerrainPlugIn foreground;
		public MountainMeshSettings background;
	}
}
