/*
 * Shows a HUD panel introducing the batting team's current striker, with batting hand and short
 * name, and plays its show or hide animation. Show assumes the new batsman is already the striker.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenHUDNewBatsman : MonoBehaviour
{
    public Animator Animator;
    public Text     ExtraData;
    public Text     BattingHand;
    public Text     BatsmanName;

    public void Show()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile        profile        = profileManager.Profile;
        MatchData      matchData      = profile.GetCurrentMatchData();
        TeamData       battingTeam    = matchData.BattingTeam;
        PlayerData     playerData     = battingTeam.StrikerPlayerData;

        this.ExtraData.text  = "NEW BATSMAN";
        // The hand value is turned into text by its ToString result and then upper-cased.
        this.BattingHand.text = battingTeam.GetBattingHand(playerData.PlayerIndex).ToString().ToUpper();
        this.BatsmanName.text = battingTeam.GetShortPlayerName(playerData.PlayerIndex).ToUpper();
        this.Animator.Play("Show");
    }

    public void Hide()
    {
        this.Animator.Play("Hide");
    }
}
