/// <summary>
/// None is for a player the table gives no known bowling style.
/// </summary>
public enum BowlingStyle
{
    None,
    OffSpin,
    Orthodox,
    Medium,
    MediumFast,
    FastMedium,
    LegSpin,
    Fast,
    Unorthodox
}
