/*
 * Holds the scroll-snap plus the two scorecard pages and two graph pages. Start clears Done and
 * disables the screen, so the screen begins hidden.
 */
using UnityEngine.UI.Extensions;

public class ScreenStats : Screen
{
    public HorizontalScrollSnap HorizontalScrollSnap;
    public PageBattingScorecard PageBattingScorecard;
    public PageBowlingScorecard PageBowlingScorecard;
    public PageGraphRunRate PageGraphRunRate;
    public PageGraphScoringComparison PageGraphScoringComparison;

    public bool Done { get; private set; }

    private bool willPollDone;

    public void Start()
    {
        Done = false;
        Disable();
    }

    public void Enable(bool willPollDone)
    {
    }

    public void ButtonDone_OnClick()
    {
    }
}
