/*
 * Batting scorecard page that builds eleven batsman rows once in Awake and rewrites each of them
 * on every Refresh. Refresh takes the batting team passed in and uses the other team only to name
 * fielders and bowlers in the dismissal text. Each row falls into one of three states, out, batted
 * but not out, or yet to bat, and that state decides its highlight, its name marker and which
 * columns are filled. The footer fields show extras, overs faced against the allowed maximum, and
 * the total.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PageBattingScorecard : PageScorecard {
    public GameObject BatsmanRowPrefab;
    public Transform Table;
    public Text Extras;
    public Text Overs;
    public Text Total;
    public Text NoData;
    public Transform Data;

    /// <summary>
    /// Awake fills this with one row per player slot, and Refresh assumes all eleven exist.
    /// </summary>
    private BatsmanRow[] batsmanRows;

    protected void Awake() {
        batsmanRows = new BatsmanRow[11];
        var origRect = BatsmanRowPrefab.transform as RectTransform;
        for (var i = 0; i < 11; i++) {
            var go = Instantiate(BatsmanRowPrefab);
            var rectTransform = go.transform as RectTransform;
            rectTransform.SetParent(Table);
            rectTransform.localScale = origRect.localScale;
            rectTransform.localRotation = origRect.localRotation;
            rectTransform.offsetMin = origRect.offsetMin;
            rectTransform.offsetMax = origRect.offsetMax;
            // Rows are stacked downward by the prefab's height, starting one row below the anchor:
            // with a height of 30 the first row sits at -30 and the second at -60.
            rectTransform.anchoredPosition = Vector2.down * (i + 1) * origRect.sizeDelta.y;
            var batsmanRow = go.GetComponent<BatsmanRow>();
            batsmanRows[i] = batsmanRow;
        }
    }
    
    public override void Refresh(MatchData matchData, TeamData teamData, bool inningsComplete)
    {
		var batsTeam = teamData;
        var bowlTeam = matchData.GetOtherTeam(teamData);

        NoData.enabled = false;
        Data.gameObject.SetActive(true); 

        // Players and names are read by slots 0 to 10, so the batting team must have at least
        // eleven players.
        for (var i = 0; i < 11; i++) {
            var row = batsmanRows[i];
            var playerData = batsTeam.Players[i];
            var player = batsTeam.GetDatabasePlayer(i);
			var playerName = batsTeam.GetPlayerName(i).ToUpper();

			// Captains get a lower limit so that the longer name plus the " (c)" suffix still
			// fits. A captain whose name has 16 letters goes over 15 and switches to the short
			// form.
			var nameLengthPlayerLimit = 17;
			if (player.Captain)
			{
				nameLengthPlayerLimit = 15;
			}

			if (playerName.Length > nameLengthPlayerLimit)
			{
				playerName = batsTeam.GetShortPlayerName(i).ToUpper();
			}

			if (player.Captain)
			{
				playerName = string.Format("{0} (c)", playerName);
			}

			if (playerData.IsOut())
			{
                // Highlight runs first because it resets every text colour, and the golden-duck
                // colour below has to override it afterwards.
                row.Highlight(false);
                row.Name.text = playerName;
                
				// Dismissal text is chosen in this order: the same catcher and bowler index gives
				// c&b, any other non-negative catcher gives a caught line, then lbw, and otherwise
				// bowled.
				if (playerData.PlayerIndexOutCaughtBy == playerData.PlayerIndexOutBowledBy)
				{
					row.Bowled.text = string.Format("c&b. {0}", bowlTeam.GetShortPlayerName(playerData.PlayerIndexOutBowledBy).ToUpper());
				} else if (playerData.PlayerIndexOutCaughtBy >= 0)
				{
					row.Bowled.text = string.Format("c. {0} b. {1}", bowlTeam.GetShortPlayerName(playerData.PlayerIndexOutCaughtBy).ToUpper(), bowlTeam.GetShortPlayerName(playerData.PlayerIndexOutBowledBy).ToUpper());
				} else if (playerData.OutLBW)
				{
					row.Bowled.text = string.Format("lbw. {0}", bowlTeam.GetShortPlayerName(playerData.PlayerIndexOutBowledBy).ToUpper());
				} else
				{
					row.Bowled.text = string.Format("b. {0}", bowlTeam.GetShortPlayerName(playerData.PlayerIndexOutBowledBy).ToUpper());
				}
				
				row.Fours.text = string.Format("{0}", playerData.Fours);
                row.Sixes.text = string.Format("{0}", playerData.Sixes);
                if (playerData.GoldenDuck)
				{
                    row.Score.color = ScreenHUD.GoldenDuckColor;
				}
				else
				{
                    row.Score.color = Color.white;
				}
				// A score of zero is shown as the ¶ character rather than 0.
				row.Score.text = playerData.Score != 0 ? string.Format("{0}", playerData.Score) : "¶";
                row.BallsFaced.text = string.Format("({0})", playerData.BallsFaced);
			}
			else if (playerData.Batted)
			{
                row.Highlight(true);
                // The asterisk marks the facing batsman only while the innings is still in
                // progress.
                if (!inningsComplete && batsTeam.PlayerIndexFacingBatsman == i) {
                    row.Name.text = string.Format("{0}*", playerName).ToUpper();
                } else {
                    row.Name.text = playerName;
                }
                if (inningsComplete) {
                    row.Bowled.text = "NOT OUT";
                } else {
                    row.Bowled.text = string.Empty;
                }
				row.Fours.text = string.Format("{0}", playerData.Fours);
                row.Sixes.text = string.Format("{0}", playerData.Sixes);
                row.Score.text = string.Format("{0}", playerData.Score);
                row.BallsFaced.text = string.Format("({0})", playerData.BallsFaced);
			}
			else
			{
                row.Highlight(false);
                row.Name.text = playerName;
				row.Fours.text = string.Empty;
                row.Sixes.text = string.Empty;
                row.Bowled.text = string.Empty;
                row.Score.text = string.Empty;
                row.BallsFaced.text = string.Empty;
			}
        }
        Extras.text = string.Format("{0}", batsTeam.Extras);
        // Valid balls are split into overs and balls: 27 balls with a 20-over maximum gives
        // "4.3/20.0".
        Overs.text = string.Format("{0}.{1}/{2}.0", batsTeam.ValidBallsFaced / 6, batsTeam.ValidBallsFaced % 6, matchData.MaxOversChosen);
        // An all-out side shows only its score. Any other side shows wickets first, for example
        // "3/145".
        if (batsTeam.Wickets == 10) {
            Total.text = batsTeam.Score.ToString();
        } else {
            Total.text = string.Format("{0}/{1}", batsTeam.Wickets, batsTeam.Score);
        }
    }
}
