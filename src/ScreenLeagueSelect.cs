/*
 * Tournament picker. On enable it sets the nav bar title and shows the back button but not the
 * home button. Each button sets the profile's tournament gender and preselects the favourite team,
 * then raises SelectBBL or SelectWBBL so the listener can navigate.
 */
using System;

public class ScreenLeagueSelect : Screen
{
    public event Action SelectBBL;
    public event Action SelectWBBL;

    public override void Enable()
    {
        base.Enable();
        
        // Assumes the current scene is a SceneStructure; if it is not, the cast yields null.
        SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        sceneStructure.ScreenNavBar.Title.text = "SELECT A TOURNAMENT";
        sceneStructure.ScreenNavBar.ShowBackButton();
        sceneStructure.ScreenNavBar.HideHomeButton();
    }
    
    public void ButtonBBL_OnClick()
    {
        SceneStructure  sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        ProfileManager  profileManager = ProfileManager.Instance;
        Profile         profile = profileManager.Profile;
        profile.TournamentData.Gender = Gender.Male;
        // Each choice resets the tournament's selected team to the profile's favourite team,
        // replacing any earlier selection.
        profile.TournamentData.SelectedTeamIndex = profile.FavouriteTeamIndex;

        if (this.SelectBBL != null)
        {
            this.SelectBBL();
        }
    }

    public void ButtonWBBL_OnClick()
    {
        SceneStructure  sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
        ProfileManager  profileManager = ProfileManager.Instance;
        Profile         profile = profileManager.Profile;
        profile.TournamentData.Gender = Gender.Female;
        profile.TournamentData.SelectedTeamIndex = profile.FavouriteTeamIndex;

        if (this.SelectWBBL != null)
        {
            this.SelectWBBL();
        }
    }
}
