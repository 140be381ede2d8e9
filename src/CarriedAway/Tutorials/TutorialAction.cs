/*
 * Tutorial steps with implicit values, from Build (0) to RopeHandle (12).
 */
namespace CarriedAway.Tutorials
{
	public enum TutorialAction
	{
		Build,
		MultiBuild,
		Delete,
		MoveNode,
		Undo,
		Redo,
		Copy,
		Cut,
		ChangeGameMode,
		MultiMoveNode,
		Wait,
		BuildMapItem,
		RopeHandle
	}
}
