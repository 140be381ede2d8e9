/// <summary>
/// Panner type.
/// </summary>
public enum AkPannerType
{
    /// <summary>
    /// Ak2D is zero and therefore the default panner.
    /// </summary>
    Ak2D = 0, //  2D panning (Front / Rear)
    Ak3D = 1, //  3D Panning (Front / Rear / Top / Bottom)
}
