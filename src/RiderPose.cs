/// <summary>
/// Rider poses numbered explicitly from resting (0) to draglift (6).
/// </summary>
public enum RiderPose
{
    resting = 0,
    standing = 1,
    sitting = 2,
    leanForwards = 3,
    leanBackwards = 4,
    crouching = 5,
    draglift = 6
}
