/// <summary>
/// The opponents on the quick-play team select screen, in the order of its buttons, which is the
/// team index order of PlayerDatabase.TeamName.
/// </summary>
public enum Teams
{
    LightWeaver,
    Sunraiser,
    Fabrictown,
    Galacticore,
    Nuberran,
    Katina,
    Danville,
    Dundaga
}
