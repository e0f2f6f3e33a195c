/// <summary>
/// None is for a player the table gives no bowling type.
/// </summary>
public enum BowlingType
{
    None,
    Pace,
    Spin
}
