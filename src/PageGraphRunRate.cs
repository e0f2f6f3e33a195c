/*
 * Draws a run-rate chart for the current match: a line per team tracing its average runs per over
 * so far, a bar for each over the batting side has completed, and circles marking the overs where
 * its wickets fell. Awake builds pools of 20 hidden circles under DataPoints and one hidden bar
 * per possible over under DataBars. Refresh reads the match from the profile singleton, fills the
 * run-rate row, and then reuses those pools through PlotGraph and PlotBarGraph. It therefore needs
 * Awake to have run first. Positions are computed as 0..1 fractions of the graph rects.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PageGraphRunRate : MonoBehaviour
{
    public UILineRenderer LineRendererTeamA;
    public UILineRenderer LineRendererTeamB;

    public RectTransform GraphArea;
    public RectTransform DataBars;
    public RectTransform DataPoints;

    public RowGraphBattingRunRateRequired RowGraphBattingRunRateRequired;

    public GameObject PrefabUICircle;
    public GameObject PrefabRunRateBar;
    /// <summary>
    /// Wicket markers shared by the plotting calls; each call claims slots from the wicketIndex it
    /// is given.
    /// </summary>
    private GameObject[] graphWicketObjects;
    private Image[] teamBars;

    protected void Awake()
    {
        graphWicketObjects = new GameObject[20];
        for (int o = 0; o < 20; ++o)
        {
            graphWicketObjects[o] = Instantiate(PrefabUICircle);
            var rect = graphWicketObjects[o].transform as RectTransform;
            rect.SetParent(DataPoints);
            // SetParent keeps the world transform, which alters local scale and rotation under a
            // scaled parent, so both are copied back from the prefab.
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
    /// Starts at the origin and adds, for each completed over o, a point at x = (o + 1) * stepX
    /// whose y is the average runs per over so far divided by maxRunsInOver. For example, overs of
    /// 6 and 10 runs on a scale of 36 give y = 6/36 and 8/36. A non-positive scale yields an empty
    /// list.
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
    /// Bar heights are that over's runs as a fraction of maxRunsInOver. Circles come from the pool
    /// starting at wicketIndex.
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
                // Equal x anchors pin the bar horizontally at o * stepX, while the y anchors
                // stretch it from the bottom of DataBars to the height fraction. Zeroing the
                // offsets makes it fill that span before sizeDelta gives it one over's width.
                barRect.anchorMin = new Vector2(o * stepX, 0f);
                barRect.anchorMax = new Vector2(o * stepX, height);
                barRect.offsetMin = Vector2.zero;
                barRect.offsetMax = Vector2.zero;
                barRect.sizeDelta = new Vector2(stepX * DataBars.rect.width, 0f);
                bar.enabled = true;
                // Multiplying by grey halves the red, green and blue channels, giving a darker
                // shade of the line colour.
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
                // Subtracting 0.5 turns the 0..1 position, which is mid-over at the top of the
                // bar, into an offset from the centre of DataPoints before scaling by its size.
                // Each further wicket in the same over stacks one circle height plus 8 units
                // higher; with 10-unit circles the third sits 36 up.
                wicketRect.localPosition = Vector2.Scale(position - Vector2.one * 0.5f, pointsArea)
                    + Vector2.up * (wicketRect.sizeDelta.y + 8f) * w;
                wicketObj.GetComponent<UICircle>().enabled = true;
            }
        }

        // Hides bars beyond the completed overs so none linger from an earlier refresh.
        for (; o < MatchData.MaxOvers; ++o)
        {
            var bar = teamBars[o];
            bar.enabled = false;
        }
    }

    public void Refresh()
    {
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
        // The y scale is the batting side's best over but never below 36, so it is always positive
        // and both plotting methods always take their drawing branch.
        float maxRunRate = Mathf.Max(36f, maxScore);

        LineRendererTeamA.color = Color.green;
        LineRendererTeamB.color = Color.blue;

        // All circles are hidden first; PlotBarGraph re-enables only those for the batting side's
        // wickets.
        for (int o = 0; o < 20; ++o)
        {
            var obj = graphWicketObjects[o];
            obj.GetComponent<UICircle>().enabled = false;
        }

        // Each chosen over gets an equal slice of the x axis; 20 overs give 0.05 each.
        float stepX = 1f / currentMatchData.MaxOversChosen;
        LineRendererTeamA.Points = PlotGraph(maxRunRate, stepX, teamBattingFirst, 0).ToArray();
        // Bars take the batting side's line colour: green if it batted first, blue otherwise.
        PlotBarGraph(maxRunRate, stepX, battingTeam, 0, teamBars, teamBattingFirst == battingTeam ? Color.green : Color.blue);
        LineRendererTeamB.Points = PlotGraph(maxRunRate, stepX, teamBowlingFirst, battingTeam.Wickets).ToArray();
    }
}
