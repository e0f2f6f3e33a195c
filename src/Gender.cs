/// <summary>
/// The value is the index into the per-gender rosters, leagues and player parts: Male 0, Female 1.
/// </summary>
public enum Gender
{
    Male,
    Female
}
