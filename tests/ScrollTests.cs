/*
 * Tests the HorizontalScroll that ScreenQuickPlay builds for its club logos. Each test starts the
 * game, then either resets the strip's pages or simulates a tap on one page. The tests then check
 * which page is highlighted and that the content is offset by minus that page's local position,
 * which centres it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The quick-play screen's strip of club logos, as the menu scene builds it.
/// </summary>
public class ScrollTests
{
    private static HorizontalScroll TeamsStrip()
    {
        TestGame.Start();
        return TestGame.Find<ScreenQuickPlay>().HorizontalScrollTeams;
    }

    [Fact]
    public void AStripResetOnAStartingPageShowsThatPageAndHighlightsItOnce()
    {
        HorizontalScroll strip = TeamsStrip();
        var highlighted = new List<int>();
        strip.OnHighlightPage += page => highlighted.Add(page.PageIndex);

        // Resetting to page 2 must raise OnHighlightPage exactly once, for that page.
        strip.ResetPagePositions(2);

        Assert.Equal(2, strip.HighlightedPage.PageIndex);
        // The content offset is the negative of the page's x, so the page sits at the content's
        // origin.
        Assert.Equal(-strip.HighlightedPage.transform.localPosition.x, strip.Content.localPosition.x);
        Assert.Equal(new[] { 2 }, highlighted);
    }

    [Fact]
    public void AVerticalStripMovesToThePageTappedBesideTheHighlightedOne()
    {
        HorizontalScroll strip = TeamsStrip();
        strip.Vertical = true;
        strip.ResetPagePositions();
        // Inactive pages are included, so index 3 counts the pages that are hidden as well.
        ScrollPage tapped = strip.GetComponentsInChildren<ScrollPage>(true)[3];

        tapped.OnPointerDown(new PointerEventData());
        tapped.OnPointerUp(new PointerEventData());
        TestGame.Run(1f);

        // The strip animates, so after running frames the y offset is compared to 3 decimal
        // places.
        Assert.Equal(-tapped.transform.localPosition.y, strip.Content.localPosition.y, 3);
        Assert.Same(tapped, strip.HighlightedPage);
    }
}
