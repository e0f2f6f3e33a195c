/*
 * Lets the player pick a team, an opponent and a match length by swiping three scroll-snaps. On
 * start it writes the picks into the current match and raises SelectStartMatch. Start seeds the
 * snaps from the saved match. Page changes keep both team names current, grey out the opponent
 * page that equals the player's pick, and block the start button while the two match.
 * DisplayPlayerTeamOnly hides the opponent selector and moves the player's selector. The three
 * small selector classes only group scene references.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TeamSelector : MonoBehaviour
{
    public HorizontalScrollSnap ScrollSnap;
    public Text Heading;
    public Text TeamName;
    public CanvasGroup CanvasGroup;
}

public class OversSelector : MonoBehaviour
{
    public HorizontalScrollSnap ScrollSnap;
}

public class GenderSelector : MonoBehaviour
{
    public HorizontalScrollSnap ScrollSnap;
}

public class ScreenTeamSelect : Screen
{
    public event Action SelectStartMatch;
    public event Action SelectBack;

    public TeamSelector TeamSelectorA;
    public TeamSelector TeamSelectorB;
    public Button StartMatchButton;

    public OversSelector OversSelector;
    public GenderSelector GenderSelector;

    private Vector3 teamSelectorAPosition;

    public bool DisplayPlayerTeamOnly
    {
        get { return displayPlayerTeamOnly; }
        set
        {
            // Turning this on moves TeamSelectorA to world x = 0 and hides its heading. Turning it
            // off restores the position captured in Start, so the restore depends on Start having
            // run.
            displayPlayerTeamOnly = value;

            var canvasGroup = TeamSelectorB.CanvasGroup;
            RectTransform teamSelectorRect = TeamSelectorA.transform as RectTransform;
            Vector3 position = teamSelectorRect.position;

            if (value)
            {
                position.x = 0f;
                TeamSelectorA.Heading.enabled = false;

				// Hide opponent selector
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
				canvasGroup.alpha = 0f;
            }
            else
            {
                position = teamSelectorAPosition;
                TeamSelectorA.Heading.enabled = true;

				// Show opponent selector
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;
				canvasGroup.alpha = 1f;
            }

            teamSelectorRect.position = position;
        }
    }

    private bool displayPlayerTeamOnly = false;

    private void Start()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        MatchData matchData = profile.GetCurrentMatchData();
		RectTransform teamSelectorRect = TeamSelectorA.transform as RectTransform;
		teamSelectorAPosition = teamSelectorRect.position;
		TeamSelectorA.ScrollSnap.StartingScreen = matchData.Teams[0].TeamIndex;
		// If both saved teams share an index, the opponent starts on the next team and wraps
		// around: with 8 teams, index 7 becomes 0.
		TeamSelectorB.ScrollSnap.StartingScreen = matchData.Teams[0].TeamIndex == matchData.Teams[1].TeamIndex ? (matchData.Teams[0].TeamIndex + 1) % (int)PlayerDatabase.TeamName.Count : matchData.Teams[1].TeamIndex;
		TeamSelectorA.ScrollSnap.PageChanged += TeamA_OnPageChanged;
        TeamSelectorB.ScrollSnap.PageChanged += TeamB_OnPageChanged;
        TeamSelectorA.Heading.text = "Player";
        TeamSelectorB.Heading.text = "AI";
        SetTeamName(TeamSelectorA, TeamSelectorA.ScrollSnap.StartingScreen);
        SetTeamName(TeamSelectorB, TeamSelectorB.ScrollSnap.StartingScreen);

		// Pages run 20, 10, 5 overs, so any saved length other than 5 or 10 opens on page 0.
		switch (matchData.MaxOversChosen) 
		{
		case 5:  OversSelector.ScrollSnap.StartingScreen = 2; break;
		case 10: OversSelector.ScrollSnap.StartingScreen = 1; break;
		default: OversSelector.ScrollSnap.StartingScreen = 0; break;
		}
    }

    public void ButtonStartMatch_OnClick()
    {
        // Picks are written to the match only when a listener exists; without one, the press
        // changes nothing.
        if (SelectStartMatch != null)
        {
            ProfileManager profileManager = ProfileManager.Instance;
            Profile profile = profileManager.Profile;
            MatchData matchData = profile.GetCurrentMatchData();
            matchData.Teams[0].TeamIndex = TeamSelectorA.ScrollSnap.CurrentPage;
            matchData.Teams[1].TeamIndex = TeamSelectorB.ScrollSnap.CurrentPage;
			// Inverse of the mapping in Start: page 2 is 5 overs, page 1 is 10 overs, and any
			// other page is 20 overs.
			switch (OversSelector.ScrollSnap.CurrentPage) 
			{
				case 2: matchData.MaxOversChosen = 5; break;
				case 1: matchData.MaxOversChosen = 10; break;
				default: matchData.MaxOversChosen = 20; break;
			}

            SelectStartMatch();
        }
    }

    private void GreyOutSameTeam()
    {
        // Tints each opponent page's first child image grey when its page number equals the
        // player's current page. Pages that come back null are skipped.
        for (int i = 0; i < TeamSelectorB.ScrollSnap.Pages; ++i)
        {
            GameObject page = TeamSelectorB.ScrollSnap.GetPage(i);
            if (page != null)
            {
                Image img = page.transform.GetChild(0).GetComponent<Image>();
                if (TeamSelectorA.ScrollSnap.CurrentPage == i)
                {
                    img.color = Color.gray;
                }
                else
                {
                    img.color = Color.white;
                }
            }
        }
        // Equal pages mean the same team, so the opponent name greys out and the start button is
        // disabled.
        var greyOut = TeamSelectorA.ScrollSnap.CurrentPage == TeamSelectorB.ScrollSnap.CurrentPage;
        TeamSelectorB.TeamName.color = greyOut ? Color.gray : Color.white;
        StartMatchButton.interactable = !greyOut;
    }

    public void TeamA_OnPageChanged()
    {
        // In player-only mode the clash check is skipped, so the start button keeps whatever state
        // it had last.
        if (!displayPlayerTeamOnly)
        {
            GreyOutSameTeam();
        }
        SetTeamName(TeamSelectorA, TeamSelectorA.ScrollSnap.CurrentPage);
    }

    public void TeamB_OnPageChanged()
    {
        GreyOutSameTeam();
        SetTeamName(TeamSelectorB, TeamSelectorB.ScrollSnap.CurrentPage);
    }

    private void SetTeamName(TeamSelector teamSelector, int teamIndex)
    {
        // The page index is used directly as the team index, so page order must follow the team
        // order in PlayerDatabase.
        teamSelector.TeamName.text = PlayerDatabase.TeamNames2Lines[teamIndex];
    }

    public void ButtonBack_OnClick()
    {
        if (SelectBack != null)
        {
            SelectBack();
        }
    }

    public override void Enable()
    {
        base.Enable();
        // When the screen is shown, a clash is broken by moving the opponent one page on, wrapping
        // to page 0 after the last team.
        bool greyOut = TeamSelectorA.ScrollSnap.CurrentPage == TeamSelectorB.ScrollSnap.CurrentPage;
        if (greyOut)
        {
            int nextPage = (TeamSelectorB.ScrollSnap.CurrentPage + 1) % PlayerDatabase.TeamNames.Length;
            TeamSelectorB.ScrollSnap.GoToScreen(nextPage);
        }
    }
}
