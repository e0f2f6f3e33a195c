/*
 * Lets the player pick one of eight clubs, either as the profile's favourite or as the team for a
 * new tournament. Enable must run first. It records which of the two modes is active, sets the nav
 * bar title and buttons, and tints each club's background with its team colour. Every club button
 * calls SelectTeam with that club's index and then raises SelectionMade, so listeners see the
 * profile already updated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenTeamSelectTournament : Screen
{
	//--------------------------------------------------------------------------------------------------------------
	
	public Image ImageBackgroundScorchers;
	public Image ImageBackgroundThunder;
	public Image ImageBackgroundHurricanes;
	public Image ImageBackgroundHeat;
	public Image ImageBackgroundStrikers;
	public Image ImageBackgroundRenegades;
	public Image ImageBackgroundSixers;
	public Image ImageBackgroundStars;
	
	//--------------------------------------------------------------------------------------------------------------
	
	private bool selectingFavouriteTeam;
	
	//--------------------------------------------------------------------------------------------------------------

	public event System.Action SelectionMade;
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void Enable( bool selectingFavouriteTeam, bool allowBack )
	{
		// Kept in a field because the button handlers take no arguments and still need to know
		// which profile value to write.
		this.selectingFavouriteTeam = selectingFavouriteTeam;
		base.Enable();
	
		SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
		
		// back button
		if( allowBack )
		{
			sceneStructure.ScreenNavBar.ShowBackButton();
		}
		else
		{
			sceneStructure.ScreenNavBar.HideBackButton();
		}
		
		// setup screen
		if( selectingFavouriteTeam )
		{
			// Favourite selection hides the home button and uses the generic background instead of
			// a tournament title.
			sceneStructure.ScreenNavBar.HideHomeButton();
			sceneStructure.ScreenNavBar.Title.text = "SELECT YOUR FAVOURITE CLUB";
			ScreenManager.Instance.ScreenBackground.SetGenericBackground();
		}
		else
		{
			sceneStructure.ScreenNavBar.ShowHomeButton();
			// The title follows the gender picked earlier in the scene.
			sceneStructure.ScreenNavBar.Title.text = sceneStructure.GenderSelected == Gender.Male ? "BBL TOURNAMENT" : "WBBL TOURNAMENT";
		}

		// background and colours
		ImageBackgroundScorchers.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Scorchers ];
		// Each background takes the colour at its club's TeamName index in
		// PlayerDatabase.TeamColors.
		ImageBackgroundThunder.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Thunder ];
		ImageBackgroundHurricanes.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Hurricanes ];
		ImageBackgroundHeat.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Heat ];
		ImageBackgroundStrikers.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Strikers ];
		ImageBackgroundRenegades.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Renegades ];
		ImageBackgroundSixers.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Sixers ];
		ImageBackgroundStars.color = PlayerDatabase.TeamColors[ (int)PlayerDatabase.TeamName.Stars ];
	}
	
	//--------------------------------------------------------------------------------------------------------------
		
	public void SelectTeam( int selectedTeamIndex )
	{
		// SelectTeam only changes the in-memory profile and does not call Save itself.
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		// Favourite mode changes only FavouriteTeamIndex. Tournament mode stores both the scene's
		// selected gender and the team, so the tournament data matches the title shown in Enable.
		if( this.selectingFavouriteTeam )
		{
			profile.FavouriteTeamIndex = selectedTeamIndex;
		}
		else
		{
			SceneStructure sceneStructure = SceneManager.Instance.CurrentScene as SceneStructure;
			profile.TournamentData.Gender = sceneStructure.GenderSelected;
			profile.TournamentData.SelectedTeamIndex = selectedTeamIndex;
		}
		
	}
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonScorchers_OnClick()
	{
		// The club index is written before the event fires, so SelectionMade handlers read the new
		// choice. The other seven buttons follow the same pattern with their own club.
		SelectTeam( (int)PlayerDatabase.TeamName.Scorchers );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonThunder_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Thunder );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonHurricanes_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Hurricanes );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonHeat_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Heat );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonStrikers_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Strikers );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonRenegades_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Renegades );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonSixers_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Sixers );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonStars_OnClick()
	{
		SelectTeam( (int)PlayerDatabase.TeamName.Stars );
		
		// invoke callback
		if( this.SelectionMade != null )
		{
			this.SelectionMade();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
}
