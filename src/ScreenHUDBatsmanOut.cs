/*
 * Fills a HUD panel describing the latest dismissal from the current match data and plays its show
 * or hide animation. Show reads the batting team's last-wicket fields, so they must be set before
 * it is called. Hide only plays the animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenHUDBatsmanOut : MonoBehaviour
{
    public Animator Animator;
    public Text     ExtraData;
    public Text     BatsmanScore;
    public Text     BatsmanBalls;
    public Text     PrimaryWicketData;
    public Text     SecondaryWicketData;
    public Text     BatsmanName;

    public void Show()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile        profile        = profileManager.Profile;
        MatchData      matchData      = profile.GetCurrentMatchData();
        TeamData       battingTeam    = matchData.BattingTeam;
        TeamData       bowlingTeam    = matchData.BowlingTeam;
        // The dismissed player is taken from the batting team's Players list using
        // LastWicketPlayerIndex, which must be a valid index into that list.
        PlayerData     playerData     = battingTeam.Players[battingTeam.LastWicketPlayerIndex];
        int            caughtBy       = battingTeam.LastWicketCaughtBy;

        // Any non-negative catcher index counts as a catch. A negative value means there was no
        // catcher, so the label becomes BOWLED.
        this.ExtraData.text = (caughtBy >= 0) ? "CAUGHT" : "BOWLED";

        // Super over runs and balls are kept separately from the main innings, so the figures
        // shown depend on which is being played.
        if (matchData.SuperOver)
        {
            this.BatsmanBalls.text = playerData.BallsFacedSuperOver.ToString();
            this.BatsmanScore.text = playerData.ScoreSuperOver.ToString();
        }
        else
        {
            this.BatsmanBalls.text = playerData.BallsFaced.ToString();
            this.BatsmanScore.text = playerData.Score.ToString();
        }

        // When the catcher is the bowler, the dismissal fits on one line as caught-and-bowled and
        // the second line is cleared. Both indices are looked up on the bowling team.
        if (caughtBy == battingTeam.LastWicketBowledBy)
        {
            this.PrimaryWicketData.text   = "c&b. " + bowlingTeam.GetShortPlayerName(battingTeam.LastWicketBowledBy).ToUpper();
            this.SecondaryWicketData.text = string.Empty;
        }
        else
        {
            this.PrimaryWicketData.text   = "b. " + bowlingTeam.GetShortPlayerName(battingTeam.LastWicketBowledBy).ToUpper();
            // A negative catcher index leaves the second line empty, so a plain bowled dismissal
            // shows only the bowler.
            this.SecondaryWicketData.text = (caughtBy >= 0) ? ("c. " + bowlingTeam.GetShortPlayerName(caughtBy).ToUpper()) : string.Empty;
        }

        this.BatsmanName.text = battingTeam.GetShortPlayerName(playerData.PlayerIndex).ToUpper();
        this.Animator.Play("Show");
    }

    public void Hide()
    {
        this.Animator.Play("Hide");
    }
}
