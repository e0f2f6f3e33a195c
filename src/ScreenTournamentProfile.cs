/*
 * Shows the resume-tournament screen for the saved tournament and lets the player either continue
 * it or confirm deleting it to start a new one. Load fetches the team-logo atlas and
 * asynchronously loads a confirmation screen. Enable reads the profile's tournament data to colour
 * and label the two teams of the upcoming match and, if a match is in progress, their scores. The
 * two click handlers raise the NewTournament and ContinueTournament events that the owning code
 * subscribes to. NewTournament only fires after the player picks the first confirmation button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenTournamentProfile : Screen
{
    public Text TeamAScore;
    public Text TeamAOvers;
    public Image TeamALogo;
    public Image ImageBackgroundTeamA;

    public Text TeamBScore;
    public Text TeamBOvers;
    public Image TeamBLogo;
    public Image ImageBackgroundTeamB;

    private ScreenConfirmation screenConfirmation;

    Atlas atlasTeamLogos;

    public event Action NewTournament;
    public event Action ContinueTournament;

    protected override void Load()
    {
        base.Load();

        atlasTeamLogos = AtlasManager.Instance.Atlases["AtlasTeamLogos".ToHash(true)];

        // The confirmation screen arrives through this callback, so screenConfirmation stays null
        // until ScreenManager invokes it.
        ScreenManager.Instance.LoadScreen(typeof(ScreenConfirmation), "ScreenConfirmationQuickPlayProfile", (screen) =>
        {
            screenConfirmation = screen as ScreenConfirmation;
            screenConfirmation.Initialise("DELETE SAVED TOURNAMENT?", new string[] { "YES", "NO" }, (buttonId) =>
                {
                    // Button 0 is "YES": the saved tournament is marked complete on the profile
                    // before listeners of NewTournament run, so they see it already cleared.
                    if (buttonId == 0)
                        {
                            ProfileManager profileManager = ProfileManager.Instance;
                            Profile profile = profileManager.Profile;

                            profile.TournamentComplete();

                            if (NewTournament != null)
                                NewTournament();

                            AudioManager.Instance.PlaySound("sfx_frontend_confirm_01", "SFX");
                        }
                        else
                        {
                            AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");
                        }

                    // The dialog is disabled after either choice.
                    screenConfirmation.Disable();
                });
        });

        // The condition of this load job becomes true only once the callback above has stored the
        // confirmation screen.
        LoadJobs.Add(new Job(() => { return screenConfirmation != null; }, null));
    }

    protected override void OnDestroy()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        // When ScreenManager is already gone, the method returns here without unloading the dialog
        // or calling base.OnDestroy.
        if (screenManager == null)
            return;
        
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
        SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;
        Gender tournamentGender = tournamentData.Gender;

        sceneStructure.ScreenNavBar.Title.text = "RESUME TOURNAMENT";
        
        TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
        // The upcoming match is looked up by gender index, then by the tournament's current match
        // index.
        TournamentDatabase.Match upcomingMatch =
            tournamentDatabase.TournamentBase[(int)tournamentGender][tournamentData.CurrentMatch];
        
        ImageBackgroundTeamA.color = PlayerDatabase.TeamColors[upcomingMatch.HomeTeamIndex];
        ImageBackgroundTeamB.color = PlayerDatabase.TeamColors[upcomingMatch.AwayTeamIndex];

        TeamALogo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[upcomingMatch.HomeTeamIndex]);
        TeamBLogo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[upcomingMatch.AwayTeamIndex]);

        MatchData matchData = tournamentData.MatchData;
        // With no match in progress, the method stops after setting colours and logos, and the
        // score and overs texts keep whatever they showed before.
        if (matchData == null)
            return;

        TeamData teamDataBattingFirst = matchData.TeamBattingFirst;
        TeamData teamDataBowlingFirst = matchData.GetOtherTeam(teamDataBattingFirst);

        int firstTeamBallsDelivered = teamDataBattingFirst.ValidBallsDelivered;
        int secondTeamBallsDelivered = teamDataBowlingFirst.ValidBallsDelivered;

        // A side counts as having batted once any delivery is recorded or it has non-zero extras.
        bool hasBatted = teamDataBattingFirst.GetDeliveryData(false).Count > 0 || teamDataBattingFirst.Extras != 0;

        if (hasBatted)
        {
            // The score reads wickets first, then runs.
            TeamAScore.text = string.Format("{0}/{1}", teamDataBattingFirst.Wickets, teamDataBattingFirst.Score);
            // The batting-first side's overs come from the balls delivered by the other side,
            // split into overs and balls: 39 balls gives "6/3 OVERS".
            TeamAOvers.text = string.Format("{0}/{1} OVERS", secondTeamBallsDelivered / 6, secondTeamBallsDelivered % 6);
        }
        else
        {
            TeamAScore.text = "";
            TeamAOvers.text = "YET TO BAT";
        }

        hasBatted = teamDataBowlingFirst.GetDeliveryData(false).Count > 0 || teamDataBowlingFirst.Extras != 0;

        if (hasBatted)
        {
            TeamBScore.text = string.Format("{0}/{1}", teamDataBowlingFirst.Wickets, teamDataBowlingFirst.Score);
            // Likewise, the second side's overs use the balls delivered by the side that batted
            // first.
            TeamBOvers.text = string.Format("{0}/{1} OVERS", firstTeamBallsDelivered / 6, firstTeamBallsDelivered % 6);
        }
        else
        {
            TeamBScore.text = "";
            TeamBOvers.text = "YET TO BAT";
        }
    }

    public void NewTournament_Click()
    {
        // This relies on Load having finished, since screenConfirmation is set only by its
        // callback.
        screenConfirmation.Enable();
    }

    public void ContinueTournament_Click()
    {
        if (ContinueTournament != null)
            ContinueTournament();
    }
}
