/*
 * Item kinds: Node, Link and Entity are bits 6–8, and each item adds a small index, e.g. Plank =
 * 128|1 = 129.
 */
namespace CarriedAway.Builder
{
	public enum GraphItemType
	{
		None = 0,

		Node = 1 << 6,
		Link = 1 << 7,
		Entity = 1 << 8,
		Plank = Link | 1,
		Log = Link | 2,
		Rope = Link | 3,
		Jump = Link | 4,
		Support = Link | 5,
		Wheel = Entity | 1,
		Bolt = Node | 1,
		Foundation = Node | 2,
		FoundationMapItem = Node | 3
	}
}
