/*
 * Drives the tournament home screen. On each Enable it reads the profile's tournament data and
 * fills the match header. It then shows either the next-match team panel or the in-progress panel
 * with live scores, followed by three summary panels for recent results, the top of the ladder and
 * upcoming fixtures. Load must run before Enable because it fetches the team-logo atlas and builds
 * the three panels that the Init methods fill. The option buttons and the public play handler only
 * raise events for subscribers, so this screen never navigates by itself. The ladder panel ranks
 * teams through ScreenTournamentLadder.GetLadder, so both screens order teams the same way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTournamentHome : Screen
{
    /// <summary>
    /// Raised by the button handlers below; each is null until something subscribes, which the
    /// handlers check before invoking.
    /// </summary>
    public event Action SelectedPlay;
    public event Action SelectedResults;
    public event Action SelectedLadder;
    public event Action SelectedFixture;
    /// <summary>
    /// Instantiated three times by CreateRows, so the prefab must carry a TournamentInfo component.
    /// </summary>
    public GameObject TournamentInfoPrefab;
    /// <summary>
    /// The plain TeamA/TeamB images belong to the next-match group and the Current ones to the
    /// in-progress group; Enable sets both sets to the home (A) and away (B) team every time.
    /// </summary>
    public Image ImageBackgroundTeamA;
    public Image ImageBackgroundTeamB;
    public Image ImageLogoTeamA;
    public Image ImageLogoTeamB;
    public Image ImageBackgroundTeamCurrentA;
    public Image ImageBackgroundTeamCurrentB;
    public Image ImageLogoTeamCurrentA;
    public Image ImageLogoTeamCurrentB;
    /// <summary>
    /// Filled only while a match is in progress, with team A being the side batting first.
    /// </summary>
    public Text CurrentTeamAScore;
    public Text CurrentTeamAOvers;
    public Text CurrentTeamBScore;
    public Text CurrentTeamBOvers;
    /// <summary>
    /// Parents for the results, ladder and fixture panels that CreateRows builds.
    /// </summary>
    public Transform ResultsTransfrom;
    public Transform LadderTransfrom;
    public Transform FixtureTransfrom;
    public Text NextOrCurrentGame;
    public Text PlayOrContinueMatch;
    /// <summary>
    /// Only one of these two groups is visible at a time, chosen in Enable by whether a match is in
    /// progress.
    /// </summary>
    public CanvasGroup CanvasGroupTeamsNext;
    public CanvasGroup CanvasGroupTeamsCurrent;
    public Text MatchInfo;

    /// <summary>
    /// Created once in Load and refilled on every Enable.
    /// </summary>
    private TournamentInfo tournamentInfoResults;
    private TournamentInfo tournamentInfoLadder;
    private TournamentInfo tournamentInfoFixture;

    private Atlas atlasTeamLogos;

    protected override void Load()
    {
        base.Load();

        // The lookup expects an atlas registered under this hashed name; every logo sprite on the
        // screen comes from it.
        atlasTeamLogos = AtlasManager.Instance.Atlases["AtlasTeamLogos".ToHash(true)];

        CreateRows();
    }

    private void CreateRows()
    {
        GameObject infoObject = Instantiate(TournamentInfoPrefab);
        tournamentInfoResults = infoObject.GetComponent<TournamentInfo>();
        RectTransform rectTransform = tournamentInfoResults.transform as RectTransform;
        // Passing false for worldPositionStays keeps the prefab's local layout inside the new
        // parent instead of preserving its world position.
        rectTransform.SetParent(ResultsTransfrom, false);

        infoObject = Instantiate(TournamentInfoPrefab);
        tournamentInfoLadder = infoObject.GetComponent<TournamentInfo>();
        rectTransform = tournamentInfoLadder.transform as RectTransform;
        rectTransform.SetParent(LadderTransfrom, false);

        infoObject = Instantiate(TournamentInfoPrefab);
        tournamentInfoFixture = infoObject.GetComponent<TournamentInfo>();
        rectTransform = tournamentInfoFixture.transform as RectTransform;
        rectTransform.SetParent(FixtureTransfrom, false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unity's bool conversion is false for a panel that was never created or is already
        // destroyed, so those panels are skipped.
        if (tournamentInfoResults)
            tournamentInfoResults.Option.onClick.RemoveListener(ButtonResults_OnClick);
        if (tournamentInfoLadder)
            tournamentInfoLadder.Option.onClick.RemoveListener(ButtonLadder_OnClick);
        if (tournamentInfoFixture)
            tournamentInfoFixture.Option.onClick.RemoveListener(ButtonFixture_OnClick);
        
    }

    public override void Enable()
    {
        base.Enable();

        // The cast yields null if the current scene is not a SceneStructure, and the nav-bar calls
        // below then throw.
        var sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;

        TournamentData tournamentData = profile.TournamentData;
        Gender gender = tournamentData.Gender;

        // The match at CurrentMatch is either about to start or already in progress; its teams,
        // venue and date fill the header in both branches.
        TournamentDatabase.Match currentMatch = TournamentDatabase.GetCurrentMatch(gender, tournamentData.CurrentMatch);

        sceneStructure.ScreenNavBar.ShowBackButton();
        sceneStructure.ScreenNavBar.HideHomeButton();

        
        // Non-null MatchData means a match was started and not finished, so the screen offers to
        // continue it.
        if (tournamentData.MatchData != null)
        {
            MatchData matchData = tournamentData.MatchData;

            sceneStructure.ScreenNavBar.Title.text = (gender == Gender.Male)? "BBL TOURNAMENT - " + currentMatch.Name + " IN PROGRESS" : "WBBL TOURNAMENT  - " + currentMatch.Name + " IN PROGRESS";
            PlayOrContinueMatch.text = "CONTINUE MATCH";
            EnableGroup(CanvasGroupTeamsCurrent);
            DisableGroup(CanvasGroupTeamsNext);

            // In the in-progress panel team A is the side batting first and team B the other side.
            TeamData teamBattingFirst = matchData.TeamBattingFirst;
            TeamData teamBowling = matchData.GetOtherTeam(teamBattingFirst);
            int teamBattingFirstBalls = teamBattingFirst.ValidBallsDelivered;
            int teamBowlingBalls = teamBowling.ValidBallsDelivered;

            // A side counts as having batted once it has any recorded delivery or any extras, so
            // extras alone are enough to show a score.
            bool hasBatted = teamBattingFirst.GetDeliveryData(false).Count > 0 || teamBattingFirst.Extras != 0;
            if (hasBatted)
            {
                // Wickets come first, then runs: 3 wickets for 87 runs shows "3/87".
                CurrentTeamAScore.text = string.Format("{0}/{1}", teamBattingFirst.Wickets, teamBattingFirst.Score);
                // Team A's overs come from the other side's ValidBallsDelivered, split into whole
                // overs and leftover balls: 45 balls shows "7/3 OVERS".
                CurrentTeamAOvers.text = string.Format("{0}/{1} OVERS", teamBowlingBalls / 6, teamBowlingBalls % 6);
            }
            else
            {
                CurrentTeamAScore.text = string.Empty;
                CurrentTeamAOvers.text = "YET TO BAT";
            }

            hasBatted = teamBowling.GetDeliveryData(false).Count > 0 || teamBowling.Extras != 0;
            if (hasBatted)
            {
                CurrentTeamBScore.text = string.Format("{0}/{1}", teamBowling.Wickets, teamBowling.Score);
                // Mirrors team A, so team B's overs use the first side's ball count.
                CurrentTeamBOvers.text = string.Format("{0}/{1} OVERS", teamBattingFirstBalls / 6, teamBattingFirstBalls % 6);
            }
            else
            {
                CurrentTeamBScore.text = string.Empty;
                CurrentTeamBOvers.text = "YET TO BAT";
            }
        }
        else
        {
            sceneStructure.ScreenNavBar.Title.text = (gender == Gender.Male) ? "BBL TOURNAMENT - " + currentMatch.Name : "WBBL TOURNAMENT - " + currentMatch.Name;
            PlayOrContinueMatch.text = "PLAY MATCH";
            EnableGroup(CanvasGroupTeamsNext);
            DisableGroup(CanvasGroupTeamsCurrent);
        }

        // Both groups get colours and logos even though only one is visible. TeamColors and
        // TeamLogoHashes are indexed by team index.
        ImageBackgroundTeamA.color = PlayerDatabase.TeamColors[currentMatch.HomeTeamIndex];
        ImageBackgroundTeamCurrentA.color = PlayerDatabase.TeamColors[currentMatch.HomeTeamIndex];
        ImageBackgroundTeamB.color = PlayerDatabase.TeamColors[currentMatch.AwayTeamIndex];
        ImageBackgroundTeamCurrentB.color = PlayerDatabase.TeamColors[currentMatch.AwayTeamIndex];

        ImageLogoTeamA.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[currentMatch.HomeTeamIndex]);
        ImageLogoTeamCurrentA.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[currentMatch.HomeTeamIndex]);
        ImageLogoTeamB.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[currentMatch.AwayTeamIndex]);
        ImageLogoTeamCurrentB.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[currentMatch.AwayTeamIndex]);

        // When the venue is the placeholder "TBD" the venue line is dropped and only the date is
        // shown.
        if(currentMatch.Venue != "TBD")
            MatchInfo.text = currentMatch.Venue + "\n" + currentMatch.Date;
        else
            MatchInfo.text = currentMatch.Date;
        
        // The panels are rebuilt on every Enable so they reflect results saved since the screen
        // was last shown.
        InitResults();
        InitLadder();
        InitFixture();
    }

    /// <summary>
    /// Public so UI buttons can call it; like the other handlers it does nothing when no listener
    /// is attached.
    /// </summary>
    public void ButtonPlay_OnClick()
    {
        if (SelectedPlay != null)
        {
            SelectedPlay();
        }
    }

    public void ButtonResults_OnClick()
    {
        if (SelectedResults != null)
        {
            SelectedResults();
        }
    }

    public void ButtonLadder_OnClick()
    {
        if (SelectedLadder != null)
        {
            SelectedLadder();
        }
    }

    public void ButtonFixture_OnClick()
    {
        if (SelectedFixture != null)
        {
            SelectedFixture();
        }
    }

    /// <summary>
    /// Fully shows a group and lets it receive clicks.
    /// </summary>
    private void EnableGroup(CanvasGroup group)
    {
        group.interactable = true;
        group.blocksRaycasts = true;
        group.alpha = 1;
    }

    /// <summary>
    /// Alpha 0 hides the group, and clearing interactable and blocksRaycasts stops its hidden
    /// buttons from catching clicks meant for the visible group.
    /// </summary>
    private void DisableGroup(CanvasGroup group)
    {
        group.interactable = false;
        group.blocksRaycasts = false;
        group.alpha = 0;
    }

    private void InitResults()
    {
        // Clearing listeners first keeps repeated Enable calls from stacking duplicate click
        // handlers.
        tournamentInfoResults.Option.onClick.RemoveAllListeners();
        tournamentInfoResults.Option.onClick.AddListener(ButtonResults_OnClick);
        tournamentInfoResults.OptionText.text = "VIEW RESULTS";
        tournamentInfoResults.HeaderText.text = "Last 3 Matches";

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;

        Gender gender = profile.TournamentData.Gender;

        TournamentInfoRow row;
        // Rows run newest first, counting back from the match before CurrentMatch. With
        // CurrentMatch 2, row A shows match 1, row B shows match 0 and row C is hidden.
        int matchIndex = tournamentData.CurrentMatch - 1;
        for (int row_i = 0; row_i < 3; row_i++)
        {
            int matchResultIndex = matchIndex - row_i;

            if (row_i == 0)
                row = tournamentInfoResults.rowA;
            else if (row_i == 1)
                row = tournamentInfoResults.rowB;
            else
                row = tournamentInfoResults.rowC;

            if (matchResultIndex >= 0)
            {
                // Results and the fixture lookup share the same match index, so the two must stay
                // aligned.
                TournamentMatchResult result = tournamentData.Results[matchResultIndex];
                TournamentDatabase.Match match = TournamentDatabase.GetCurrentMatch(gender, matchResultIndex);

                bool homeTeamWon = result.HomeTeamWon;
                // The winner's logo always goes in the left icon and the loser's in the right,
                // whichever side was home.
                int winnerIndex = homeTeamWon ? match.HomeTeamIndex : match.AwayTeamIndex;
                int loserIndex = homeTeamWon ? match.AwayTeamIndex : match.HomeTeamIndex;

                row.TeamAIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[winnerIndex]);
                row.TeamBIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[loserIndex]);
                row.TextColoum2.text = result.WonBy;

                row.TeamAIcon.enabled = true;
                row.TeamBIcon.enabled = true;
                // TextColoum1 is shown but never set here, so it keeps the text it has in the
                // prefab.
                row.TextColoum1.enabled = true;
                row.TextColoum2.enabled = true;
                // TextColoum0 carries text only for the fixture panel's finals placeholders.
                row.TextColoum0.enabled = false;
            }
            else
            {
                // Rows before the first match are blanked entirely.
                row.TextColoum0.enabled = false;
                row.TeamAIcon.enabled = false;
                row.TextColoum1.enabled = false;
                row.TeamBIcon.enabled = false;
                row.TextColoum2.enabled = false;
            }
        }
    }

    private void InitLadder()
    {
        tournamentInfoLadder.Option.onClick.RemoveAllListeners();
        tournamentInfoLadder.Option.onClick.AddListener(ButtonLadder_OnClick);
        tournamentInfoLadder.OptionText.text = "VIEW LADDER";
        tournamentInfoLadder.HeaderText.text = "Top 3";

        TournamentInfoRow row;

        // GetLadder returns every team sorted by points and then net run rate, with unplayed teams
        // last, so entries 0 to 2 are the leaders. Indexing them requires at least three teams.
        var ladder = ScreenTournamentLadder.GetLadder();
        for (int row_i = 0; row_i < 3; row_i++)
        {
            if (row_i == 0)
                row = tournamentInfoLadder.rowA;
            else if (row_i == 1)
                row = tournamentInfoLadder.rowB;
            else
                row = tournamentInfoLadder.rowC;

            var sortedLadderItem = ladder[row_i];

            // The ladder panel never uses the right icon.
            row.TeamBIcon.enabled = false;

            // Teams with no games are blanked, so before any match is played the panel shows no
            // rows.
            if (sortedLadderItem.Tally.Played > 0)
            {
                row.TeamAIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[sortedLadderItem.TeamIndex]);
                row.TextColoum1.text = PlayerDatabase.TeamNamesNoLoc[sortedLadderItem.TeamIndex].ToUpper();
                // 8 points shows "8pts", right-aligned.
                row.TextColoum2.text = string.Format("{0}pts", sortedLadderItem.Tally.Points);
                row.TextColoum2.alignment = TextAnchor.MiddleRight;

                row.TeamAIcon.enabled = true;
                row.TextColoum1.enabled = true;
                row.TextColoum2.enabled = true;
                row.TextColoum0.enabled = false;
            }
            else
            {
                row.TeamAIcon.enabled = false;
                row.TextColoum1.enabled = false;
                row.TextColoum2.enabled = false;
                row.TextColoum0.enabled = false;
            }
        }
    }

    private void InitFixture()
    {
        tournamentInfoFixture.Option.onClick.RemoveAllListeners();
        tournamentInfoFixture.Option.onClick.AddListener(ButtonFixture_OnClick);
        tournamentInfoFixture.OptionText.text = "VIEW FIXTURE";
        tournamentInfoFixture.HeaderText.text = "Next 3 Matches";

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;

        TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
        Gender gender = profile.TournamentData.Gender;
        int maxMatch = TournamentDatabase.GetMaxMatches(gender);
        // Regular-season fixtures are stored per gender, indexed by the Gender value.
        TournamentDatabase.Match[] tournamentBase = tournamentDatabase.TournamentBase[(int)gender];

        TournamentInfoRow row;
        // Fixtures start at CurrentMatch, the next match to play.
        int matchIndex = tournamentData.CurrentMatch;
        if(tournamentData.MatchData != null)
            matchIndex++; // Skip the match already in progress
        for (int row_i = 0; row_i < 3; row_i++)
        {
            int futureMatchIndex = matchIndex + row_i;

            if (row_i == 0)
                row = tournamentInfoFixture.rowA;
            else if (row_i == 1)
                row = tournamentInfoFixture.rowB;
            else
                row = tournamentInfoFixture.rowC;

            // Indices below maxMatch are regular-season matches read directly from tournamentBase.
            if (futureMatchIndex < maxMatch)
            {
                TournamentDatabase.Match match = tournamentBase[futureMatchIndex];

                row.TeamAIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[match.HomeTeamIndex]);
                row.TeamBIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[match.AwayTeamIndex]);
                row.TextColoum0.enabled = false;
                row.TextColoum1.text = "  V";
                row.TextColoum2.text = match.DateShort;
                row.TextColoum2.alignment = TextAnchor.MiddleRight;

                row.TeamAIcon.enabled = true;
                row.TextColoum1.enabled = true;
                row.TeamBIcon.enabled = true;
                row.TextColoum2.enabled = true;
            }
            else 
            {
                // Past the regular season the offset from maxMatch selects a finals match: 0 and 1
                // are the semi-finals and 2 is the final, matching the placeholder labels below.
                TournamentDatabase.Match finals = tournamentData.GetFinalsMatch(futureMatchIndex - maxMatch);
                if (finals != null)
                {
                    row.TeamAIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[finals.HomeTeamIndex]);
                    row.TeamBIcon.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[finals.AwayTeamIndex]);
                    row.TextColoum0.enabled = false;
                    row.TextColoum1.text = "  V";
                    row.TextColoum2.text = finals.DateShort;
                    row.TextColoum2.alignment = TextAnchor.MiddleRight;

                    row.TeamAIcon.enabled = true;
                    row.TextColoum1.enabled = true;
                    row.TeamBIcon.enabled = true;
                    row.TextColoum2.enabled = true;
                }
                else if (futureMatchIndex < maxMatch + 3)
                {
                    row.TextColoum0.enabled = true;
                    row.TeamAIcon.enabled = false;
                    row.TextColoum1.enabled = false;
                    row.TeamBIcon.enabled = false;
                    row.TextColoum2.enabled = false;
                    switch (futureMatchIndex - maxMatch)
                    {
                        case 0:
                            row.TextColoum0.text = (gender == Gender.Male) ? "BBL Semi Final 1" : "WBBL Semi Final 1";
                            break;
                        case 1:
                            row.TextColoum0.text = (gender == Gender.Male) ? "BBL Semi Final 2" : "WBBL Semi Final 2";
                            break;
                        case 2:
                            row.TextColoum0.text = (gender == Gender.Male) ? "BBL Final" : "WBBL Final";
                            break;
                    }
                    
                }
                else
                {
                    // Offsets of 3 or more lie beyond the final, so the row is hidden.
                    row.TextColoum0.enabled = false;
                    row.TeamAIcon.enabled = false;
                    row.TextColoum1.enabled = false;
                    row.TeamBIcon.enabled = false;
                    row.TextColoum2.enabled = false;
                }
            }
        }
    }
}
