/*
 * Keeps a registry of item prefabs, looked up first by graph type and then by item type, and hands
 * out either new instances or the prefabs themselves. Awake sorts the resources list, filled in
 * the inspector, into Tower and Jump lookups, and every static accessor reads that lookup through
 * the singleton instance. The class also tracks the item type and graph type currently chosen for
 * building, and checks placements against each level's resource limits.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder {
	public class ResourceManager : SingletonA<ResourceManager> {

		public List<GameObject> resources = new List<GameObject>();
		/// <summary>
		/// Maps graph type to a lookup from item type to prefab. It is filled only in Awake, from
		/// the two dictionaries below.
		/// </summary>
		private Dictionary<GraphType, Dictionary<GraphItemType, GameObject>> mItems = new Dictionary<GraphType, Dictionary<GraphItemType, GameObject>>();
		private Dictionary<GraphItemType, GameObject> towerDict = new Dictionary<GraphItemType, GameObject>();
		private Dictionary<GraphItemType, GameObject> groundDict = new Dictionary<GraphItemType, GameObject>();
		public static GraphType currentGraphType;
		public static GraphItemType currentItemType = GraphItemType.Plank;

		/// <summary>
		/// Built fresh on every read by scanning resources for limited items. Any item whose type
		/// isn't Tower is filed under Jump. Add throws if two limited items in one group share an
		/// item type.
		/// </summary>
		public static Dictionary<GraphType, Dictionary<GraphItemType, Sprite>> limitedResourceTypeSprites {
			get {
				Dictionary<GraphType, Dictionary<GraphItemType, Sprite>> ret = new Dictionary<GraphType, Dictionary<GraphItemType, Sprite>>();
				Dictionary<GraphItemType, Sprite> towers = new Dictionary<GraphItemType, Sprite>();
				Dictionary<GraphItemType, Sprite> ground = new Dictionary<GraphItemType, Sprite>();

				instance.resources.ForEach(e => {
					GraphItem item = e.GetComponentInChildren<GraphItem>();
					if (item.properties.limitedResource == true) {
						if (item.graphType == GraphType.Tower) {
							towers.Add(item.graphItemType, item.icon);
						} else { //Ground
							ground.Add(item.graphItemType, item.icon);
						}
					}
				});
				ret.Add(GraphType.Tower, towers);
				ret.Add(GraphType.Jump, ground);
				return ret;
			}
		}

		void Awake() {
			// Items whose graph type is neither Tower nor Jump are not indexed. A repeated item
			// type within one graph type makes Add throw.
			foreach (GameObject obj in resources) {
				GraphItem graphItem = obj.GetComponentInChildren<GraphItem>();
				if (graphItem.graphType == GraphType.Tower) {
					towerDict.Add(graphItem.graphItemType, obj);
				}
				if (graphItem.graphType == GraphType.Jump) {
					groundDict.Add(graphItem.graphItemType, obj);
				}
			}
			mItems.Add(GraphType.Tower, towerDict);
			mItems.Add(GraphType.Jump, groundDict);
		}

		public static T GetResource<T>(GraphItemType graphItemType, GraphType graphType) where T : GraphItem {
			checkTypeExistsInLookup(graphItemType, graphType);
			
			// The copy is parented to this manager with worldPositionStays false, so it keeps the
			// prefab's local transform relative to the manager.
			GameObject obj = Instantiate(instance.mItems[graphType][graphItemType], instance.transform, false);
			return obj.GetComponentInChildren<T>();
		}

		public static GraphType GetGraphTypeForItem(GraphItemType type) {
			if (instance.mItems[GraphType.Jump].ContainsKey(type)) {
				return GraphType.Jump;
			} else if (instance.mItems[GraphType.Tower].ContainsKey(type)) {
				return GraphType.Tower;
			} else {
				throw new Exception("GraphItemType type given doesn't exist!");
			}
		}

		public static T GetResourcePrefab<T>(GraphItemType graphItemType) where T: GraphItem {
			// Jump is checked before Tower, so an item type registered under both resolves to
			// Jump, the same as in GetGraphTypeForItem.
			if (instance.mItems[GraphType.Jump].ContainsKey(graphItemType)) {
				return instance.mItems[GraphType.Jump][graphItemType].GetComponentInChildren<T>();
			} else if (instance.mItems[GraphType.Tower].ContainsKey(graphItemType)) {
				return instance.mItems[GraphType.Tower][graphItemType].GetComponentInChildren<T>();
			} else {
				throw new Exception("GraphItemType type given doesn't exist in Resource Manager lookup");
			}
		}

		public static T GetResourcePrefab<T>(GraphItemType graphItemType, GraphType graphType) where T : GraphItem {
			checkTypeExistsInLookup(graphItemType, graphType);
			return instance.mItems[graphType][graphItemType].GetComponentInChildren<T>();
		}

		public static GraphItemProperties GetResourceProperties(GraphItemType graphItemType)
		{
			// This searches the raw resources list rather than the lookup and takes the first
			// match. With no match, obj is null.
			GameObject obj = instance.resources.Find(e => e.GetComponentInChildren<GraphItem> ().graphItemType == graphItemType);
			return obj.GetComponentInChildren<GraphItem>().properties;
		}

		static void checkTypeExistsInLookup(GraphItemType type, GraphType graphType) {
			if (!instance.mItems[graphType].ContainsKey(type)) {
				throw new Exception("GraphItemType type given doesn't exist in Resource Manager lookup");
			}
		}

		public static bool EnoughResources(GraphItemType type, bool multi=false) {
			// A maximum of -1 means unlimited. With multi set, one more item is counted. For
			// example, with max 3 and current 3, multi gives 4 <= 3, which is false, and without
			// multi it gives 3 <= 3, which is true.
			int max = LevelSettingsEditorMode.GetResourceMax(type);
			if (max == -1 ) return true;
			int current = Graph.CountType(type);
			if (multi) return current+1 <= max;
			return current <= max;
		}

		public static void SetItemType(GraphItemType graphItemType, GraphType graphType) {
			// The graph's mode changes only when the graph type differs from the previous one; a
			// change of item type alone doesn't trigger it.
			bool switchGraph = !currentGraphType.Equals(graphType);
			currentGraphType = graphType;
			currentItemType = graphItemType;
			if (switchGraph) {
				Graph.ChangeToMode(currentGraphType);
			}
		}
	}
}
