/// <summary>
/// Source channel orderings, numbered explicitly 0 (Standard), 1 (Film), 2 (FuMa).
/// </summary>
public enum AkSourceChannelOrdering
{
    SourceChannelOrdering_Standard = 0,
    SourceChannelOrdering_Film = 1,
    SourceChannelOrdering_FuMa = 2
}
