/// <summary>
/// Normal, Pro and Legend index rows 0 to 2 of Profile.BestFigures. The match code's Easy is the
/// same level as Normal.
/// </summary>
public enum Difficulty
{
    Normal,
    Pro,
    Legend,
    Easy = Normal
}
