/*
 * Splits an existing link into two new links of the same kind that meet at a shared joint node,
 * and returns that joint for the caller to move. Init creates both links and throws them away if
 * their combined maximum length can't reach between the original endpoints. The links are kept in
 * static fields so that DeleteLast can remove them afterwards.
 */
using UnityEngine;

namespace CarriedAway.Builder {
	public class MultiLink {

		static Link mLink1, mLink2;

		public static Node Init(Link startingLink, GraphItemType graphItemType, GraphType graphType) {
			if (!GraphItem.CheckType(graphItemType, GraphItemType.Link)) return null;

			Node node1 = startingLink.node1;
			Node node2 = startingLink.node2;

			mLink1 = ResourceManager.GetResource<Link>(graphItemType, graphType);
			mLink2 = ResourceManager.GetResource<Link> (graphItemType, graphType);

			if (mLink1.properties.maxLength + mLink2.properties.maxLength <= Vector2.Distance (node1.position, node2.position)) {
				UnityEngine.Debug.Log (Vector2.Distance (node1.position, node2.position));
				mLink1.Delete ();
				mLink2.Delete ();
				return null;
			}

			mLink1.Init (node1);
			mLink2.Init (node2);

			mLink1.isPartOfMulti = true;
			mLink2.isPartOfMulti = true;

			// Link two's far end becomes link one's node2, so the two links share that node as
			// their joint.
			mLink2.node2 = mLink1.node2;
			mLink2.node2.isEditing = true;
			return mLink2.node2;
		}

		public static void DeleteLast () {
			if (mLink1 != null) {
				mLink1.Delete ();
			}
			if (mLink2 != null) {
				mLink2.Delete ();
			}
		}
	}
}
