/*
 * Builds and shows the full tournament ladder, with one row per team ranked by points and then net
 * run rate. Teams that have not played go last and show dashes. Load creates a title row and one
 * row per team under LadderRectTransform once. Each Enable re-sorts the profile's ladder tallies
 * through GetLadder and rewrites every row's logo, name, statistics and colours. GetLadder is
 * static and is also used by the home screen's top-three panel, so LadderSort alone defines the
 * ranking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a tally with its team, since sorting moves tallies away from their team-indexed positions.
/// </summary>
public class SortedTournamentLadderTally
{
    public TournamentLadderTally Tally;
    public int TeamIndex;
}

/// <summary>
/// Comparer used by GetLadder's Array.Sort.
/// </summary>
class LadderSort : IComparer<SortedTournamentLadderTally>
{
    public int Compare(SortedTournamentLadderTally a, SortedTournamentLadderTally b)    // Order highest to lowest, but place those who have not played at the bottom
    {
        // Teams with no games get -10000 for both keys, so they sort below teams that have played.
        float aNetRunRate = a.Tally.Played > 0 ? a.Tally.NetRunRate : -10000;
        float bNetRunRate = b.Tally.Played > 0 ? b.Tally.NetRunRate : -10000;

        float aPoints = a.Tally.Played > 0 ? a.Tally.Points : -10000;
        float bPoints = b.Tally.Played > 0 ? b.Tally.Points : -10000;


        // Higher points rank first and net run rate breaks ties, so 8 points at 0.50 beats 8
        // points at 0.30. When a is not strictly ahead, including a full tie, the result is 1,
        // which leaves the order of fully tied teams to Array.Sort.
        if (aPoints > bPoints || (aPoints == bPoints && aNetRunRate > bNetRunRate))
            return -1;
        else
            return 1;
    }
}

public class ScreenTournamentLadder : Screen 
{
    /// <summary>
    /// Background for the selected team's row, paired with white text; all other rows use a white
    /// background with black text.
    /// </summary>
    public static readonly Color LadderDefaultBackgroundColor = new Color(0.25f, 0.25f, 0.25f);

    public GameObject TournamentLadderRowTitlePrefab;
    public GameObject TournamentLadderRowPrefab;

    public Text Title;
    public Text Subtitle;

    public Image BBLLogo;
    public Image WBBLLogo;

    public RectTransform LadderRectTransform;

    private Atlas atlasTeamLogos;

    /// <summary>
    /// Row x shows the team in sorted position x, not team index x.
    /// </summary>
    private TournamentLadderRow[] TournamentLadderRows;

    protected override void Load()
    {
        base.Load();

        // The row count here must match the team count in GetLadder and the length of
        // tournamentData.Ladder.
        TournamentLadderRows = new TournamentLadderRow[(int)PlayerDatabase.TeamName.Count];

        AtlasManager atlasManager = AtlasManager.Instance;

        atlasTeamLogos = atlasManager.Atlases["AtlasTeamLogos".ToHash(true)];

        this.CreateRows();
    }

    private void CreateRows()
    {
        GameObject rowObject = Instantiate(TournamentLadderRowTitlePrefab);
        RectTransform rectTransform = rowObject.transform as RectTransform;
        rectTransform.SetParent(LadderRectTransform, false);
        // Scale and rotation are copied from the prefab after parenting.
        rectTransform.localScale = TournamentLadderRowTitlePrefab.transform.localScale;
        rectTransform.localRotation = TournamentLadderRowTitlePrefab.transform.localRotation;
        // The title sits one row height below the container's origin and team x sits at x + 2
        // heights. With 40-unit rows the title is at -40, the first team at -80 and the second at
        // -120.
        rectTransform.localPosition = Vector3.down * rectTransform.sizeDelta.y;

        for (int x = 0; x < (int)PlayerDatabase.TeamName.Count; x++)
        {
            rowObject = Instantiate(TournamentLadderRowPrefab);
            rectTransform = rowObject.transform as RectTransform;
            rectTransform.SetParent(LadderRectTransform, false);
            rectTransform.localScale = TournamentLadderRowPrefab.transform.localScale;
            rectTransform.localRotation = TournamentLadderRowPrefab.transform.localRotation;
            rectTransform.localPosition = Vector3.down * ( x + 2) * rectTransform.sizeDelta.y;

            TournamentLadderRows[x] = rowObject.GetComponent<TournamentLadderRow>();
        }
    }

    public static SortedTournamentLadderTally[] GetLadder()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;

        int teams = (int)PlayerDatabase.TeamName.Count;


        // A new array is built on each call. Ladder is read by team index, so it needs an entry
        // for every team.
        SortedTournamentLadderTally[] ladder = new SortedTournamentLadderTally[teams];
        for (int counter = 0; counter < teams; counter++)
        {
            ladder[counter] = new SortedTournamentLadderTally();
            ladder[counter].TeamIndex = counter;
            ladder[counter].Tally = tournamentData.Ladder[counter];
        }

        Array.Sort(ladder, new LadderSort());

        return ladder;
    }

    private void RefreshLadder()
    {
        // Ordered by points, then net run rate.
        SortedTournamentLadderTally[] sortedLadder = GetLadder();

        int teams = (int)PlayerDatabase.TeamName.Count;

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;

        // Every row is rewritten each time, including name and colours, because sorted positions
        // can change between visits.
        for (int team_i = 0; team_i < teams; team_i++)
        {
            TournamentLadderRow ladderRow = TournamentLadderRows[team_i];
            var sortedLadderItem = sortedLadder[team_i];

            ladderRow.Logo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFixture[sortedLadderItem.TeamIndex]);
            ladderRow.Name.text = PlayerDatabase.TeamNamesNoLoc[sortedLadderItem.TeamIndex].ToUpper();
            // Teams with no games show dashes in every statistic column.
            if (sortedLadderItem.Tally.Played > 0)
            {
                ladderRow.Played.text = string.Format("{0}", sortedLadderItem.Tally.Played);
                ladderRow.Won.text = string.Format("{0}", sortedLadderItem.Tally.Won);
                ladderRow.Lost.text = string.Format("{0}", sortedLadderItem.Tally.Lost);
                ladderRow.Points.text = string.Format("{0}", sortedLadderItem.Tally.Points);
                // Net run rate is shown to two decimals, so 0.456 becomes "0.46".
                ladderRow.NetRunRate.text = string.Format("{0}", sortedLadderItem.Tally.NetRunRate.ToString("F2"));
            }
            else
            {
                ladderRow.Played.text = "-";
                ladderRow.Won.text = "-";
                ladderRow.Lost.text = "-";
                ladderRow.Points.text = "-";
                ladderRow.NetRunRate.text = "-";
            }

            // The player's own team is highlighted and all other rows are reset, so a row that
            // moves position loses a stale highlight.
            if (tournamentData.SelectedTeamIndex == sortedLadderItem.TeamIndex)
            {
                ladderRow.Background.color = LadderDefaultBackgroundColor;
                ladderRow.HumanIcon.enabled = true;
                ladderRow.Name.color = Color.white;
                ladderRow.Played.color = Color.white;
                ladderRow.Won.color = Color.white;
                ladderRow.Lost.color = Color.white;
                ladderRow.Points.color = Color.white;
                ladderRow.NetRunRate.color = Color.white;
            }
            else
            {
                ladderRow.Background.color = Color.white;
                ladderRow.HumanIcon.enabled = false;
                ladderRow.Name.color = Color.black;
                ladderRow.Played.color = Color.black;
                ladderRow.Won.color = Color.black;
                ladderRow.Lost.color = Color.black;
                ladderRow.Points.color = Color.black;
                ladderRow.NetRunRate.color = Color.black;
            }
        }
    }

    public override void Enable()
    {
        base.Enable();

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;
        Gender gender = tournamentData.Gender;

        var sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        sceneStructure.ScreenNavBar.Title.text = (gender == Gender.Male) ? "BBL LADDER" : "WBBL LADDER";
        sceneStructure.ScreenNavBar.ShowBackButton();
        sceneStructure.ScreenNavBar.ShowHomeButton();

        // Refreshing on every Enable picks up results saved since the last visit.
        this.RefreshLadder();
        this.FadeUpTournamentLadder();
    }

    public override void Disable()
    {
        base.Disable();

        this.ResetScreen();
    }

    private void ResetScreen()
    {
        this.ResetTournamentLadder(true);
    }

    private void FadeUpTournamentLadder(Action completeCallback = null)
    {
        
    }

    private void ResetTournamentLadder(bool instant = false)
    {

    }
    
}
