/*
 * A saved wheel entity that adds a clockwise flag; the copy constructor takes only the item type
 * and node from a base save.
 */
using UnityEngine;

namespace CarriedAway.Builder {
	[System.Serializable]
	public class WheelSave : EntitySave{
		public bool clockwise;
		public WheelSave() {
		}

		public WheelSave(EntitySave es) {
			graphItemType = es.graphItemType;
			node = es.node;
		}
	}
}
