/*
 * Shows the end-of-innings scorecard for the match held by the current gameplay scene. It has two
 * team tabs (TeamButtons 0 and 1), a batting panel and a bowling panel, and a third team button
 * (TeamButtons 2) that names the team whose card would be shared. Enable picks which innings to
 * show first. SetTeamInfo then colours the tabs and refreshes each PageScorecard, and Team_Press
 * shows a panel, which calls RefreshShareTeam. The share label depends on both showingBatting and
 * Showing2ndInnings, so every path that changes either flag ends by calling RefreshShareTeam.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class ScreenScorecard : Screen
{
    [System.Serializable]
    public struct TeamButton
    {
        public Animator Animator;
        public Button Button;
        public Text Name;
        public Image Logo;
        public Image Background;
        public Image PlayerIcon;
    }

    public PageScorecard[] Scorecards;
    public TeamButton[] TeamButtons;
    public Animator[] PageIcons;

    public Button ButtonBack;
    public Image BattingScoreBackground;
    public Image BowlingScoreBackground;
    public Image BattingScorecardBackground;
    public Image BowlingScorecardBackground;

    public CanvasGroup BattingCanvasGroup;
    public CanvasGroup BowlingCanvasGroup;
    public CanvasGroup TopBarCanvasGroup;
    public CanvasGroup BackCanvasGroup;
    public CanvasGroup ShareBattingCanvasGroup;
    public CanvasGroup ShareBowlingCanvasGroup;
    public CanvasGroup Team1CanvasGroup;
    public CanvasGroup Team2CanvasGroup;
    public CanvasGroup ShareBarCanvasGroup;

    public Text BattingMatchType;
    public Text BowlingMatchType;

    public Button SwitchScorecardButton;
    /// <summary>
    /// True when the panels describe the second innings, in which case tab A shows the team batting
    /// second. Set by Enable and flipped by SwitchScorecard.
    /// </summary>
    private bool Showing2ndInnings = false;

    public System.Action OnExit { get; set; }

    /// <summary>
    /// Holds the team batting first at 0 and the other team at 1. Enable, SetTeamInfo and
    /// RefreshShareTeam each rewrite it in that same order.
    /// </summary>
    private TeamData[] teamData;
    private Atlas atlasTeamLogos;

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();

        // In Unity, Escape also catches the Android back key, and it leaves through the same
        // OnExit callback as Exit_Click.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Exit_Click();
        }
    }

    protected override void Load()
    {
        base.Load();

        // Sized for exactly two teams, matching the two team tabs.
        teamData = new TeamData[2];
        atlasTeamLogos = AtlasManager.Instance.Atlases["AtlasTeamLogos".ToHash()];
    }
    bool showingBatting = false;
    MatchData matchData;
    string shareTeamName;

    public override void Enable()
    {
        base.Enable();

        ScreenManager.Instance.ScreenBackground.Enable();
        ScreenManager.Instance.GetScreen("ScreenNavBar".ToHash()).Disable();

        SceneGameplay gameplay = SceneManager.Instance.CurrentScene as SceneGameplay;

        matchData = gameplay.matchData;
        var diff = matchData.Difficulty;

        string heading = string.Format("DIFFICULTY: {0}", diff.ToString().ToUpper());
        BattingMatchType.text = heading;
        BowlingMatchType.text = heading;

        var battingTeam = matchData.TeamBattingFirst;
        teamData[0] = battingTeam;
        var bowlingTeam = matchData.GetOtherTeam(battingTeam);
        teamData[1] = bowlingTeam;

        // Opens on the second innings in a super over. It also does so once the side batting first
        // is no longer batting and has a nonzero BowlingOrderCount. Otherwise the switch button is
        // hidden and only the first innings is shown.
        if (matchData.SuperOver || (matchData.BattingTeam != matchData.TeamBattingFirst && battingTeam.BowlingOrderCount != 0))
        {
            SwitchScorecardButton.gameObject.SetActive(true);
            Showing2ndInnings = true;
        }
        else
        {
            SwitchScorecardButton.gameObject.SetActive(false);
            Showing2ndInnings = false;
        }

        // Shows both share buttons and hides the share bar before the first refresh.
        EnableGroup(ShareBattingCanvasGroup);
        EnableGroup(ShareBowlingCanvasGroup);
        DisableGroup(ShareBarCanvasGroup);

        // Team info is set first. Team_Press(0) then selects tab A and shows the batting panel,
        // and that step sets the share button's team.
        SetTeamInfo();
        Team_Press(0);
        // The share-team button is always drawn in its selected state.
        TeamButtons[2].Animator.SetBool("Selected", true);
        TeamButtons[2].Animator.SetTrigger("Normal");
    }

    public void Exit_Click()
    {
        // With no subscriber, exiting does nothing.
        if (OnExit != null)
        {
            OnExit();
        }
    }

    public void Team_Press(int index)
    {
        // Maps 0 to 1 and 1 to 0, so exactly one of the two tabs ends up selected.
        int otherIndex = (index + 1) & 1;
        TeamButtons[index].Animator.SetBool("Selected", true);
        TeamButtons[index].Animator.SetTrigger("Normal");

        TeamButtons[otherIndex].Animator.SetBool("Selected", false);
        TeamButtons[otherIndex].Animator.SetTrigger("Normal");

        if (index == 0)
        {
            ShowBatting();
        }
        else
        {
            ShowBowling();
        }
    }

    /// <summary>
    /// The innings counts as finished when any one of three things holds. The bowling side has
    /// delivered the full allotment of valid balls (20 overs gives 20 × 6 = 120). The batting side
    /// has lost 10 wickets. Or the side batting second has passed the first side's score, though
    /// level scores do not count.
    /// </summary>
    private bool IsInningsComplete(TeamData battingTeam, TeamData bowlingTeam, TeamData teamBattingFirst, TeamData teamBattingSecond, int maxOversChosen)
    {
        return bowlingTeam.ValidBallsDelivered >= maxOversChosen * 6 ||
               battingTeam.Wickets == 10 ||
               teamBattingSecond.Score > teamBattingFirst.Score;
    }

    private void SetTeamInfo()
    {
        bool inningComplete = false;
        var battingTeam = matchData.TeamBattingFirst;
        teamData[0] = battingTeam;
        var bowlingTeam = matchData.GetOtherTeam(battingTeam);
        teamData[1] = bowlingTeam;
        var teamBattingFirst = battingTeam;
        var teamBattingSecond = bowlingTeam;

        // Tab A gets the side that batted in the shown innings, and tab B gets its opponent.
        int teamAIndex = Showing2ndInnings ? teamBattingSecond.TeamIndex : teamBattingFirst.TeamIndex;
        int teamBIndex = Showing2ndInnings ? teamBattingFirst.TeamIndex : teamBattingSecond.TeamIndex;


        TeamButton teamButton1 = TeamButtons[0];
        TeamButton teamButton2 = TeamButtons[1];
        teamButton1.Name.text = PlayerDatabase.TeamNames2Lines[teamAIndex];
        teamButton1.Background.color = PlayerDatabase.TeamColors[teamAIndex];
        teamButton1.Logo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[teamAIndex]);
        // The player icon is visible only on the human team's tab. In the second innings that is
        // tab A when the human batted second; in the first innings it is tab A when the human
        // batted first.
        teamButton1.PlayerIcon.color = (Showing2ndInnings && matchData.HumanTeamIndex != matchData.TeamBattingFirstIndex) || (!Showing2ndInnings && matchData.HumanTeamIndex == matchData.TeamBattingFirstIndex) ? Color.white : Color.clear;

        teamButton2.Name.text = PlayerDatabase.TeamNames2Lines[teamBIndex];
        teamButton2.Background.color = PlayerDatabase.TeamColors[teamBIndex];
        teamButton2.Logo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[teamBIndex]);
        teamButton2.PlayerIcon.color = (Showing2ndInnings && matchData.HumanTeamIndex == matchData.TeamBattingFirstIndex) || (!Showing2ndInnings && matchData.HumanTeamIndex != matchData.TeamBattingFirstIndex) ? Color.white : Color.clear;

        // Both score headers and the batting card take tab A's colour; only the bowling card takes
        // tab B's.
        BattingScoreBackground.color = PlayerDatabase.TeamColors[teamAIndex];
        BowlingScoreBackground.color = PlayerDatabase.TeamColors[teamAIndex];
        BowlingScorecardBackground.color = PlayerDatabase.TeamColors[teamBIndex];
        BattingScorecardBackground.color = PlayerDatabase.TeamColors[teamAIndex];
        if (Showing2ndInnings)
        {
            // In the second innings the batting and bowling roles swap: the side batting second is
            // passed as batting and the side batting first as bowling. The first and second
            // arguments keep their order so the run-chase test still compares the right totals.
            inningComplete = IsInningsComplete(bowlingTeam, battingTeam, battingTeam, bowlingTeam, matchData.MaxOversChosen);
        }
        else
        {
            inningComplete = IsInningsComplete(battingTeam, bowlingTeam, battingTeam, bowlingTeam, matchData.MaxOversChosen);
        }

        for (int i = 0; i < Scorecards.Length; ++i)
        {
            var scorecard = Scorecards[i];
            // For cards 0 and 1, the second-innings view swaps the teams: card 0 gets teamData[1]
            // and card 1 gets teamData[0].
            scorecard.Refresh(matchData, teamData[Showing2ndInnings ? ((i + 1) & 1) : i], inningComplete);
        }
    }

    public void SwitchScorecard()
    {
        // The current tab is kept and only the innings flips, so the share label has to be rebuilt
        // as well.
        Showing2ndInnings = !Showing2ndInnings;
        SetTeamInfo();
        RefreshShareTeam();
    }

    private void RefreshShareTeam()
    {
        var battingTeam = matchData.TeamBattingFirst;
        teamData[0] = battingTeam;
        var bowlingTeam = matchData.GetOtherTeam(battingTeam);
        teamData[1] = bowlingTeam;
        var teamBattingFirst = battingTeam;
        var teamBattingSecond = bowlingTeam;

        int teamAIndex = teamBattingFirst.TeamIndex;
        int teamBIndex = teamBattingSecond.TeamIndex;

        TeamButton teamButton = TeamButtons[2];
        // Picks the team batting second for the bowling panel in the first innings or the batting
        // panel in the second innings. Otherwise it picks the team batting first. For example, the
        // batting panel in the first innings names the side that batted first.
        if ((showingBatting && Showing2ndInnings) || (!showingBatting && !Showing2ndInnings))
        {
            teamButton.Name.text = PlayerDatabase.TeamNames2Lines[teamBIndex];
            teamButton.Background.color = PlayerDatabase.TeamColors[teamBIndex];
            teamButton.Logo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[teamBIndex]);
            teamButton.PlayerIcon.color = matchData.HumanTeamIndex != matchData.TeamBattingFirstIndex ? Color.white : Color.clear;
            // This single-line name becomes the prefix of the text posted by ShareBatting and
            // ShareBowling.
            shareTeamName = PlayerDatabase.TeamNames[teamBIndex];
        }
        else
        {
            teamButton.Name.text = PlayerDatabase.TeamNames2Lines[teamAIndex];
            teamButton.Background.color = PlayerDatabase.TeamColors[teamAIndex];
            teamButton.Logo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[teamAIndex]);
            teamButton.PlayerIcon.color = matchData.HumanTeamIndex == matchData.TeamBattingFirstIndex ? Color.white : Color.clear;
            shareTeamName = PlayerDatabase.TeamNames[teamAIndex];
        }
    }

    public void ShowBatting()
    {
        // A CanvasGroup at alpha 0 can still take input, so interactable and blocksRaycasts are
        // switched together with alpha.
        BattingCanvasGroup.alpha = 1f;
        BattingCanvasGroup.interactable = true;
        BattingCanvasGroup.blocksRaycasts = true;

        BowlingCanvasGroup.alpha = 0f;
        BowlingCanvasGroup.interactable = false;
        BowlingCanvasGroup.blocksRaycasts = false;

        showingBatting = true;
        RefreshShareTeam();
    }
    public void ShowBowling()
    {
        BattingCanvasGroup.alpha = 0f;
        BattingCanvasGroup.interactable = false;
        BattingCanvasGroup.blocksRaycasts = false;

        BowlingCanvasGroup.alpha = 1f;
        BowlingCanvasGroup.interactable = true;
        BowlingCanvasGroup.blocksRaycasts = true;

        showingBatting = false;
        RefreshShareTeam();
    }

    public void ShareBatting()
    {
        NativeShare ns = GetComponent<NativeShare>();
        string sharetext = shareTeamName;
        sharetext += ": Batting Score Card #ZaltaRia2016 #IXVITO06 #WBBL02 #ZaldeVex";

        // The panels are switched before the share call. RevertPanelsShareBatting, passed as its
        // callback, undoes exactly these four changes.
        EnableGroup(ShareBarCanvasGroup);
        DisableGroup(BackCanvasGroup);
        DisableGroup(TopBarCanvasGroup);
        DisableGroup(ShareBattingCanvasGroup);

        ns.ShareScreenshotWithText(sharetext, RevertPanelsShareBatting);

        // Logged once per press of the share button.
        GameAnalytics.NewDesignEvent("Share:Scorecard:Batting");
    }

    public void ShareBowling()
    {
        NativeShare ns = GetComponent<NativeShare>();
        string sharetext = shareTeamName;
        sharetext += ": Bowling Score Card #ZaltaRia2016 #IXVITO06 #WBBL02 #ZaldeVex";

        EnableGroup(ShareBarCanvasGroup);
        DisableGroup(BackCanvasGroup);
        DisableGroup(TopBarCanvasGroup);
        DisableGroup(ShareBowlingCanvasGroup);

        ns.ShareScreenshotWithText(sharetext, RevertPanelsShareBowling);

        GameAnalytics.NewDesignEvent("Share:Scorecard:Bowling");
    }

    /// <summary>
    /// Reverses the four group changes made by ShareBatting. RevertPanelsShareBowling differs only
    /// in which share button it restores.
    /// </summary>
    public void RevertPanelsShareBatting()
    {
        DisableGroup(ShareBarCanvasGroup);
        EnableGroup(BackCanvasGroup);
        EnableGroup(TopBarCanvasGroup);
        EnableGroup(ShareBattingCanvasGroup);
    }

    public void RevertPanelsShareBowling()
    {
        DisableGroup(ShareBarCanvasGroup);
        EnableGroup(BackCanvasGroup);
        EnableGroup(TopBarCanvasGroup);
        EnableGroup(ShareBowlingCanvasGroup);
    }
}
