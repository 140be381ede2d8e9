/// <summary>
/// Reflection resolutions whose values equal their pixel sizes, from 128 to 1024.
/// </summary>
public enum ReflectionResolution
{
    _128 = 128,
    _256 = 256,
    _512 = 512,
    _1024 = 1024,
}
