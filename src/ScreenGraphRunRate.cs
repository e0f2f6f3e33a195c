/*
 * Shows the run-rate chart as a navigable screen. Load pools 20 hidden wicket circles and one
 * hidden bar per possible over. Each Enable clears the navigation flags, reads the current match
 * from the profile, fills the run-rate and required-rate row, and redraws both teams'
 * average-run-rate lines plus the bars and wicket circles for the side now batting. The Back and
 * Next handlers only set SelectedBack and SelectedNext, and nothing in this class acts on them.
 * HideButtons and ShowButtons toggle both buttons together.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ScreenGraphRunRate : Screen
{
    public UILineRenderer LineRendererTeamA;
    public UILineRenderer LineRendererTeamB;

    public RectTransform GraphArea;
    public RectTransform DataBars;
    public RectTransform DataPoints;

    public RowGraphBattingRunRateRequired RowGraphBattingRunRateRequired;

    public GameObject PrefabUICircle;
    public GameObject PrefabRunRateBar;

    public Button NextButton;
    public Button BackButton;

    private GameObject[] graphWicketObjects;
    /// <summary>
    /// One bar per over up to MatchData.MaxOvers, indexed by over number.
    /// </summary>
    private Image[] teamBars;

    public bool SelectedBack { get; set; }
    public bool SelectedNext { get; set; }

    protected override void Load()
    {
        base.Load();
        graphWicketObjects = new GameObject[20];
        for (int o = 0; o < 20; ++o)
        {
            graphWicketObjects[o] = Instantiate(PrefabUICircle);
            var rect = graphWicketObjects[o].transform as RectTransform;
            rect.SetParent(DataPoints);
            // SetParent keeps the world transform, which alters local scale and rotation under a
            // scaled parent, so both are restored from the prefab.
            rect.localScale = PrefabUICircle.transform.localScale;
            rect.localRotation = PrefabUICircle.transform.localRotation;
            graphWicketObjects[o].GetComponent<UICircle>().enabled = false;
        }

        teamBars = new Image[MatchData.MaxOvers];
        for (int o = 0; o < MatchData.MaxOvers; ++o)
        {
            var prefabUIBar = Instantiate(PrefabRunRateBar);
            var teamBar = prefabUIBar.GetComponent<Image>();
            teamBars[o] = teamBar;
            var rect = teamBar.transform as RectTransform;
            var prefabRect = PrefabRunRateBar.transform as RectTransform;
            rect.SetParent(DataBars);
            rect.localPosition = prefabRect.localPosition;
            rect.localScale = prefabRect.localScale;
            rect.localRotation = prefabRect.localRotation;
            teamBar.enabled = false;
        }
    }

    /// <summary>
    /// Starting at the origin, each completed over o adds a point at x = (o + 1) * stepX with y
    /// equal to the average runs per over so far divided by maxRunsInOver. For instance, overs of 6
    /// and 10 runs on a scale of 36 give 6/36 then 8/36. It returns an empty list when the scale is
    /// not positive.
    /// </summary>
    private List<Vector2> PlotGraph(float maxRunsInOver, float stepX, TeamData teamData, int wicketIndex)
    {
        var result = new List<Vector2>();
        if (maxRunsInOver > 0f)
        {
            result.Add(new Vector2(0f, 0f));
            float totalScore = 0f;
            for (int o = 0; o < teamData.OversCompleted; ++o)
            {
                float score = 0;
                totalScore += teamData.GetScoreForOver(o);
                score = (totalScore / (o + 1)) / maxRunsInOver;
                var position = new Vector2((o + 1) * stepX, score);
                result.Add(position);
            }
        }
        return result;
    }

    /// <summary>
    /// Bar heights are each over's runs as a fraction of maxRunsInOver. Wicket circles are drawn
    /// from the pool starting at wicketIndex.
    /// </summary>
    private void PlotBarGraph(float maxRunsInOver, float stepX, TeamData teamData, int wicketIndex, Image[] teamBars, Color colour)
    {
        int o = 0;
        for (; o < teamData.OversCompleted; ++o)
        {
            float height = 0;
            if (maxRunsInOver > 0f)
            {
                height = teamData.GetScoreForOver(o) / maxRunsInOver;
                // Fill in image bars
                var bar = teamBars[o];
                var barRect = bar.rectTransform;
                // Equal x anchors fix the bar horizontally at o * stepX, and the y anchors stretch
                // it from the bottom of DataBars to the height fraction. Zeroing the offsets makes
                // it fill that span before sizeDelta sets one over's width.
                barRect.anchorMin = new Vector2(o * stepX, 0f);
                barRect.anchorMax = new Vector2(o * stepX, height);
                barRect.offsetMin = Vector2.zero;
                barRect.offsetMax = Vector2.zero;
                barRect.sizeDelta = new Vector2(stepX * DataBars.rect.width, 0f);
                bar.enabled = true;
                // Multiplying by grey halves the red, green and blue channels, darkening the line
                // colour.
                bar.color = colour * Color.gray;
            }
            var position = new Vector2((o + 1) * stepX - (0.5f * stepX), height);

            // Plot circles for wickets
            int wicketCount = teamData.GetWicketsInOver(o);
            for (int w = 0; w < wicketCount; ++w)
            {
                var wicketObj = graphWicketObjects[wicketIndex++];
                var wicketRect = wicketObj.transform as RectTransform;
                var pointsArea = new Vector2(DataPoints.rect.width, DataPoints.rect.height);
                // The 0..1 position, mid-over at the top of the bar, is shifted by 0.5 to become
                // an offset from the centre of DataPoints and scaled to its size. Later wickets in
                // the same over stack one circle height plus 8 units higher.
                wicketRect.localPosition = Vector2.Scale(position - Vector2.one * 0.5f, pointsArea)
                    + Vector2.up * (wicketRect.sizeDelta.y + 8f) * w;
                wicketObj.GetComponent<UICircle>().enabled = true;
            }
        }

        // Hides bars for overs not yet completed so none remain from a previous showing.
        for (; o < MatchData.MaxOvers; ++o)
        {
            var bar = teamBars[o];
            bar.enabled = false;
        }
    }

    public override void Enable()
    {
        base.Enable();
        // Cleared on every showing so a press from an earlier visit is not read again.
        SelectedBack = false;
        SelectedNext = false;

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        MatchData currentMatchData = profile.GetCurrentMatchData();
        TeamData teamBattingFirst = currentMatchData.TeamBattingFirst;
        TeamData teamBowlingFirst = currentMatchData.GetOtherTeam(teamBattingFirst);
        TeamData battingTeam = currentMatchData.BattingTeam;
        TeamData bowlingTeam = currentMatchData.GetOtherTeam(battingTeam);

        RowGraphBattingRunRateRequired.RunRateAmount.text = string.Format("{0:0.00}", battingTeam.RunRate);

        int oversRemaining = currentMatchData.OversRemaining;
        // True once the side not batting has used all chosen overs or lost 10 wickets. Only then
        // is a result or required rate shown; otherwise both required fields are hidden.
        if (bowlingTeam.OversCompleted == currentMatchData.MaxOversChosen
            || bowlingTeam.Wickets == 10)
        {
            if (currentMatchData.EndOfInnings)
            {
                RowGraphBattingRunRateRequired.Required.enabled = false;
                RowGraphBattingRunRateRequired.RequiredAmount.enabled = true;
                // Positive means the side batting now scored more, negative the other side, zero a
                // tie.
                int score = battingTeam.Score - bowlingTeam.Score;
                if (score > 0)
                {
                    RowGraphBattingRunRateRequired.RequiredAmount.text = string.Format("{0} Won by {1} Runs",
                        PlayerDatabase.TeamNames[battingTeam.TeamIndex], score);
                }
                else if (score < 0)
                {
                    RowGraphBattingRunRateRequired.RequiredAmount.text = string.Format("{0} Won by {1} Runs",
                        PlayerDatabase.TeamNames[bowlingTeam.TeamIndex], -score);
                }
                else
                {
                    RowGraphBattingRunRateRequired.RequiredAmount.text = string.Format("Drawn match");
                }
            }
            else
            {
                // Keeps the division below from dividing by zero.
                if (oversRemaining == 0)
                    oversRemaining++;
                // Runs needed to pass the other side; chasing 180 with 150 scored and 5 overs left
                // gives 31 / 5 = 6.20.
                int target = bowlingTeam.Score - battingTeam.Score + 1;
                float requiredRunRate = (float)target / oversRemaining;
                RowGraphBattingRunRateRequired.Required.enabled = true;
                RowGraphBattingRunRateRequired.RequiredAmount.enabled = true;
                RowGraphBattingRunRateRequired.RequiredAmount.text = string.Format("{0:0.00}", requiredRunRate);
            }
        }
        else
        {
            RowGraphBattingRunRateRequired.Required.enabled = false;
            RowGraphBattingRunRateRequired.RequiredAmount.enabled = false;
        }

        float maxScore = 0f;
        for (int t = 0; t < battingTeam.OversCompleted; ++t)
            maxScore = Mathf.Max(maxScore, battingTeam.GetScoreForOver(t));
        // The scale is the batting side's best over but at least 36, so it is always positive and
        // both plotting methods always draw.
        float maxRunRate = Mathf.Max(36f, maxScore);

        LineRendererTeamA.color = Color.green;
        LineRendererTeamB.color = Color.blue;

        // Every circle is hidden first; PlotBarGraph re-enables only those for the batting side's
        // wickets.
        for (int o = 0; o < 20; ++o)
        {
            var obj = graphWicketObjects[o];
            obj.GetComponent<UICircle>().enabled = false;
        }

        // Each chosen over gets an equal x slice; 20 overs give 0.05 each.
        float stepX = 1f / currentMatchData.MaxOversChosen;
        LineRendererTeamA.Points = PlotGraph(maxRunRate, stepX, teamBattingFirst, 0).ToArray();
        // Bars take the batting side's line colour: green if it batted first, blue otherwise.
        PlotBarGraph(maxRunRate, stepX, battingTeam, 0, teamBars, teamBattingFirst == battingTeam ? Color.green : Color.blue);
        LineRendererTeamB.Points = PlotGraph(maxRunRate, stepX, teamBowlingFirst, battingTeam.Wickets).ToArray();
    }

    /// <summary>
    /// Only records the press.
    /// </summary>
    public void ButtonBack_OnClick()
    {
        SelectedBack = true;
    }

    public void ButtonNext_OnClick()
    {
        SelectedNext = true;
    }

    public void HideButtons()
    {
        NextButton.gameObject.SetActive(false);
        BackButton.gameObject.SetActive(false);
    }

    public void ShowButtons()
    {
        NextButton.gameObject.SetActive(true);
        BackButton.gameObject.SetActive(true);
    }
}
