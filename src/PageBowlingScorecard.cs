/*
 * Bowling scorecard page that builds a fixed set of bowler rows in Awake and, on each Refresh,
 * fills one row per bowler in bowling order. Despite the local variable name, the team passed in
 * supplies the bowlers, and the other team supplies the extras, wickets and total shown in the
 * footer. Rows past the last bowler are hidden by making them transparent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PageBowlingScorecard : PageScorecard {
    private const int RowCount = 11;

    public GameObject BowlerRowPrefab;
    public Transform Table;
    public Text NoData;
    public Transform Data;
    public Text Extras;
    public Text Overs;
    public Text Total;
    
    private BowlerRow[] bowlerRows;

    protected void Awake() {
        bowlerRows = new BowlerRow[RowCount];
        var origRect = BowlerRowPrefab.transform as RectTransform;
        for (var i = 0; i < RowCount; i++) {
            var go = Instantiate(BowlerRowPrefab);
            var rectTransform = go.transform as RectTransform;
            rectTransform.SetParent(Table);
            rectTransform.localScale = origRect.localScale;
            rectTransform.localRotation = origRect.localRotation;
            rectTransform.offsetMin = origRect.offsetMin;
            rectTransform.offsetMax = origRect.offsetMax;
            rectTransform.anchoredPosition = Vector2.down * (i + 1) * origRect.sizeDelta.y;
            var bowlerRow = go.GetComponent<BowlerRow>();
            bowlerRows[i] = bowlerRow;
        }
    }

    public override void Refresh(MatchData matchData, TeamData teamData, bool inningsComplete)
    {
		TeamData battingTeam = teamData;
		TeamData bowlingTeam = matchData.GetOtherTeam(teamData);

        NoData.enabled = false;
        Data.gameObject.SetActive(true); 

		int offset = 0;
		// offset carries over into the next loop, so that loop hides exactly the rows left unused.
		// BowlingOrderCount must not exceed RowCount.
		for (; offset < teamData.BowlingOrderCount; ++offset)
		{
		 	int playerIndex = battingTeam.GetPlayerIndexForBowlingOrder(offset);
			var playerName = battingTeam.GetPlayerName(playerIndex).ToUpper();
		if (playerName.Length > 19) {
				playerName = battingTeam.GetShortPlayerName(playerIndex).ToUpper();
			}
			var playerData = battingTeam.Players[playerIndex];
			var row = bowlerRows[offset];

			// Alpha is restored here because an earlier Refresh with fewer bowlers may have hidden
			// this row.
			row.CanvasGroup.alpha = 1f;

			// The current bowler gets an asterisk and the highlight only while the innings is in
			// progress.
			if (!inningsComplete && battingTeam.BowlerPlayerIndex == playerData.PlayerIndex) {
				row.Name.text = string.Format("{0}*", playerName);
			    row.Highlight(true);
			} else {
				row.Name.text = playerName;
			    row.Highlight(false);
			}

			// Complete overs leave out the ball part: 24 balls shows "4" and 27 balls shows "4.3".
			if (playerData.BallsDelivered % 6 != 0) 
			{
				row.Overs.text = string.Format("{0}.{1}", playerData.BallsDelivered / 6, playerData.BallsDelivered % 6);
			}
			else
			{
				row.Overs.text = string.Format("{0}", playerData.BallsDelivered / 6);
			}

			row.Maidens.text = string.Format("{0}", playerData.Maidens);
			row.Runs.text = string.Format("{0}", playerData.RunsScoredOff);
			row.Dots.text = string.Format("{0}", playerData.Dots);
			row.Wickets.text = string.Format("{0}", playerData.Wickets);
			// Runs per over, guarded against division by zero: 30 runs off 27 balls is 30 / 4.5 =
			// 6.67.
			var runrate = playerData.BallsDelivered == 0 ? 0f : playerData.RunsScoredOff / (playerData.BallsDelivered / 6f);
			row.RunRate.text = string.Format("{0:0.00}", runrate);
		}

		for (; offset < RowCount; offset++)
		{
			// Hidden rows stay active and keep their old text, so only their transparency takes
			// them out of view.
			bowlerRows[offset].CanvasGroup.alpha = 0f;
		}

		Extras.text = string.Format("{0}", bowlingTeam.Extras);
		Overs.text = string.Format("{0}.{1}/{2}.0", battingTeam.ValidBallsDelivered / 6, battingTeam.ValidBallsDelivered % 6, matchData.MaxOversChosen);
        if (bowlingTeam.Wickets == 10) {
            Total.text = bowlingTeam.Score.ToString();
        } else {
            Total.text = string.Format("{0}/{1}", bowlingTeam.Wickets, bowlingTeam.Score);
        }
    }
}
