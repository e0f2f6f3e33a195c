/*
 * Builds the between-innings summary from the current match. In a normal match it shows the first
 * team's score and overs and the target the other side must chase. In a super over it shows the
 * second team's super over score and sets the first team a target from 6 balls. The buttons only
 * raise SelectContinue or SelectViewScoreCard, so navigation is left to subscribers. GetOversText
 * is also used by the match-end screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenInningsEnd : Screen
{
    public CanvasGroup ViewScoreCardCanvasGroup;
    public Image       ScoreBackground;
    public Text        TeamNameText;
    public Text        OversText;
    public Text        ScoreText;
    public Text        NeededText;

    public event Action SelectContinue;
    public event Action SelectViewScoreCard;

    public override void Enable()
    {
        base.Enable();
        
        ScreenManager.Instance.ScreenBackground.Enable();

        ProfileManager profileManager   = ProfileManager.Instance;
        Profile        profile          = profileManager.Profile;
        MatchData      matchData        = profile.GetCurrentMatchData();
        TeamData       firstTeam        = matchData.TeamBattingFirst;
        TeamData       secondTeam       = matchData.GetOtherTeam(firstTeam);
        int            firstTeamIndex   = firstTeam.TeamIndex;
        int            secondTeamIndex  = secondTeam.TeamIndex;
        string         firstTeamName    = (PlayerDatabase.TeamNames[firstTeamIndex]).ToUpper();
        string         secondTeamName   = (PlayerDatabase.TeamNames[secondTeamIndex]).ToUpper();

        if (matchData.SuperOver)
        {
            // The scorecard button group is disabled in the super over branch and enabled in the
            // normal branch.
            Screen.DisableGroup(this.ViewScoreCardCanvasGroup);
            this.ScoreBackground.color = PlayerDatabase.TeamColors[secondTeamIndex];
            this.TeamNameText.text     = secondTeamName;
            this.OversText.text        = "SUPER OVER";
            // Scores are written wickets first, for example 1 wicket for 12 runs shows as 1/12.
            this.ScoreText.text        = string.Format("{0}/{1}", secondTeam.SuperOver.Wickets, secondTeam.SuperOver.Score);
            // The target is one more than the runs scored. With 0 runs the target is 1, and the
            // singular RUN wording is used.
            int required               = secondTeam.SuperOver.Score + 1;
            if (required == 1)
            {
                this.NeededText.text = string.Format("{0}\nNEED {1} RUN TO WIN FROM 6 BALLS", firstTeamName, required);
            }
            else
            {
                this.NeededText.text = string.Format("{0}\nNEED {1} RUNS TO WIN FROM 6 BALLS", firstTeamName, required);
            }
        }
        else
        {
            Screen.EnableGroup(this.ViewScoreCardCanvasGroup);

            this.ScoreBackground.color = PlayerDatabase.TeamColors[firstTeamIndex];
            this.TeamNameText.text     = firstTeamName;
            this.OversText.text        = GetOversText(firstTeam.ValidBallsFaced);
            // An all-out innings of 10 wickets shows runs alone, for example 142 rather than
            // 10/142.
            if (firstTeam.Wickets == 10)
            {
                this.ScoreText.text    = firstTeam.Score.ToString();
            }
            else
            {
                this.ScoreText.text    = string.Format("{0}/{1}", firstTeam.Wickets, firstTeam.Score);
            }

            int required               = firstTeam.Score + 1;
            if (required == 1)
            {
                // Balls available are MaxOversChosen times 6, so 20 overs gives 120 balls.
                this.NeededText.text = string.Format("{0}\nNEED {1} RUN TO WIN FROM {2} BALLS", secondTeamName, required, matchData.MaxOversChosen * 6);
            }
            else
            {
                this.NeededText.text = string.Format("{0}\nNEED {1} RUNS TO WIN FROM {2} BALLS", secondTeamName, required, matchData.MaxOversChosen * 6);
            }
        }
    }

    /// <summary>
    /// Converts legal deliveries into overs notation at 6 balls per over, with leftover balls after
    /// the dot. For example, 14 balls gives 2.2 OVERS, 6 gives 1 OVER, 12 gives 2 OVERS and 0 gives
    /// 0 OVERS.
    /// </summary>
    public static string GetOversText(int validBallsFaced)
    {
        int  overs = validBallsFaced / 6;
        int  balls = validBallsFaced % 6;

        if (balls == 0)
        {
            if (overs == 1)
            {
                return string.Format("{0} OVER", overs);
            }
            return string.Format("{0} OVERS", overs);
        }

        return string.Format("{0}.{1} OVERS", overs, balls);
    }

    /// <summary>
    /// Each handler raises its event only when it has a subscriber; otherwise the click does
    /// nothing.
    /// </summary>
    public void ButtonContinue_OnClick()
    {
        if (this.SelectContinue != null)
        {
            this.SelectContinue();
        }
    }

    public void ButtonViewScoreCard_OnClick()
    {
        if (this.SelectViewScoreCard != null)
        {
            this.SelectViewScoreCard();
        }
    }
}
