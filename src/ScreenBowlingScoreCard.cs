/*
 * Bowling scorecard for the current match's bowling side. Load places one title row and five
 * figure rows under the screen. Enable fills those five rows from the last five of the eleven
 * players, last player first, and marks the current bowler while the innings is live. Back and
 * Next only set flags, which Enable clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenBowlingScoreCard : Screen 
{
    public GameObject PrefabRowScoreBowlingTitle;
    public GameObject PrefabRowScoreBowling;
    public RowScoreTeamName RowScoreTeamName;
    public Button NextButton;
    public Button BackButton;

    RowScoreBowling[] RowScoreBowling;

    public bool SelectedBack { get; set; }
    public bool SelectedNext { get; set; }

    protected override void Load()
    {
        base.Load ();

        RowScoreBowling = new RowScoreBowling[5];

        // create the title row
        GameObject title_go = GameObject.Instantiate (PrefabRowScoreBowlingTitle);
        RectTransform title_rt = title_go.transform as RectTransform;
        // The title sits 2.5 row heights up and the first bowler row 1.5. With h = 40 they land at
        // 100 and 60, and bowler row i continues down by i * h, so row 4 sits at -100.
        Vector3 titlepos = Vector3.zero + Vector3.up * 2.5f * title_rt.sizeDelta.y;
        title_rt.SetParent (base.transform);
        title_rt.localScale    = PrefabRowScoreBowling.transform.localScale;
        title_rt.localRotation = PrefabRowScoreBowling.transform.localRotation;
        title_rt.localPosition = titlepos;

        // create the 5 bowling rows
        for (int i = 0; i < 5; ++i)
        {
            GameObject go   = GameObject.Instantiate(PrefabRowScoreBowling);
            RectTransform rt = go.transform as RectTransform;
            Vector3 pos = Vector3.zero + Vector3.up * 1.5f * rt.sizeDelta.y;
            rt.SetParent(base.transform);
            rt.localScale    = PrefabRowScoreBowling.transform.localScale;
            rt.localRotation = PrefabRowScoreBowling.transform.localRotation;
            rt.localPosition = pos + Vector3.down * i * rt.sizeDelta.y;
            RowScoreBowling[i] = go.GetComponent<RowScoreBowling>();
        }
    }

    public override void Enable()
    {
        base.Enable();

        // Both flags reset on each enable so a click from an earlier visit is not seen again.
        SelectedNext = false;
        SelectedBack = false;

        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;
        MatchData      md             = profile.GetCurrentMatchData();
        TeamData       bowlingTeam    = md.BowlingTeam;

        RowScoreTeamName.TeamName.text = PlayerDatabase.TeamNames [bowlingTeam.TeamIndex];

        // draw last to first from the bowling team
        for(int i = 0; i < 5; ++i)
        {
            // Row i maps to player 10 - i, so row 0 is player 10 and row 4 is player 6. Players 0
            // to 5 never appear on this card.
            string pname = bowlingTeam.GetPlayerName(10 - i);
            PlayerData pd    = bowlingTeam.Players[10 - i];
            RowScoreBowling row   = RowScoreBowling[i];
            // Compares the bowler index with the PlayerData's own PlayerIndex rather than with the
            // slot number.
            if (md.EndOfInnings == false && bowlingTeam.BowlerPlayerIndex == pd.PlayerIndex)
            {
                row.Name.text = string.Format("{0}*", pname);
            }
            else
            {
                row.Name.text = pname;
            }

            // Partial overs show as overs.balls, e.g. 14 balls gives 2.2. Whole overs drop the
            // fraction, so 12 balls gives 2.
            if (pd.BallsDelivered % 6 != 0)
            {
                row.Overs.text = string.Format("{0}.{1}", pd.BallsDelivered / 6, pd.BallsDelivered % 6);
            }
            else
            {
                row.Overs.text = string.Format("{0}", pd.BallsDelivered / 6);
            }

            row.Maidens.text = string.Format("{0}", pd.Maidens);
            row.Dots.text    = string.Format("{0}", pd.Dots);
            row.Runs.text    = string.Format("{0}", pd.RunsScoredOff);
            row.Wickets.text = string.Format("{0}", pd.Wickets);

            RowScoreBowling[i].Show();
        }
    }

    public void ButtonBack_OnClick()
    {
        SelectedBack = true;
    }

    public void ButtonNext_OnClick()
    {
        SelectedNext = true;
    }

    /// <summary>
    /// Next and Back are always hidden or shown together.
    /// </summary>
    public void HideButtons()
    {
        NextButton.gameObject.SetActive (false);
        BackButton.gameObject.SetActive (false);
    }

    public void ShowButtons()
    {
        NextButton.gameObject.SetActive (true);
        BackButton.gameObject.SetActive (true);
    }
}
