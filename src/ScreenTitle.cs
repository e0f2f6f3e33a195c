/*
 * Drives the title screen: a quick-match tile and a tournament tile that show any saved game, plus
 * buttons that raise events for the owning flow. Load fetches the team logo atlas and loads three
 * confirmation dialogs asynchronously, adding one load job per dialog whose condition holds once
 * its field is set; OnDestroy unloads them. Enable fills both tiles from the profile and tints
 * ColoredUIElements with the favourite team's colour. Confirming a delete clears that saved game,
 * then a coroutine fades out, saves the profile, rebuilds both tiles and fades back in.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTitle : Screen
{
	//--------------------------------------------------------------------------------------------------------------
	
	public Image[] ColoredUIElements;
	
	/// <summary>
	/// Tiles filled by HomeScreenOption.Configure; each is hidden while no saved game of its kind
	/// is in progress.
	/// </summary>
	public HomeScreenOption QuickPlay;
	public HomeScreenOption Tournament;
	
	/// <summary>
	/// Start-fresh panels, shown exactly when the matching tile is hidden.
	/// </summary>
	public CanvasGroup NewQuickPlay;
	public Image NewQuickPlayBackground;
	public CanvasGroup NewTournament;
	public Image NewTournamentBackground;
	public Image FavoriteTeamLogo;
	public GameObject ButtonRegister;
	
	//--------------------------------------------------------------------------------------------------------------
	
	private ScreenConfirmation screenConfirmationQuickPlay;
	private ScreenConfirmation screenConfirmationTournament;
	private ScreenConfirmation ScreenConfirmationExit;
	
	/// <summary>
	/// Fetched in Load; Enable and both Configure methods read it, so they need loading to have run
	/// first.
	/// </summary>
	private Atlas atlasTeamLogos;
	
	//--------------------------------------------------------------------------------------------------------------
	
	public event System.Action SelectQuickPlay;
	public event System.Action SelectQuickPlayNew;
	public event System.Action SelectTournament;
	public event System.Action SelectTournamentNew;
	public event System.Action SelectRegister;
	public event System.Action SelectOptions;
	public event System.Action SelectFavouriteTeam;
	
	//--------------------------------------------------------------------------------------------------------------
	
	private void ResetScreen()
	{
		// Runs as a coroutine so the fade and a frame can pass before the tiles are rebuilt.
		this.StartCoroutine( this.ResetScreenCoroutine() );
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	private IEnumerator ResetScreenCoroutine()
	{
		// Fading down first keeps the tiles out of view while their contents change.
		yield return ScreenManager.Instance.FadeDown( 0.25f );
		
		// save data
		ProfileManager.Instance.Save( ProfileManager.Instance.Profile );
		
		// Waits one frame after saving before the tiles are reconfigured.
		yield return null;
		
		// setup buttons
		this.ConfigureQuickPlay();
		this.ConfigureTournament();
		
		// fade in
		ScreenManager.Instance.FadeUp( 0.25f );
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public override void ScreenUpdate()
	{
		// Escape opens the exit confirmation rather than quitting directly.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			this.ScreenConfirmationExit.Enable();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	#region Loading
	
	protected override void Load()
	{
		base.Load();
		
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		
		// Atlases are keyed by the hashed name string.
		this.atlasTeamLogos = AtlasManager.Instance.Atlases[ "AtlasTeamLogos".ToHash( true ) ];
		
		#region Quick Play new confirmation
		
		// LoadScreen hands back the dialog through a callback, so the field is set only when that
		// callback runs.
		ScreenManager.Instance.LoadScreen( typeof( ScreenConfirmation ), "ScreenConfirmationQuickPlayProfile", ( Screen screen ) =>
		{
			screenConfirmationQuickPlay = screen as ScreenConfirmation;
			
			screenConfirmationQuickPlay.Initialise( "DELETE QUICK MATCH?", new[] { "YES", "NO" }, ( int buttonId ) =>
			{
				// Button 0 is YES: it drops the saved quick match by nulling profile.MatchData and
				// rebuilds the screen. Either answer closes the dialog.
				if( buttonId == 0 )
				{
					profile.MatchData = null;
					
					this.ResetScreen();
					
					// play sound
					AudioManager.Instance.PlaySound( "sfx_frontend_confirm_01", "SFX" );
				}
				else
				{
					// play sound
					AudioManager.Instance.PlaySound( "sfx_frontend_back_01", "SFX" );
				}
				
				screenConfirmationQuickPlay.Disable();
				
			} );
			
		} );
		
		// The job's condition is true only once the callback above has stored the dialog.
		LoadJobs.Add( new Job( () => screenConfirmationQuickPlay != null, null ) );

		#endregion
		
		#region Tournament new confirmation
		
		ScreenManager.Instance.LoadScreen( typeof( ScreenConfirmation ), "ScreenConfirmationTournamentProfile", ( Screen screen ) =>
		{
			screenConfirmationTournament = screen as ScreenConfirmation;
			
			screenConfirmationTournament.Initialise( "DELETE TOURNAMENT?", new[] { "YES", "NO" }, ( int buttonId ) =>
			{
				if( buttonId == 0 )
				{
					// A confirmed tournament delete goes through TournamentComplete before the
					// tiles are rebuilt.
					profile.TournamentComplete();
					
					this.ResetScreen();
					
					// play sound
					AudioManager.Instance.PlaySound( "sfx_frontend_confirm_01", "SFX" );
				}
				else
				{
					// play sound
					AudioManager.Instance.PlaySound( "sfx_frontend_back_01", "SFX" );
				}
				
				screenConfirmationTournament.Disable();
				
			} );

		} );
		
		LoadJobs.Add( new Job( () => screenConfirmationTournament != null, null ) );
		
		#endregion
		
		#region Exit confirmation

		ScreenManager.Instance.LoadScreen( typeof( ScreenConfirmation ), "ScreenConfirmationExit", ( Screen screen ) =>
		{
			this.ScreenConfirmationExit = screen as ScreenConfirmation;
			
			this.ScreenConfirmationExit.Initialise( "EXIT GAME?", new[] { "YES", "NO" }, ( int buttonId ) =>
			{
				if( buttonId == 0 )
				{
					// play sound
					AudioManager.Instance.PlaySound( "sfx_frontend_confirm_01", "SFX" );
					
					// Application.Quit is ignored when running in the Unity editor, so there only
					// the dialog closes.
					Application.Quit();
				}
				else
				{
					// play sound
					AudioManager.Instance.PlaySound( "sfx_frontend_back_01", "SFX" );
				}
				
				this.ScreenConfirmationExit.Disable();
				
			} );
			
		} );
		
		LoadJobs.Add( new Job( () => this.ScreenConfirmationExit != null, null ) );
		
		#endregion
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	protected override void OnDestroy()
	{
		ScreenManager screenManager = ScreenManager.Instance;
		
		// ScreenManager can already be gone during shutdown, and then there is nothing to unload
		// through.
		if( screenManager == null )
		{
			return;
		}

		// Each dialog is unloaded only if its load callback ran, and its field is cleared
		// afterwards.
		if( this.screenConfirmationQuickPlay != null )
		{
			screenManager.UnloadScreen( this.screenConfirmationQuickPlay );
			this.screenConfirmationQuickPlay = null;
		}
		
		if( this.screenConfirmationTournament != null )
		{
			screenManager.UnloadScreen( this.screenConfirmationTournament );
			this.screenConfirmationTournament = null;
		}

		if( this.ScreenConfirmationExit != null )
		{
			screenManager.UnloadScreen( this.ScreenConfirmationExit );
			this.ScreenConfirmationExit = null;
		}
		
		base.OnDestroy();
	}
	
	#endregion
	
	//--------------------------------------------------------------------------------------------------------------
	
	public override void Enable()
	{
		base.Enable();
		
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		// Tiles are rebuilt on every enable so they reflect any game saved or finished since the
		// last visit.
		this.ConfigureQuickPlay();
		this.ConfigureTournament();
		
		SceneManager sceneManager = SceneManager.Instance;
		SceneStructure sceneStructure = sceneManager.CurrentScene as SceneStructure;

		ScreenManager.Instance.ScreenBackground.SetTeamBackground();

		// setup colors
		int favouriteTeamIndex = profile.FavouriteTeamIndex;
		
		// default to heat when no favourite team is set
		if( favouriteTeamIndex == -1 )
		{
			favouriteTeamIndex = (int)PlayerDatabase.TeamName.Heat;
		}
		
		// The favourite index picks both the tint for every ColoredUIElements image and the logo
		// sprite.
		Color favouriteTeamColor = PlayerDatabase.TeamColors[ favouriteTeamIndex ];
		this.FavoriteTeamLogo.sprite = this.atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ favouriteTeamIndex ] );
		
		for( int i = 0; i < this.ColoredUIElements.Length; i++ )
		{
			Image coloredUiElement = this.ColoredUIElements[ i ];
			coloredUiElement.color = favouriteTeamColor;
		}

		// hide register button
		if( profile.Registered )
		{
			// Enable only hides this button and never reactivates it.
			this.ButtonRegister.SetActive( false );
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	private void ConfigureQuickPlay()
	{
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		
		MatchData matchData = profile.MatchData;
		
		// check in progress
		bool quickPlaySavedGameFound = matchData != null && matchData.InProgress;

		// A saved match counts only when MatchData exists and is still InProgress; otherwise the
		// new-game panel shows instead.
		if( quickPlaySavedGameFound )
		{
			this.NewQuickPlay.alpha = 0f;
			this.NewQuickPlay.interactable = false;
			this.NewQuickPlay.blocksRaycasts = false;
			// No schedule entry is passed and inTournament is false, so the tile's heading comes
			// from the MatchData's gender.
			this.QuickPlay.Configure( true, matchData, this.atlasTeamLogos, null, false );
		}
		else
		{
			this.NewQuickPlay.alpha = 1f;
			this.NewQuickPlay.interactable = true;
			this.NewQuickPlay.blocksRaycasts = true;
			// A hidden tile needs no data, so nulls are passed.
			this.QuickPlay.Configure( false, null, null, null, false );
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	private void ConfigureTournament()
	{
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		
		// When this MatchData is null, Configure shows the scheduled match looked up below
		// instead.
		MatchData matchData = profile.TournamentData.MatchData;
		
		TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
		Gender gender = profile.TournamentData.Gender;
		TournamentData tournamentData = profile.TournamentData;
		// The current fixture is found from the profile's tournament gender and CurrentMatch
		// index.
		TournamentDatabase.Match match = TournamentDatabase.GetCurrentMatch( gender, tournamentData.CurrentMatch );

		// check in progress
		bool tournamentSavedGameFound = profile.TournamentData.InProgress;
		
		// Unlike quick play, this tests TournamentData.InProgress rather than the match's own
		// flag.
		if( tournamentSavedGameFound )
		{
			this.NewTournament.alpha = 0f;
			this.NewTournament.interactable = false;
			this.NewTournament.blocksRaycasts = false;
			this.Tournament.Configure( true, matchData, this.atlasTeamLogos, match, true );
		}
		else
		{
			this.NewTournament.alpha = 1f;
			this.NewTournament.interactable = true;
			this.NewTournament.blocksRaycasts = true;
			this.Tournament.Configure( false, null, null, null, false );
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	// button click callbacks
	
	public void ButtonQuickPlay_OnClick()
	{
		// invoke callback
		if( this.SelectQuickPlay != null )
		{
			this.SelectQuickPlay();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonQuickPlayNew_OnClick()
	{
		// The new-game button asks for confirmation first. The dialog must have finished loading,
		// or this field is still null.
		this.screenConfirmationQuickPlay.Enable();
	}

	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonTournament_OnClick()
	{
		// invoke callback
		if( this.SelectTournament != null )
		{
			this.SelectTournament();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonTournamentNew_OnClick()
	{
		this.screenConfirmationTournament.Enable();
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonRegister_OnClick()
	{
		// invoke callback
		if( this.SelectRegister != null )
		{
			this.SelectRegister();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonOptions_OnClick()
	{
		// invoke callback
		if( this.SelectOptions != null )
		{
			this.SelectOptions();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonFavouriteTeamSelect_OnClick()
	{
		// invoke callback
		if( this.SelectFavouriteTeam != null )
		{
			this.SelectFavouriteTeam();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ButtonZaldeVexLogo_OnClick()
	{
		// Passes the fixed address to the platform to open; the screen itself is unchanged.
		Application.OpenURL( "http://www.studio.example" );
	}
	
	//--------------------------------------------------------------------------------------------------------------
}
