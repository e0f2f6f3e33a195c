// Stand-in for the Mobile Native plug-in's dialog result (not here).

/// <summary>
/// The button a player chose in the rate prompt.
/// </summary>
public enum MNDialogResult
{
    RATED,
    REMIND,
    DECLINED
}
