/*
 * Shows the tournament fixture list as a horizontal scroll of pages, with one list per gender.
 * Load hides the title, fetches the logo atlas and builds a page for every fixture of both genders
 * once. Each Enable sets the title and fades in only the list matching the profile's tournament
 * gender, making it interactive when the fade ends. Disable hides that list again and scrolls it
 * back to its first page. ExitButton_OnClick raises SelectExit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTournament : Screen
{
	//--------------------------------------------------------------------------------------------------------------
	
	public GameObject PageTournamentSchedulePrefab;
	
	public Text Title;

	public CanvasGroup ScheduleBBLCanvasGroup;
	public CanvasGroup ScheduleWBBLCanvasGroup;
	
	public HorizontalScroll HorizontalScrollScheduleBBL;
	public HorizontalScroll HorizontalScrollScheduleWBBL;

	public CanvasGroup StartGameCanvasGroup;
	
	//--------------------------------------------------------------------------------------------------------------
	
	private Atlas atlasTeamLogos;
	
	//--------------------------------------------------------------------------------------------------------------
	
	public event System.Action SelectExit;
	
	//--------------------------------------------------------------------------------------------------------------
	
	#region Loading
	
	protected override void Load()
	{
		base.Load();

		// The title starts fully transparent and is faded in together with the schedule.
		this.Title.color = new Color( 1f, 1f, 1f, 0f );

		this.atlasTeamLogos = AtlasManager.Instance.Atlases[ "AtlasTeamLogos".ToHash( true ) ];

		// Pages are built once here, not on each enable.
		this.CreateSchedulePages();
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	#endregion

	//--------------------------------------------------------------------------------------------------------------
	
	public override void Enable()
	{
		base.Enable();

		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		
		TournamentData tournamentData = profile.TournamentData;
		
		// TournamentNames is indexed by the numeric Gender value.
		this.Title.text = TournamentDatabase.TournamentNames[ (int)tournamentData.Gender ];
			
		this.FadeUpTournamentSchedule();
	}

	//--------------------------------------------------------------------------------------------------------------
	
	public override void Disable()
	{
		// Hiding on disable leaves the list at alpha 0, so the next Enable fades it in from
		// scratch.
		base.Disable();
		
		// reset the screen for next enable
		this.ResetScreen();
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	private void ResetScreen()
	{
		this.ResetTournamentSchedule( true );
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	private void CreateSchedulePages()
	{
		TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
		
		// Two passes, one per fixture list in TournamentBase.
		for( int genderIndex = 0; genderIndex < 2; genderIndex++ )
		{
			TournamentDatabase.Match[] matches = tournamentDatabase.TournamentBase[ genderIndex ];
			
			int matchesLength = matches.Length;
			for( int matchIndex = 0; matchIndex < matchesLength; matchIndex++ )
			{
				// One page per fixture, all instantiated up front.
				GameObject pageTournamentScheduleGameObject = GameObject.Instantiate( this.PageTournamentSchedulePrefab ) as GameObject;
				PageTournamentSchedule pageTournamentSchedule = pageTournamentScheduleGameObject.GetComponent< PageTournamentSchedule >();
				
				// Index 0 fills the BBL scroll and any other index the WBBL scroll.
				HorizontalScroll horizontalScrollSchedule = ( genderIndex == 0 ) ? ( this.HorizontalScrollScheduleBBL ) : ( this.HorizontalScrollScheduleWBBL );
				pageTournamentSchedule.HorizontalScroll = horizontalScrollSchedule;
				
				// set up the team display
				if( matches[ matchIndex ].HomeTeamIndex >= 0 && matches[ matchIndex ].AwayTeamIndex >= 0 )
				{
					// Reached only when both team indices are non-negative. A fixture with a
					// negative index keeps the prefab's team text and logos and shows just date
					// and venue.
					int teamIndex = matches[ matchIndex ].HomeTeamIndex;
					
					pageTournamentSchedule.TeamA.text = PlayerDatabase.TeamNames[ teamIndex ];
					pageTournamentSchedule.TeamA.color = PlayerDatabase.TeamColors[ teamIndex ];
					pageTournamentSchedule.LogoA.sprite = this.atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ teamIndex ] );

					teamIndex = matches[ matchIndex ].AwayTeamIndex;
					
					pageTournamentSchedule.TeamB.text = PlayerDatabase.TeamNames[ teamIndex ];
					pageTournamentSchedule.TeamB.color = PlayerDatabase.TeamColors[ teamIndex ];
					pageTournamentSchedule.LogoB.sprite = this.atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ teamIndex ] );
				}
				
				// Date and venue joined with a single space.
				pageTournamentSchedule.Date.text = matches[ matchIndex ].Date + " " + matches[ matchIndex ].Venue;

				RectTransform rectTransform = pageTournamentScheduleGameObject.transform as RectTransform;
				// Passing false keeps the page's local layout values rather than its world
				// position, and the prefab's scale is reapplied afterwards.
				rectTransform.SetParent( horizontalScrollSchedule.Content, false );
				rectTransform.localScale = this.PageTournamentSchedulePrefab.transform.localScale;
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
	
	public void ExitButton_OnClick()
	{
		// invoke exit delegates
		if( this.SelectExit != null )
		{
			this.SelectExit();
		}
	}
	
	/// <summary>
	/// Picks the list for the profile's gender and hides the other at once. It then tweens the
	/// chosen list's alpha and the title's alpha from 0 to 1 over 0.25 seconds.
	/// </summary>
	private void FadeUpTournamentSchedule( Action completeCallback = null )
	{
		CanvasGroup scheduleCanvasGroup;
		HorizontalScroll horizontalScrollSchedule;

		// check gender and set up the schedules and teams in the correct gender
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		
		TournamentData tournamentData = profile.TournamentData;
		
		if( tournamentData.Gender == Gender.Male )
		{
			scheduleCanvasGroup = this.ScheduleBBLCanvasGroup;
			horizontalScrollSchedule = this.HorizontalScrollScheduleBBL;
			
			// make sure the other schedule isn't displayed
			this.ScheduleWBBLCanvasGroup.alpha = 0f;
			this.ScheduleWBBLCanvasGroup.interactable = false;
			this.ScheduleWBBLCanvasGroup.blocksRaycasts = false;
		}
		else
		{
			scheduleCanvasGroup = this.ScheduleWBBLCanvasGroup;
			horizontalScrollSchedule = this.HorizontalScrollScheduleWBBL;
			
			// make sure the other schedule isn't displayed
			this.ScheduleBBLCanvasGroup.alpha = 0f;
			this.ScheduleBBLCanvasGroup.interactable = false;
			this.ScheduleBBLCanvasGroup.blocksRaycasts = false;
		}
		
		// Input is enabled only in the completion callback, so the list takes no clicks while
		// still fading.
		TransitionManager.StartTransition( ( object alpha ) =>
		{
			scheduleCanvasGroup.alpha = (float)alpha;
			
			this.Title.color = new Color( 1f, 1f, 1f, (float)alpha );
			
		}, new object[] { 0f, 1f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, () =>
		{
			scheduleCanvasGroup.interactable = true;
			scheduleCanvasGroup.blocksRaycasts = true;
			horizontalScrollSchedule.Interactable = true;
			
			if( completeCallback != null )
			{
				completeCallback();
			}
		} );
		
	}
	
	/// <summary>
	/// Resolves the same gender's list as the fade, hides it at once and returns its scroll to page
	/// 0.
	/// </summary>
	private void ResetTournamentSchedule( bool instant = false )
	{
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		
		TournamentData tournamentData = profile.TournamentData;
		
		CanvasGroup scheduleCanvasGroup;
		HorizontalScroll horizontalScrollSchedule;
		
		if( tournamentData.Gender == Gender.Male )
		{
			scheduleCanvasGroup = this.ScheduleBBLCanvasGroup;
			horizontalScrollSchedule = this.HorizontalScrollScheduleBBL;
		}
		else
		{
			scheduleCanvasGroup = this.ScheduleWBBLCanvasGroup;
			horizontalScrollSchedule = this.HorizontalScrollScheduleWBBL;
		}
		
		scheduleCanvasGroup.alpha = 0f;
		scheduleCanvasGroup.interactable = false;
		scheduleCanvasGroup.blocksRaycasts = false;
		horizontalScrollSchedule.ResetPagePositions( 0 );
	}
	
	public void StartMatch_Click()
	{
	}
	
	//--------------------------------------------------------------------------------------------------------------
}
