/// <summary>
/// Bus hierarchy flags: bits 0 and 1, plus bit 7 (128) for IsMaster.
/// </summary>
public enum AkBusHierarchyFlags
{
    AkBusHierarchy_Primary = (1 << 0),
    AkBusHierarchy_Secondary = (1 << 1),
    AkBusHierarchy_IsMaster = (1 << 7)
}
