/*
 * Shows each team's cumulative score over by over as lines, with wicket circles, on a navigable
 * screen. Load pools 20 hidden circles under DataPointArea. Every Enable clears the Back and Next
 * flags, fills the score row and, in the second innings, the target or result. It then hides all
 * circles and plots Teams[0] and Teams[1], with the second team's circles placed in the pool slots
 * after the first team's wickets. The x axis spans the longer innings so far and the y axis the
 * higher team total. The button handlers only set flags that nothing in this class reads.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ScreenGraphScoringComparison : Screen
{
    public UILineRenderer LineRendererTeamA;
    public UILineRenderer LineRendererTeamB;

    public RectTransform GraphArea;
    public RectTransform DataPointArea;

    public GameObject PrefabUICircle;

    public RowGraphBattingScoringComparison RowGraphBattingScoringComparison;

    public Button NextButton;
    public Button BackButton;

    private GameObject[] graphWicketObjects;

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
            rect.SetParent(DataPointArea);
            rect.localScale = PrefabUICircle.transform.localScale;
            rect.localRotation = PrefabUICircle.transform.localRotation;
            // SetParent keeps the world transform, so local scale and rotation are copied back
            // from the prefab.
            graphWicketObjects[o].GetComponent<UICircle>().enabled = false;
        }
    }

    /// <summary>
    /// Adds each completed over's runs divided by projectedScore to a running total, so the
    /// higher-scoring team ends at y = 1. For example, overs of 8 and 12 on a scale of 40 give 0.2
    /// and 0.5. A zero scale keeps every point on the baseline, though circles are still placed.
    /// </summary>
    private List<Vector2> PlotGraph(float projectedScore, float stepX, TeamData teamData, int wicketIndex)
    {
        var result = new List<Vector2>();
        float score = 0;
        result.Add(new Vector2(0f, 0f));
        for (int o = 0; o < teamData.OversCompleted; ++o)
        {
            if (projectedScore > 0f)
            {
                float currentOverScore = teamData.GetScoreForOver(o) / projectedScore;
                score += currentOverScore;
            }
            var position = new Vector2((o + 1) * stepX, score);
            result.Add(position);

            // Plot circles for wickets
            int wicketCount = teamData.GetWicketsInOver(o);
            for (int w = 0; w < wicketCount; ++w)
            {
                var wicketObj = graphWicketObjects[wicketIndex++];
                var wicketRect = wicketObj.transform as RectTransform;
                var pointsArea = new Vector2(DataPointArea.rect.width, DataPointArea.rect.height);
                // Circles sit on the end-of-over point, offset from the centre of DataPointArea
                // and scaled to its size. Each extra wicket in the over stacks one circle height
                // plus 8 units higher.
                wicketRect.localPosition = Vector2.Scale(position - Vector2.one * 0.5f, pointsArea)
                    + Vector2.up * (wicketRect.sizeDelta.y + 8f) * w;
                wicketObj.GetComponent<UICircle>().enabled = true;
            }
        }
        return result;
    }

    public override void Enable()
    {
        base.Enable();
        // Cleared on every showing so an earlier press is not read again.
        SelectedBack = false;
        SelectedNext = false;

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        MatchData currentMatchData = profile.GetCurrentMatchData();
        TeamData teamBattingFirst = currentMatchData.TeamBattingFirst;
        TeamData teamBowlingFirst = currentMatchData.GetOtherTeam(teamBattingFirst);
        TeamData teamA = currentMatchData.Teams[0];
        TeamData teamB = currentMatchData.Teams[1];
        TeamData battingTeam = currentMatchData.BattingTeam;
        TeamData bowlingTeam = currentMatchData.GetOtherTeam(battingTeam);

        // Reads as wickets, then runs, then overs completed.
        RowGraphBattingScoringComparison.Score.text = string.Format("{0}/{1} Over {2}",
            battingTeam.Wickets, battingTeam.Score, battingTeam.OversCompleted);

        // True only in the second innings, when the side that bowled first is batting.
        if (teamBowlingFirst == battingTeam)
        {
            RowGraphBattingScoringComparison.Difference.enabled = true;
            // Positive means the chasing side scored more, negative the side that batted first,
            // zero a tie.
            int score = battingTeam.Score - bowlingTeam.Score;
            if (currentMatchData.EndOfInnings)
            {
                if (score > 0)
                {
                    RowGraphBattingScoringComparison.Difference.text = string.Format("{0} Won by {1} Runs",
                        PlayerDatabase.TeamNames[battingTeam.TeamIndex], score);
                }
                else if (score < 0)
                {
                    RowGraphBattingScoringComparison.Difference.text = string.Format("{0} Won by {1} Runs",
                        PlayerDatabase.TeamNames[bowlingTeam.TeamIndex], -score);
                }
                else
                {
                    RowGraphBattingScoringComparison.Difference.text = string.Format("Drawn match");
                }
            }
            else
            {
                // The chasing side needs one run more than the first innings total.
                RowGraphBattingScoringComparison.Difference.text = string.Format("Target {0}", bowlingTeam.Score + 1);
            }
        }
        else
        {
            RowGraphBattingScoringComparison.Difference.enabled = false;
        }

        float scoreA = teamA.Score;
        float scoreB = teamB.Score;
        float maxScore = Mathf.Max(scoreA, scoreB);

        LineRendererTeamA.color = Color.green;
        LineRendererTeamB.color = Color.blue;
        // The x axis spans the longer innings so far. With no overs bowled, no points are
        // assigned.
        float maxOvers = Mathf.Max(teamA.OversCompleted, teamB.OversCompleted);
        for (int o = 0; o < 20; ++o)
        {
            var obj = graphWicketObjects[o];
            obj.GetComponent<UICircle>().enabled = false;
        }
        if (maxOvers > 0f)
        {
            float stepX = 1f / maxOvers;
            LineRendererTeamA.Points = PlotGraph(maxScore, stepX, teamA, 0).ToArray();
            // Team B's circles follow team A's wickets so the two sets use separate pool slots.
            LineRendererTeamB.Points = PlotGraph(maxScore, stepX, teamB, teamA.Wickets).ToArray();
        }
    }

    public void ButtonBack_OnClick()
    {
        SelectedBack = true;
    }

    /// <summary>
    /// Only records the press.
    /// </summary>
    public void ButtonNext_OnClick()
    {
        SelectedNext = true;
    }

    /// <summary>
    /// Hides both navigation buttons together; ShowButtons restores them.
    /// </summary>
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
