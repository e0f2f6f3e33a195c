/// <summary>
/// A player's role, read from the Role column of the players table.
/// </summary>
public enum Role
{
    AllRounder,
    Batsman,
    Bowler,
    WicketKeeper
}
