/*
 * Shows both sides' overs and totals before a super over and raises SelectContinue when continue
 * is pressed. The match is read from the profile, not from the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenSuperOver : Screen
{
    public event System.Action SelectContinue;

    public Image TeamABackground;
    public Text TeamAText;
    public Text TeamAOvers;
    public Text TeamAScore;

    public Image TeamBBackground;
    public Text TeamBText;
    public Text TeamBOvers;
    public Text TeamBScore;

    public Text SuperOverDescriptionText;

    public override void Enable()
    {
        base.Enable();

        ScreenManager.Instance.ScreenBackground.Enable();

        MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
        // Side A is the team batting first and side B is the other team.
        TeamData bat = matchData.TeamBattingFirst;
        TeamData bowl = matchData.GetOtherTeam(bat);
        int teamIndexA = bat.TeamIndex;
        int teamIndexB = bowl.TeamIndex;
        string teamNameA = PlayerDatabase.TeamNames[teamIndexA].ToUpper();
        string teamNameB = PlayerDatabase.TeamNames[teamIndexB].ToUpper();
        TeamABackground.color = PlayerDatabase.TeamColors[teamIndexA];
        TeamAText.text = teamNameA;
        // The overs shown come from the valid balls that side faced, formatted by
        // ScreenInningsEnd.
        TeamAOvers.text = ScreenInningsEnd.GetOversText(bat.ValidBallsFaced);
        // Wickets are written first, so 3 wickets for 45 runs shows as 3/45.
        TeamAScore.text = string.Format("{0}/{1}", bat.Wickets, bat.Score);
        TeamBBackground.color = PlayerDatabase.TeamColors[teamIndexB];
        TeamBText.text = teamNameB;
        TeamBOvers.text = ScreenInningsEnd.GetOversText(bowl.ValidBallsFaced);
        TeamBScore.text = string.Format("{0}/{1}", bowl.Wickets, bowl.Score);

    }

    public void ButtonContinue_OnClick()
    {
        if (SelectContinue != null)
        {
            SelectContinue();
        }
    }
}
