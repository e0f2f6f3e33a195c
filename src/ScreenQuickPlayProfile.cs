/*
 * Screen that summarises a saved quick-play match and lets the player continue it, start a new one
 * or go back, each by raising an event for an outside handler. Load requests a separate
 * confirmation screen and holds loading open until its callback has stored that screen, and
 * OnDestroy unloads it again. Starting a new match goes through that confirmation, which clears
 * the saved match before raising NewMatch. Enable rebuilds the summary from the profile's current
 * match each time the screen is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenQuickPlayProfile : Screen
{
	public Image StadiumImage;

	public Text StadiumName;

	public Text Overs;

	public Text Team1Name;

	public Text Team2Name;

	public Image Team1Logo;
	
	public Image Team2Logo;

	public Text Team1Score;

	public Text Team2Score;

    public event Action NewMatch;

    public event Action ContinueMatch;

    public event Action SelectBack;

    private ScreenConfirmation screenConfirmation;
	
	protected override void Load()
    {
        base.Load();
        // The confirmation arrives through a callback, so screenConfirmation stays null until the
        // callback runs, and NewMatch_Click depends on it being set.
        ScreenManager.Instance.LoadScreen(typeof(ScreenConfirmation), "ScreenConfirmationQuickPlayProfile", (screen) =>
        {
                screenConfirmation = screen as ScreenConfirmation;
                screenConfirmation.Initialise(
                    "DELETE SAVED MATCH?",
                    new string[] { "YES", "NO" },
                    delegate(int buttonId)
                    {
                        // Button ids follow the label order, so 0 is YES: the saved match is
                        // dropped from the profile and NewMatch fires.
                        if (buttonId == 0)
                        {
                            var profileManager = ProfileManager.Instance;
                            var profile = profileManager.Profile;
                            
                            profile.MatchData = null;

                            if (NewMatch != null) NewMatch();

                            AudioManager.Instance.PlaySound("sfx_frontend_confirm_01", "SFX");
                        }
                        else
                        {
                            AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");
                        }
                
                        screenConfirmation.Disable();
                    });
            });
        // This job's condition turns true only once the callback above has stored the confirmation
        // screen.
        this.LoadJobs.Add(new Job(
            () =>
            {
                return screenConfirmation != null;
            },
        null));
    }

    protected override void OnDestroy()
    {
        var screenManager = ScreenManager.Instance;
        // With no screen manager left there is nothing to unload from, and base.OnDestroy is
        // skipped as well.
        if (screenManager == null) return;

        if (screenConfirmation != null)
        {
            screenManager.UnloadScreen(screenConfirmation);
            screenConfirmation = null;   
        }

        base.OnDestroy();
    }

    public override void Enable()
    {
        base.Enable();
        
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        var matchData = profile.GetCurrentMatchData();
		var teamBattingFirst = matchData.TeamBattingFirst;
		var otherTeam = matchData.GetOtherTeam(teamBattingFirst);
		var batIndex = teamBattingFirst.TeamIndex;
		var bowlIndex = otherTeam.TeamIndex;
		var team1Balls = teamBattingFirst.ValidBallsDelivered;
		var team2Balls = otherTeam.ValidBallsDelivered;
		
		// The stadium colour comes from the team colour table indexed by stadium, although both
		// stadium widgets are then disabled.
		Color stadiumColor = PlayerDatabase.TeamColors[matchData.StadiumIndex];
		StadiumName.color = stadiumColor;
		StadiumImage.color = stadiumColor;
		StadiumName.enabled = false;
		StadiumImage.enabled = false;

		var atlas = AtlasManager.Instance.Atlases[StringExtensions.ToHash("AtlasTeamLogos")];

		Overs.text = string.Format("{0} OVERS", matchData.MaxOversChosen);

		Team1Name.text = PlayerDatabase.TeamNamesShort[batIndex];
		Team1Name.color = PlayerDatabase.TeamColors[batIndex];
		Team1Logo.sprite = atlas.GetSprite(PlayerDatabase.TeamLogoHashes[batIndex]);
		// A side's overs are the valid balls the opposing side delivered, so team 1 uses
		// team2Balls: 27 balls shows "(4.3)".
		Team1Score.text = string.Format("{0}/{1} ({2}.{3})", teamBattingFirst.Wickets, teamBattingFirst.Score, team2Balls / 6, team2Balls % 6);

		if (matchData.SuperOver)
		{
			// The super-over part reads "yet to bat" until the other side has bowled a valid ball
			// or conceded an extra in it. After that, the ball number shown is the balls bowled
			// plus one.
			if (otherTeam.SuperOver.ValidBallsDeliveredThisOver == 0 && otherTeam.SuperOver.Extras == 0)
			{
				Team1Score.text += " SO: YET TO BAT";
			}
			else
			{
				Team1Score.text += string.Format(
					" SO: {0}/{1} BALL {2}",
					teamBattingFirst.SuperOver.Wickets,
					teamBattingFirst.SuperOver.Score,
					otherTeam.SuperOver.ValidBallsDeliveredThisOver + 1);
			}
		}

		Team2Name.text = PlayerDatabase.TeamNamesShort[bowlIndex];
		Team2Name.color = PlayerDatabase.TeamColors[bowlIndex];
		Team2Logo.sprite = atlas.GetSprite(PlayerDatabase.TeamLogoHashes[bowlIndex]);
		// The second side counts as yet to bat while it has no delivery data and no extras.
		Team2Score.text = otherTeam.GetDeliveryData(false).Count == 0 && otherTeam.Extras == 0
			? "YET TO BAT"
			: string.Format("{0}/{1} ({2}.{3})", otherTeam.Wickets, otherTeam.Score, team1Balls / 6, team1Balls % 6);

		if (matchData.SuperOver)
		{
			// Once team 1 has bowled six valid super-over balls, the ball counter is dropped and
			// only the score remains.
			if (teamBattingFirst.SuperOver.ValidBallsDeliveredThisOver < 6)
			{
				Team2Score.text += string.Format(
					" SO: {0}/{1} BALL {2}",
					otherTeam.SuperOver.Wickets,
					otherTeam.SuperOver.Score,
					teamBattingFirst.SuperOver.ValidBallsDeliveredThisOver + 1);
			}
			else
			{
				Team2Score.text += string.Format(
					" SO: {0}/{1}",
					otherTeam.SuperOver.Wickets,
					otherTeam.SuperOver.Score);
			}
		}
    }

    public void NewMatch_Click()
    {
        // This only shows the confirmation, and the saved match is cleared only if the player
        // chooses YES.
        screenConfirmation.Enable();
    }

    public void ContinueMatch_Click()
    {
        if (ContinueMatch != null) ContinueMatch();
    }

    public void Back_Click()
    {
        if (SelectBack != null) SelectBack();
    }
}
