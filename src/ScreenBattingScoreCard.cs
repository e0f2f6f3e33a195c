/*
 * Batting scorecard screen for the current match's batting side. Load builds three row objects for
 * each of the eleven batting slots, all stacked at the same position. Enable reads the profile's
 * current match and, for each slot, fills and shows one of the three variants (out, at the crease,
 * yet to bat) while hiding the other two. It then writes the totals row. The Next button only sets
 * SelectedNext, which Enable resets, leaving it for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenBattingScoreCard : Screen 
{
    public GameObject           PrefabRowScoreBatting;
    public GameObject           PrefabRowScoreBattingOut;
    public GameObject           PrefabRowScoreBattingCurrent;
    public RowScoreBattingTotal RowScoreBattingTotal;
    public RowScoreTeamName     RowScoreTeamName;
    public Button               NextButton;

    /// <summary>
    /// Indexed by batting slot 0 to 10. Element i of each array sits at the same spot, so only one
    /// of the three should be visible at a time.
    /// </summary>
    RowScoreBattingOut[] RowScoreBattingOut;
    RowScoreBattingCurrent[] RowScoreBattingCurrent;
    RowScoreBatting[] RowScoreBatting;

    public bool SelectedNext { get; set; }	

    protected override void Load()
    {
        base.Load ();

        RowScoreBattingOut     = new RowScoreBattingOut[11];
        RowScoreBattingCurrent = new RowScoreBattingCurrent[11];
        RowScoreBatting        = new RowScoreBatting[11];

        for (int i = 0; i < 11; ++i)
        {
            // create the out row
            GameObject out_go = GameObject.Instantiate (PrefabRowScoreBattingOut);
            RectTransform out_rt = out_go.transform as RectTransform;
            // With a row height h, the first row sits 5.5h - 40 above the parent origin. For
            // example, h = 30 gives 125, and row i moves down i * h, so slot 10 ends at 125 - 300
            // = -175.
            Vector3 outpos = Vector3.zero + Vector3.up * (5.5f * out_rt.sizeDelta.y - 40.0f);
            // Parented before scale, rotation and position are set, so those local values are
            // relative to the screen.
            out_rt.SetParent (base.transform);
            // Scale and rotation come from the plain row prefab for all three variants, so the
            // three overlap identically.
            out_rt.localScale    = PrefabRowScoreBatting.transform.localScale;
            out_rt.localRotation = PrefabRowScoreBatting.transform.localRotation;
            out_rt.localPosition = outpos + Vector3.down * i * out_rt.sizeDelta.y;
            RowScoreBattingOut [i] = out_go.GetComponent<RowScoreBattingOut> ();

            // create the current row
            GameObject current_go = GameObject.Instantiate (PrefabRowScoreBattingCurrent);
            RectTransform current_rt = current_go.transform as RectTransform;
            Vector3 currentpos = Vector3.zero + Vector3.up * (5.5f * current_rt.sizeDelta.y - 40.0f);
            current_rt.SetParent (base.transform);
            current_rt.localScale    = PrefabRowScoreBatting.transform.localScale;
            current_rt.localRotation = PrefabRowScoreBatting.transform.localRotation;
            current_rt.localPosition = currentpos + Vector3.down * i * current_rt.sizeDelta.y;
            RowScoreBattingCurrent [i] = current_go.GetComponent<RowScoreBattingCurrent> ();

            // create the rest row
            GameObject rest_go = GameObject.Instantiate (PrefabRowScoreBatting);
            RectTransform rest_rt = rest_go.transform as RectTransform;
            Vector3 restpos = Vector3.zero + Vector3.up * (5.5f * rest_rt.sizeDelta.y - 40.0f);
            rest_rt.SetParent (base.transform);
            rest_rt.localScale    = PrefabRowScoreBatting.transform.localScale;
            rest_rt.localRotation = PrefabRowScoreBatting.transform.localRotation;
            rest_rt.localPosition = restpos + Vector3.down * i * rest_rt.sizeDelta.y;
            RowScoreBatting [i] = rest_go.GetComponent<RowScoreBatting> ();
        }
    }

    /// <summary>
    /// Hidden at start. Enable later indexes the arrays that Load created, so Load must have run
    /// first.
    /// </summary>
    public void Start()
    {
        Disable ();
    }

    public override void Enable()
    {
        base.Enable ();

        // Cleared on each enable so an earlier click does not carry over.
        SelectedNext = false;

        ProfileManager profilemanager = ProfileManager.Instance;
        Profile        profile        = profilemanager.Profile;
        MatchData      md             = profile.GetCurrentMatchData();
        TeamData       battingTeam    = md.BattingTeam;
        TeamData       bowlingTeam    = md.BowlingTeam;

        RowScoreTeamName.TeamName.text = PlayerDatabase.TeamNames [battingTeam.TeamIndex];

        for (int i = 0; i < 11; ++i)
        {
            PlayerData pd = battingTeam.Players [i];

            string playerName         = battingTeam.GetPlayerName(i);
            PlayerDatabase.Team.Player databasePlayer = battingTeam.GetDatabasePlayer (i);
            // Captains get a trailing marker, e.g. name X is shown as X (c).
            if (databasePlayer.Captain == true)
            {
                playerName = string.Format("{0} (c)", playerName);
            }

            // One branch runs per slot: dismissed first, then at the crease, otherwise yet to bat.
            // Because IsOut is tested first, a dismissed player never takes the at-crease row.
            if (pd.IsOut ())
            {
                RowScoreBattingOut row = RowScoreBattingOut [i];

                row.Name.text    = playerName;
                // OutCause is blanked and the dismissal goes in the Bowler text instead: "lbw" or
                // "b" followed by the bowler's name, looked up in the bowling team.
                row.OutCause.text = string.Empty;
                if (pd.OutLBW == true)
                {
                    row.Bowler.text  = string.Format ("lbw {0}", bowlingTeam.GetPlayerName (pd.PlayerIndexOutBowledBy));
                }
                else
                {
                    row.Bowler.text  = string.Format ("b {0}", bowlingTeam.GetPlayerName (pd.PlayerIndexOutBowledBy));
                }
                row.Score.text   = string.Format ("{0}", pd.Score);
                row.Balls.text   = string.Format ("{0}", pd.BallsFaced);

                RowScoreBattingOut [i].Show ();
                RowScoreBattingCurrent [i].Hide ();
                RowScoreBatting [i].Hide ();
            }
            else if(battingTeam.IsBatsmanAtCrease(i))
            {
                RowScoreBattingCurrent row = RowScoreBattingCurrent [i];

                // The facing batter gets a trailing asterisk only while the innings is live. Once
                // it has ended, both batters at the crease show NOT OUT instead.
                if (md.EndOfInnings == false && battingTeam.PlayerIndexFacingBatsman == i)
                {
                    row.Name.text = string.Format ("{0}*", playerName);
                }
                else
                {
                    row.Name.text = playerName;
                }

                if (md.EndOfInnings == true)
                {
                    row.NotOut.text = "NOT OUT";
                }
                else
                {
                    row.NotOut.text = string.Empty;
                }

                row.Score.text = string.Format ("{0}", pd.Score);
                row.Balls.text = string.Format ("{0}", pd.BallsFaced);

                RowScoreBattingOut [i].Hide ();
                RowScoreBattingCurrent [i].Show ();
                RowScoreBatting [i].Hide ();
            }
            else
            {
                RowScoreBatting row = RowScoreBatting [i];

                row.Name.text = playerName;

                RowScoreBattingOut [i].Hide ();
                RowScoreBattingCurrent [i].Hide ();
                RowScoreBatting [i].Show ();
            }
        }

        RowScoreBattingTotal.ExtrasAmount.text = string.Format ("{0}", battingTeam.Extras);
        // Overs come from balls delivered by the bowling side. For example, 27 valid balls gives
        // 27 / 6 = 4 and 27 % 6 = 3, shown as 4.3. Whole overs keep the fraction here, so 24 gives
        // 4.0.
        RowScoreBattingTotal.OversAmount.text = string.Format("{0}.{1}", bowlingTeam.ValidBallsDelivered / 6, bowlingTeam.ValidBallsDelivered % 6);
        // Printed as wickets/score, e.g. 3 wickets and 120 runs shows 3/120.
        RowScoreBattingTotal.Score.text = string.Format("{0}/{1}", battingTeam.Wickets, battingTeam.Score);
    }

    public void ButtonNext_OnClick()
    {
        SelectedNext = true;
    }

    /// <summary>
    /// The button is hidden and shown by deactivating its GameObject, unlike the rows, which use
    /// alpha.
    /// </summary>
    public void HideButtons()
    {
        NextButton.gameObject.SetActive (false);
    }

    public void ShowButtons()
    {
        NextButton.gameObject.SetActive (true);
    }
}
