/// <summary>
/// Preparation actions: Load 0, Unload 1, LoadAndDecode 2.
/// </summary>
public enum PreparationType
{
    Preparation_Load = 0,
    Preparation_Unload = 1,
    Preparation_LoadAndDecode = 2
}
