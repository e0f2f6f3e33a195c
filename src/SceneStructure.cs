/*
 * Runs the front-end menu scene of a cricket game: it loads the menu screens, wires their events,
 * and moves the player between the title, quick play, tournament, options, favourite-team,
 * register, codes and credits screens. Load asks ScreenManager for each screen and queues a job
 * that waits for that screen's callback to fill its field; SceneInitialise then subscribes to the
 * screens' events and picks the first screen from the saved profile. Each transition is a
 * coroutine that waits for a fade down, swaps the screens and fades back up. Every screen's
 * _Enable clears the shared nav bar's Back and Home listeners and adds its own, so the old
 * screen's _Disable must run before the new screen's _Enable. Match setup writes a MatchData into
 * the profile, saves it and loads the gameplay scene.
 */
using GameAnalyticsSDK;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SceneStructure : Scene
{
    #region Colors
    /// <summary>
    /// Shared colour constants given as 0–1 RGB floats; Unity's three-argument Color constructor
    /// sets alpha to 1.
    /// </summary>
    public static readonly Color ButtonDarkColor = new Color(0.12156863f, 0.12156863f, 0.12156863f);
    public static readonly Color ButtonLightColor = new Color(0.84705883f, 0.88235295f, 0.11764706f);
    public static readonly Color WhiteColor = new Color(0.95686275f, 0.95686275f, 0.95686275f);
    public static readonly Color BlackColor = new Color(0, 0, 0);
    #endregion

    #region Screens
    /// <summary>
    /// The one nav bar the menu screens share; each screen's _Enable rewires its Back and Home
    /// buttons, and most paths back to the title hide it again.
    /// </summary>
    public ScreenNavBar ScreenNavBar { get; set; }

    /// <summary>
    /// These screen references start null and are filled asynchronously by the LoadScreen callbacks
    /// in Load; OnDestroy unloads each one and clears it.
    /// </summary>
    private ScreenTitle screenTitle;
    private ScreenQuickPlay screenQuickPlay;
    private ScreenMatchOptions screenMatchOptions;
    private ScreenLeagueSelect screenLeagueSelect;
    private ScreenTeamSelectTournament screenTeamSelectTournament;
    private ScreenTeamSelectQuickPlay screenTeamSelectQuickPlay;
    private ScreenTournamentHome screenTournamentHome;
    private ScreenTournamentFixture screenTournamentFixture;
    private ScreenTournamentLadder screenTournamentLadder;
    private ScreenRegister screenRegister;
    private ScreenCodes screenCodes;
    private ScreenOptions screenOptions;

    private bool quickMatch;
    private bool devAccess;
    #endregion

    /// <summary>
    /// League gender for the tournament flow: set to Male or Female when a league is picked, or
    /// restored from TournamentData when a tournament in progress is resumed.
    /// </summary>
    public Gender GenderSelected;

    /// <summary>
    /// True while the tournament team-select screen is being used to pick the favourite team;
    /// ScreenTeamSelectTournament_SelectionMade branches on it to tell that use apart from starting
    /// a tournament.
    /// </summary>
    private bool selectingFavouriteTeam = false;
    /// <summary>
    /// Records where favourite-team selection was entered from, so its back handler knows whether
    /// to return to the title screen or to the options screen.
    /// </summary>
    private enum FavouriteTeamOrigin
    {
        TileScreen, Options
    }
    private FavouriteTeamOrigin favouriteTeamOrigin;

    /// <summary>
    /// Tells CreateMatch which match builder to call. It is set true when the quick-play match
    /// options are shown and false when the tournament match options are shown, because both paths
    /// share screenMatchOptions.
    /// </summary>
    private bool quickPlay;

    #region ScreenTournamentHome
    /// <summary>
    /// Chooses which pair of nav-bar handlers the tournament home screen gets.
    /// ScreenTournamentHome_Disable reads the state again to remove the same pair, so it must not
    /// change between the Enable and Disable calls. NewTournament is the enum's first value, so it
    /// is the default.
    /// </summary>
    private enum ScreenTournamentHomeState
    {
        NewTournament,
        ContinueTournament
    }
    private ScreenTournamentHomeState screenTournamentHomeState;
    #endregion

    #region ScreenOptions
    private ScreenCredits screenCredits;
    #endregion

    /// <summary>
    /// Requests each screen by type and name and records a load job for each. A job's condition
    /// becomes true once the matching callback has assigned its field. SceneInitialise dereferences
    /// these fields without null checks, so it relies on the callbacks having run.
    /// </summary>
    protected override void Load()
    {
        base.Load();
        // Selects the quality level at index 6 of the project's Quality settings list; the true
        // argument applies expensive changes at once instead of deferring them.
        QualitySettings.SetQualityLevel(6, true);

		ScreenManager sm = ScreenManager.Instance;

        // The callback casts with as, so a screen of an unexpected type would leave the field
        // null, and its job below would never be satisfied.
        sm.LoadScreen(typeof(ScreenNavBar), "ScreenNavBar", (screen) => { ScreenNavBar = (screen as ScreenNavBar); });
        sm.LoadScreen(typeof(ScreenTitle), "ScreenTitle", (screen) => { screenTitle = (screen as ScreenTitle); });
        sm.LoadScreen(typeof(ScreenQuickPlay), "ScreenQuickPlay", (screen) => { screenQuickPlay = (screen as ScreenQuickPlay); });
        sm.LoadScreen(typeof(ScreenMatchOptions), "ScreenMatchOptions", (screen) => { screenMatchOptions = (screen as ScreenMatchOptions); });
        sm.LoadScreen(typeof(ScreenLeagueSelect), "ScreenLeagueSelect", (screen) => { screenLeagueSelect = (screen as ScreenLeagueSelect); });
        sm.LoadScreen(typeof(ScreenTeamSelectTournament), "ScreenTeamSelectTournament", (screen) => { screenTeamSelectTournament = (screen as ScreenTeamSelectTournament); });
        sm.LoadScreen(typeof(ScreenTeamSelectQuickPlay), "ScreenTeamSelectQuickPlay", (screen) => { screenTeamSelectQuickPlay = (screen as ScreenTeamSelectQuickPlay); });
        sm.LoadScreen(typeof(ScreenTournamentHome), "ScreenTournamentHome", (screen) => { screenTournamentHome = (screen as ScreenTournamentHome); });
        sm.LoadScreen(typeof(ScreenTournamentFixture), "ScreenTournamentFixture", (screen) => { screenTournamentFixture = (screen as ScreenTournamentFixture); });
        sm.LoadScreen(typeof(ScreenTournamentLadder), "ScreenTournamentLadder", (screen) => { screenTournamentLadder = (screen as ScreenTournamentLadder); });
        sm.LoadScreen(typeof(ScreenCodes), "ScreenCodes", (screen) => { screenCodes = (screen as ScreenCodes); });
        sm.LoadScreen(typeof(ScreenCredits), "ScreenCredits", (screen) => { screenCredits = (screen as ScreenCredits); });
        sm.LoadScreen(typeof(ScreenOptions), "ScreenOptions", (screen) => { screenOptions = (screen as ScreenOptions); });
        sm.LoadScreen(typeof(ScreenRegister), "ScreenRegister", (screen) => { screenRegister = (screen as ScreenRegister); });

        // Each job's condition is its field being non-null, and each screen requested above has a
        // matching job here, so adding a screen means adding both lines.
        LoadJobs.Add(new Job(() => ScreenNavBar != null));
        LoadJobs.Add(new Job(() => screenTitle != null));
        LoadJobs.Add(new Job(() => screenQuickPlay != null));
        LoadJobs.Add(new Job(() => screenMatchOptions != null));
        LoadJobs.Add(new Job(() => screenLeagueSelect != null));
        LoadJobs.Add(new Job(() => screenTeamSelectTournament != null));
        LoadJobs.Add(new Job(() => screenTeamSelectQuickPlay != null));
        LoadJobs.Add(new Job(() => screenTournamentHome != null));
        LoadJobs.Add(new Job(() => screenTournamentFixture != null));
        LoadJobs.Add(new Job(() => screenTournamentLadder != null));
        LoadJobs.Add(new Job(() => screenCodes != null));
        LoadJobs.Add(new Job(() => screenCredits != null));
        LoadJobs.Add(new Job(() => screenOptions != null));
        LoadJobs.Add(new Job(() => screenRegister != null));
    }

    public override void SceneUpdate()
    {
        base.SceneUpdate();

    }

    /// <summary>
    /// Expects the screen fields to be set. It subscribes this scene's handlers, shows the
    /// background, chooses the first screen from the saved profile and starts the menu music if
    /// none is playing.
    /// </summary>
    public override void SceneInitialise()
    {
        base.SceneInitialise();

        screenTitle.SelectQuickPlay += SelectQuickPlay;
        // The New variants of the quick-play and tournament buttons go to the same handlers as the
        // plain ones.
        screenTitle.SelectQuickPlayNew += SelectQuickPlay;
        screenTitle.SelectTournament += SelectTournament;
        screenTitle.SelectTournamentNew += SelectTournament;
        screenTitle.SelectOptions += SelectOptions;
        screenTitle.SelectRegister += SelectRegister;
        screenTitle.SelectFavouriteTeam += SelectFavouriteTeam;

        screenQuickPlay.SelectExit += ScreenQuickPlay_SelectExit;

        // The SelectBBL event is handled by ScreenLeagueSelect_SelectIXVITO, which picks
        // Gender.Male; SelectWBBL picks Gender.Female.
        screenLeagueSelect.SelectBBL += ScreenLeagueSelect_SelectIXVITO;
        screenLeagueSelect.SelectWBBL += ScreenLeagueSelect_SelectWBBL;

        // Neither team-select event carries the chosen team; the handlers read team indices from
        // the profile afterwards.
        screenTeamSelectTournament.SelectionMade += ScreenTeamSelectTournament_SelectionMade;
        screenTeamSelectQuickPlay.SelectionMade += ScreenTeamSelectQuickPlay_SelectionMade;

        screenTournamentHome.SelectedPlay += ScreenTournamentHome_SelectedPlayMatch;
        screenTournamentHome.SelectedResults += ScreenTournamentHome_SelectedResults;
        screenTournamentHome.SelectedLadder += ScreenTournamentHome_SelectedLadder;
        screenTournamentHome.SelectedFixture += ScreenTournamentHome_SelectedFixture;

        // The per-option events below go to empty handlers, and only PlayMatch starts anything.
        // The chosen options are taken from profile.MatchOptions when the match is built.
        screenMatchOptions.SelectedBowlFirst += ScreenMatchOptions_SelectedBowlFirst;
        screenMatchOptions.SelectedBatFirst += ScreenMatchOptions_SelectedBatFirst;
        screenMatchOptions.SelectedOvers2 += ScreenMatchOptions_SelectedOvers2;
        screenMatchOptions.SelectedOvers5 += ScreenMatchOptions_SelectedOvers5;
        screenMatchOptions.SelectedOvers10 += ScreenMatchOptions_SelectedOvers10;
        screenMatchOptions.SelectedOvers15 += ScreenMatchOptions_SelectedOvers15;
        screenMatchOptions.SelectedOvers20 += ScreenMatchOptions_SelectedOvers20;
        screenMatchOptions.SelectedDifficultyEasy += ScreenMatchOptions_SelectedDifficultyEasy;
        screenMatchOptions.SelectedDifficultyMedium += ScreenMatchOptions_SelectedDifficultyMedium;
        screenMatchOptions.SelectedDifficultyHard += ScreenMatchOptions_SelectedDifficultyHard;
        screenMatchOptions.SelectedGenderMale += ScreenMatchOptions_SelectedGenderMale;
        screenMatchOptions.SelectedGenderFemale += ScreenMatchOptions_SelectedGenderFemale;
        screenMatchOptions.PlayMatch += ScreenMatchOptions_PlayMatch;

        screenOptions.SelectFavouriteTeam += ScreenOptions_SelectedFavouriteTeam;
        screenOptions.ViewCredits += SelectCredits;

        // The codes screen's own back event uses the nav-bar back handler, so both return to the
        // title screen.
        screenCodes.SelectBack += ScreenCodes_OnBackClicked;

        screenRegister.Register += ScreenRegister_Register;

        ScreenManager.Instance.ScreenBackground.Enable();

		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		// A chosen favourite team becomes the default home team. A negative index means none has
		// been chosen yet, and that case leads to first-time selection below.
		if (profile.FavouriteTeamIndex >= 0)
		{
			profile.MatchOptions.HomeTeamIndex = profile.FavouriteTeamIndex;
		}

		// If PlayingTournamentMatch is still true on entry, the player goes straight to the
		// tournament home in ContinueTournament state, whose nav buttons lead back to the title.
		if (profile.PlayingTournamentMatch)
		{
			screenTournamentHomeState = ScreenTournamentHomeState.ContinueTournament;
			ScreenTournamentHome_Enable();

			ScreenNavBar.Enable();
		}
		else if (profile.FavouriteTeamIndex >= 0)
		{
			screenTitle.Enable();
		}
		else
		{
			// On first run with no favourite team, the picker opens without a fade and with the
			// nav bar's back and home buttons hidden, so the way out is through picking a team.
			SelectFavouriteTeam1stTime();
		}


		GameManager gameManager = GameManager.Instance;
		AudioManager audioManager = AudioManager.Instance;

        // Music starts only when GameManager holds no track yet, so coming back to this scene with
        // a track already stored does not start a second loop.
        if (gameManager.musicTrack == null)
            gameManager.musicTrack = audioManager.PlaySoundLooping("mus_angie_edit", "Music");

    }

    /// <summary>
    /// Handles the match options' play button. CreateMatch builds the MatchData and requests the
    /// gameplay scene first. The batting order is then filled in on the current match data, and the
    /// profile is saved last so the finished data is written.
    /// </summary>
    private void ScreenMatchOptions_PlayMatch()
    {
        CreateMatch();

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;

        MatchData matchData = profile.GetCurrentMatchData();
        // Only a match not yet marked InProgress gets its batting order set, so a match being
        // resumed keeps the order already stored.
        if (matchData != null && !matchData.InProgress)
        {
            if (profile.PlayingTournamentMatch)
            {
                PlayerDatabase playerDatabase = PlayerDatabase.Instance;

                // When the human bowls first, the other side bats first: HumanTeamIndex 0 gives
                // (0+1)&1 = 1, and 1 gives (1+1)&1 = 0. When the human elects to bat, the human's
                // own index is used.
                int teamBattingFirstIndex = ProfileManager.Instance.PlayerElectedToBatFirst ? matchData.HumanTeamIndex : (matchData.HumanTeamIndex + 1) & 1;
                matchData.TeamBattingFirstIndex = teamBattingFirstIndex;
                // The side batting first is also the side batting now, because play starts with
                // the first innings.
                matchData.BattingTeamIndex = teamBattingFirstIndex;
                matchData.InProgress = true;
                // On the tournament path only, the teams are generated again after the batting
                // order has been set.
                playerDatabase.GenerateTeams(matchData);
            }
            else
            {
                // Quick play always puts the human in slot 0, so batting first means team 0 and
                // bowling first means team 1.
                bool humanBatsFirst = ProfileManager.Instance.PlayerElectedToBatFirst;
                int teamBattingFirstIndex = humanBatsFirst ? 0 : 1;
                matchData.TeamBattingFirstIndex = teamBattingFirstIndex;
                matchData.BattingTeamIndex = teamBattingFirstIndex;
                matchData.HumanTeamIndex = 0;
                matchData.InProgress = true;
            }
        }

        // The profile is saved on every press, whether or not the match data changed above.
        profileManager.Save(profileManager.Profile);
    }

    #region ScreenQuickPlay
    private void ScreenQuickPlay_SelectExit()
    {
        // The swap back to the title runs in a coroutine so it can wait for the fade; the other
        // handlers in this scene follow the same pattern.
        StartCoroutine(ScreenQuickPlay_SelectExitCoroutine());
    }

    private IEnumerator ScreenQuickPlay_SelectExitCoroutine()
    {
        // Screens are swapped only after FadeDown has finished, so the change stays hidden behind
        // the fade. FadeUp is started but not waited on.
        yield return ScreenManager.Instance.FadeDown(0.25f);

        screenQuickPlay.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region MainMenu:QuickPlay
    /// <summary>
    /// Entering quick play either resumes a match already in progress or sets up default teams and
    /// goes to team selection.
    /// </summary>
    private void SelectQuickPlay()
    {
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		// Cleared before the current match data is read, which marks this as a quick-play session.
		profile.PlayingTournamentMatch = false;

		MatchData matchData = profile.GetCurrentMatchData();
		if (matchData != null && matchData.InProgress == true)
        {
            AudioManager.Instance.PlaySoundRandom("sfx_frontend_startgame_0", 4);

            // Quick play was in progress so load the match up
            SceneManager.Instance.LoadScene("SceneGameplay", 0.25f, null, LoadingScreen.Type.BuyTickets);
        }
        else
        {
			// A fresh quick match defaults to the favourite team as both the human's team and the
			// home team, with the next team index as the opponent.
			profile.MatchOptions.HumanTeamIndex = profile.FavouriteTeamIndex;
			profile.MatchOptions.HomeTeamIndex = profile.FavouriteTeamIndex;
			// The modulo wraps the last team round to index 0. With a hypothetical count of 8,
			// home index 7 gives (7+1)%8 = 0, and home index 2 gives 3.
			profile.MatchOptions.AwayTeamIndex = (profile.MatchOptions.HomeTeamIndex + 1) % (int)PlayerDatabase.TeamName.Count;

			StartCoroutine(SelectQuickPlayCoroutine());
        }
    }

    private IEnumerator SelectQuickPlayCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        screenTitle.Disable();
        // ScreenTeamSelectQuickPlay_Enable takes over the nav-bar listeners before the nav bar
        // itself is shown.
        ScreenTeamSelectQuickPlay_Enable();
        ScreenNavBar.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenTeamSelectQuickPlay
    /// <summary>
    /// Once a team is chosen for quick play, this moves on to the shared match-options screen in
    /// quick-play mode.
    /// </summary>
    private void ScreenTeamSelectQuickPlay_SelectionMade()
    {
        StartCoroutine(ScreenTeamSelectQuickPlay_SelectionMadeCoroutine());
    }

    private IEnumerator ScreenTeamSelectQuickPlay_SelectionMadeCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectQuickPlay_Disable();
        ScreenQuickPlayMatchOptions_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    /// <summary>
    /// Shows the shared match-options screen for quick play. quickPlay is set here, not when the
    /// match starts, so CreateMatch builds a match for whichever options screen was shown last.
    /// </summary>
    private void ScreenQuickPlayMatchOptions_Enable()
    {
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		quickPlay = true;
		screenMatchOptions.Enable(profile.MatchOptions, false);

        // Clearing both buttons before adding means each click runs only this screen's handler,
        // whatever screen held the buttons before.
        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenQuickPlayMatchOptions_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenQuickPlayMatchOptions_OnHomeClicked);
    }

    /// <summary>
    /// Hides the match options and strips the nav bar's runtime listeners. It must run before the
    /// next screen's _Enable, or that screen's new listeners would be wiped as well.
    /// </summary>
    private void ScreenQuickPlayMatchOptions_Disable()
    {
        screenMatchOptions.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenQuickPlayMatchOptions_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenQuickPlayMatchOptions_OnHomeClicked);
    }

    private void ScreenQuickPlayMatchOptions_OnBackClicked()
    {
        StartCoroutine(ScreenQuickPlayMatchOptions_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenQuickPlayMatchOptions_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        // Back from the quick-play match options returns to team selection, and the nav bar stays
        // shown.
        ScreenQuickPlayMatchOptions_Disable();
        ScreenTeamSelectQuickPlay_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenQuickPlayMatchOptions_OnHomeClicked()
    {
        StartCoroutine(ScreenQuickPlayMatchOptions_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenQuickPlayMatchOptions_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenQuickPlayMatchOptions_Disable();
        // Home leaves the quick-play flow entirely, so the nav bar is hidden along with the match
        // options.
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    /// <summary>
    /// Shows quick-play team selection on the profile's MatchOptions, which holds the home and away
    /// teams set up by SelectQuickPlay.
    /// </summary>
    private void ScreenTeamSelectQuickPlay_Enable()
    {
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		screenTeamSelectQuickPlay.Enable(profile.MatchOptions);

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTeamSelectQuickPlay_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTeamSelectQuickPlay_OnHomeClicked);
    }

    /// <summary>
    /// Removes only this screen's own handlers; the next _Enable clears the rest.
    /// </summary>
    private void ScreenTeamSelectQuickPlay_Disable()
    {
        screenTeamSelectQuickPlay.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTeamSelectQuickPlay_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTeamSelectQuickPlay_OnHomeClicked);
    }

    private void ScreenTeamSelectQuickPlay_OnBackClicked()
    {
        StartCoroutine(ScreenTeamSelectQuickPlay_OnBackClickedCoroutine());
    }

    /// <summary>
    /// Back and Home from team selection both end at the title screen; only Back plays the back
    /// sound.
    /// </summary>
    private IEnumerator ScreenTeamSelectQuickPlay_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectQuickPlay_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTeamSelectQuickPlay_OnHomeClicked()
    {
        StartCoroutine(ScreenTeamSelectQuickPlay_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenTeamSelectQuickPlay_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectQuickPlay_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region MainMenu:Tournament
    /// <summary>
    /// Enters the tournament flow. The InProgress flag on the saved TournamentData decides between
    /// resuming at the tournament home and picking a league.
    /// </summary>
    private void SelectTournament()
    {
        StartCoroutine(SelectTournamentCoroutine());
    }

    private IEnumerator SelectTournamentCoroutine()
    {
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		// Set before the fade, so the profile is already marked as in tournament mode while the
		// transition runs.
		profile.PlayingTournamentMatch = true;

		yield return ScreenManager.Instance.FadeDown(0.25f);
		screenTitle.Disable();

        if (profile.TournamentData.InProgress == true)
        {
            AudioManager.Instance.PlaySoundRandom("sfx_frontend_startgame_0", 4);

            // Pick up a tournament that was in progress
            GenderSelected = profile.TournamentData.Gender;
			// ContinueTournament makes the tournament home's nav buttons return to the title
			// through ScreenTournamentProfile_OnBackClicked.
			screenTournamentHomeState = ScreenTournamentHomeState.ContinueTournament;
			ScreenTournamentHome_Enable();
        }
        else
        {
            ScreenLeagueSelect_Enable();
		}

		// The nav bar is shown on both branches; the branch's _Enable call has already set its
		// listeners.
		ScreenNavBar.Enable();
		ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region MainMenu:Options
    private void SelectOptions()
    {
        StartCoroutine(SelectOptionsCoroutine());
    }

    private IEnumerator SelectOptionsCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        screenTitle.Disable();
        ScreenOptions_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    /// <summary>
    /// Shows options together with the nav bar. The return from credits and from favourite-team
    /// selection also comes through here, so this method re-enables the nav bar itself.
    /// </summary>
    private void ScreenOptions_Enable()
    {
        screenOptions.Enable(true);
        ScreenNavBar.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenOptions_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenOptions_OnHomeClicked);
    }

    /// <summary>
    /// Also hides the nav bar, so any caller that moves on to another nav-bar screen, such as
    /// favourite-team selection, must enable it again.
    /// </summary>
    private void ScreenOptions_Disable()
    {
        screenOptions.Disable();
        ScreenNavBar.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenOptions_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenOptions_OnHomeClicked);
    }
    private void ScreenOptions_OnBackClicked()
    {
        StartCoroutine(ScreenOptions_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenOptions_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenOptions_Disable();

        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenOptions_OnHomeClicked()
    {
        StartCoroutine(ScreenOptions_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenOptions_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenOptions_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region FavoriteTeam
    /// <summary>
    /// The favourite-team button in options records Options as the origin, so that leaving the
    /// picker returns to the options screen.
    /// </summary>
    private void ScreenOptions_SelectedFavouriteTeam()
    {
        favouriteTeamOrigin = FavouriteTeamOrigin.Options;
        StartCoroutine(ScreenOptions_SelectFavouriteTeamCoroutine());
    }

    private IEnumerator ScreenOptions_SelectFavouriteTeamCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        // ScreenOptions_Disable hides the nav bar and clears its listeners, so the nav bar is
        // enabled again here and ScreenFavouriteTeam_Enable adds fresh listeners afterwards.
        ScreenOptions_Disable();
        ScreenNavBar.Enable();
        ScreenFavouriteTeam_Enable(true);

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void SelectFavouriteTeam1stTime()
    {
        favouriteTeamOrigin = FavouriteTeamOrigin.TileScreen;
        StartCoroutine(SelectFavouriteTeam1stTimeCoroutine());
    }

    /// <summary>
    /// Shown without a fade on first run; the single yield only lets the coroutine finish on the
    /// next frame.
    /// </summary>
    private IEnumerator SelectFavouriteTeam1stTimeCoroutine()
    {
        ScreenNavBar.Enable();
        ScreenNavBar.HideBackButton();
        ScreenNavBar.HideHomeButton();

		ScreenFavouriteTeam_Enable(false);

        yield return null;
    }

    private void SelectFavouriteTeam()
    {
        favouriteTeamOrigin = FavouriteTeamOrigin.TileScreen;
        StartCoroutine(SelectFavouriteTeamCoroutine());
    }

    private IEnumerator SelectFavouriteTeamCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        screenTitle.Disable();
        ScreenNavBar.Enable();

        ScreenFavouriteTeam_Enable(true);

        ScreenManager.Instance.FadeUp(0.25f);
    }

    /// <summary>
    /// Reuses the tournament team-select screen to pick the favourite team, passing true as the
    /// first argument where the tournament path passes false, and passing allowBack through. The
    /// flag set here is what makes SelectionMade save and leave instead of starting a tournament.
    /// </summary>
    private void ScreenFavouriteTeam_Enable(bool allowBack)
    {
        selectingFavouriteTeam = true;

        screenTeamSelectTournament.Enable(true, allowBack);
        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenFavouriteTeam_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenFavouriteTeam_OnHomeClicked);
    }

    /// <summary>
    /// Clears the favourite-mode flag, so the next selection on the shared screen starts a
    /// tournament again.
    /// </summary>
    private void ScreenFavouriteTeam_Disable()
    {
        selectingFavouriteTeam = false;

        screenTeamSelectTournament.Disable();
        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenFavouriteTeam_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenFavouriteTeam_OnHomeClicked);
    }

    private void ScreenFavouriteTeam_OnBackClicked()
    {
        StartCoroutine(ScreenFavouriteTeam_OnBackClickedCoroutine());
    }

    /// <summary>
    /// Leaves the favourite-team picker, whether the player pressed Back or chose a team. It
    /// returns to the screen recorded in favouriteTeamOrigin, reloads the team background, saves
    /// the profile and waits one frame before fading up.
    /// </summary>
    private IEnumerator ScreenFavouriteTeam_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        // This is disabled before the next screen is enabled, so the listeners that screen adds
        // are kept.
        ScreenFavouriteTeam_Disable();

        // The title origin hides the nav bar. The Options origin goes through
        // ScreenOptions_Enable, which shows the nav bar and installs the options listeners.
        if (favouriteTeamOrigin == FavouriteTeamOrigin.TileScreen)
        {
            screenTitle.Enable();
			ScreenNavBar.Disable();
		}
        else
        {
            ScreenOptions_Enable();
        }

        // Reloaded while the screen is still faded down, so the new background is in place before
        // it becomes visible.
        ScreenManager.Instance.ScreenBackground.LoadNewTeamBackground();

        ProfileManager profileManager = ProfileManager.Instance;
        profileManager.Save(profileManager.Profile);

        // One frame passes before FadeUp, which gives the new screen and background an update
        // before they are revealed.
        yield return null;

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenFavouriteTeam_OnHomeClicked()
    {
        StartCoroutine(ScreenFavouriteTeam_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenFavouriteTeam_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectTournament_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenLeagueSelect
    /// <summary>
    /// Picking a league only records the gender; the coroutine below simulates the tournament and
    /// shows its home screen.
    /// </summary>
    private void ScreenLeagueSelect_SelectIXVITO()
    {
        GenderSelected = Gender.Male;
        StartCoroutine(ScreenLeagueSelect_SelectCoroutine());
    }

    private void ScreenLeagueSelect_SelectWBBL()
    {
        GenderSelected = Gender.Female;
        StartCoroutine(ScreenLeagueSelect_SelectCoroutine());
    }

    /// <summary>
    /// After the fade, this hides league select, simulates the new tournament's matches, saves, and
    /// shows the tournament home.
    /// </summary>
    private IEnumerator ScreenLeagueSelect_SelectCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenLeagueSelect_Disable();
        SimulateMatchesForNewTournament();
        ScreenTournamentHome_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    /// <summary>
    /// Runs SimulateMatches on the profile's TournamentData and saves the profile straight away, so
    /// the simulated results are written even if the player leaves before playing.
    /// </summary>
    private void SimulateMatchesForNewTournament()
    {
        TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
		TournamentData tournamentData = profile.TournamentData;

		tournamentData.SimulateMatches();

		profileManager.Save(profileManager.Profile);
    }
    #endregion

    #region ScreenTeamSelectTournament
    /// <summary>
    /// The shared team-select screen reports a choice here. selectingFavouriteTeam decides whether
    /// it was a favourite-team pick or the start of a new tournament.
    /// </summary>
    private void ScreenTeamSelectTournament_SelectionMade()
    {
        if (selectingFavouriteTeam)
        {
            // Calling the back handler starts the same return, save and fade sequence as pressing
            // Back. The coroutine runs only to its first yield, so the analytics call below
            // happens before the screens are swapped.
            ScreenFavouriteTeam_OnBackClicked();

            ProfileManager profileManager = ProfileManager.Instance;
            Profile profile = profileManager.Profile;

            // Tags later analytics with the favourite team's name, so FavouriteTeamIndex must be a
            // valid index into PlayerDatabase.TeamNames at this point.
            GameAnalytics.SetCustomDimension01(PlayerDatabase.TeamNames[profile.FavouriteTeamIndex]);
        }
        else
        {
            // NewTournament gives the tournament home the handler pair that leaves back to the
            // title.
            screenTournamentHomeState = ScreenTournamentHomeState.NewTournament;

            StartCoroutine(ScreenTeamSelectTournament_SelectionMadeCoroutine());
        }
    }

    private IEnumerator ScreenTeamSelectTournament_SelectionMadeCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectTournament_Disable();
        SimulateMatchesForNewTournament();
        ScreenTournamentHome_Enable();

        yield return null;

        ScreenManager.Instance.FadeUp(0.25f);

    }

    /// <summary>
    /// Back and Home handler for the tournament home when it was opened in ContinueTournament
    /// state; both nav buttons are bound to it.
    /// </summary>
    private void ScreenTournamentProfile_OnBackClicked()
    {
        StartCoroutine(ScreenTournamentProfile_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenTournamentProfile_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentHome_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenLeagueSelect
    /// <summary>
    /// Both nav buttons run the back handler, so Back and Home from league select both return to
    /// the title with the back sound.
    /// </summary>
    private void ScreenLeagueSelect_Enable()
    {
        screenLeagueSelect.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenLeagueSelect_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenLeagueSelect_OnBackClicked);
    }

    private void ScreenLeagueSelect_Disable()
    {
        screenLeagueSelect.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenLeagueSelect_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenLeagueSelect_OnBackClicked);
    }

    private void ScreenLeagueSelect_OnBackClicked()
    {
        StartCoroutine(ScreenLeagueSelect_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenLeagueSelect_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenLeagueSelect_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenTeamSelectTournament
    /// <summary>
    /// Team selection in tournament mode: the first argument is false here, where favourite-team
    /// picking passes true, and back is allowed.
    /// </summary>
    private void ScreenTeamSelectTournament_Enable()
    {
        screenTeamSelectTournament.Enable(false, true);

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTeamSelectTournament_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTeamSelectTournament_OnHomeClicked);
    }

    private void ScreenTeamSelectTournament_Disable()
    {
        screenTeamSelectTournament.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTeamSelectTournament_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTeamSelectTournament_OnHomeClicked);
    }

    private void ScreenTeamSelectTournament_OnBackClicked()
    {
        StartCoroutine(ScreenTeamSelectTournament_OnBackClickedCoroutine());
    }

    /// <summary>
    /// Back from tournament team selection goes to league select, and the nav bar stays shown.
    /// </summary>
    private IEnumerator ScreenTeamSelectTournament_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectTournament_Disable();
        ScreenLeagueSelect_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTeamSelectTournament_OnHomeClicked()
    {
        StartCoroutine(ScreenTeamSelectTournament_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenTeamSelectTournament_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTeamSelectTournament_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenTournamentHome
    /// <summary>
    /// Shows the tournament home and installs one of two handler pairs, chosen by
    /// screenTournamentHomeState. ScreenTournamentHome_Disable must see the same state to remove
    /// them.
    /// </summary>
    private void ScreenTournamentHome_Enable()
    {
        screenTournamentHome.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        if (screenTournamentHomeState == ScreenTournamentHomeState.NewTournament)
        {
            ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTournamentHome_OnBackClicked);
            ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTournamentHome_OnHomeClicked);
        }
        else
        {
            ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTournamentProfile_OnBackClicked);
            ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTournamentProfile_OnBackClicked);
        }

    }

    /// <summary>
    /// Removes the handlers that ScreenTournamentHome_Enable added for the current state; the next
    /// _Enable clears any remaining listeners.
    /// </summary>
    private void ScreenTournamentHome_Disable()
    {
        screenTournamentHome.Disable();

        if (screenTournamentHomeState == ScreenTournamentHomeState.NewTournament)
        {
            ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTournamentHome_OnBackClicked);
            ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTournamentHome_OnHomeClicked);
        }
        else
        {
            ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTournamentProfile_OnBackClicked);
            ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTournamentProfile_OnBackClicked);
        }
    }

    private void ScreenTournamentHome_OnBackClicked()
    {
        StartCoroutine(ScreenTournamentHome_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenTournamentHome_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentHome_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTournamentHome_OnHomeClicked()
    {
        StartCoroutine(ScreenTournamentHome_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenTournamentHome_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentHome_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region MatchSetup
    /// <summary>
    /// Builds a fresh quick-play MatchData. The human is in slot 0 with the home team and the
    /// opponent is in slot 1, both of the chosen gender. Overs and difficulty come from
    /// MatchOptions, the stadium is 0 and team 0 bats first. ScreenMatchOptions_PlayMatch sets the
    /// batting order afterwards.
    /// </summary>
    private void CreateQuickPlayMatch()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;

        Gender gender = profile.MatchOptions.Gender;

        MatchData matchData = new MatchData();
        matchData.HumanTeamIndex = 0;
        matchData.Teams[0].TeamIndex = profile.MatchOptions.HomeTeamIndex;
        matchData.Teams[0].Gender = gender;

        matchData.Teams[1].TeamIndex = profile.MatchOptions.AwayTeamIndex;
        matchData.Teams[1].Gender = gender;


        matchData.MaxOversChosen = profile.MatchOptions.MaxOvers;

        matchData.Difficulty = profile.MatchOptions.Difficulty;
        matchData.StadiumIndex = 0;
        matchData.TeamBattingFirstIndex = 0;
        matchData.BattingTeamIndex = 0;

        PlayerDatabase playerDatabase = PlayerDatabase.Instance;
        // Player line-ups are generated only after both team indices and genders have been set on
        // matchData.
        playerDatabase.GenerateTeams(matchData);

        profile.PlayingTournamentMatch = false;
        // Stored as the profile's quick-play match. PlayerElectedToBatFirst carries the bat-first
        // choice over to ScreenMatchOptions_PlayMatch.
        profile.MatchData = matchData;
        ProfileManager.Instance.PlayerElectedToBatFirst = profile.MatchOptions.BatFirst;

        // The two analytics event names differ only by league: Male logs the first, and any other
        // gender logs the second.
        if (gender == Gender.Male)
        {
            GameAnalytics.NewDesignEvent("StartMatch:QuickMatch:IXVITO");
        }
        else
        {
            GameAnalytics.NewDesignEvent("StartMatch:QuickMatch:WBBL");
        }
    }

    /// <summary>
    /// Builds the tournament MatchData so that the human's team always takes slot 0, whichever side
    /// it plays in the fixture. It depends on ScreenTournamentHome_SelectedPlayMatch having copied
    /// the fixture's home and away teams and its gender into MatchOptions.
    /// </summary>
    private void CreateTournamentMatch()
    {
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        TournamentData tournamentData = profile.TournamentData;

        MatchData matchData = new MatchData();

        TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
        Gender gender = profile.MatchOptions.Gender;

        TournamentDatabase.Match currentMatchInfo = TournamentDatabase.GetCurrentMatch(gender, tournamentData.CurrentMatch);

        matchData.HumanTeamIndex = 0;
        // Example: with fixture home 3 and away 5, a selected team of 5 fails this test, so slot 0
        // gets 5 (the away team) and slot 1 gets 3.
        if (tournamentData.SelectedTeamIndex == currentMatchInfo.HomeTeamIndex)
        {
            matchData.Teams[0].TeamIndex = profile.MatchOptions.HomeTeamIndex;
            matchData.Teams[1].TeamIndex = profile.MatchOptions.AwayTeamIndex;
        }
        else
        {
            matchData.Teams[0].TeamIndex = profile.MatchOptions.AwayTeamIndex;
            matchData.Teams[1].TeamIndex = profile.MatchOptions.HomeTeamIndex;
        }
        matchData.Teams[0].Gender = gender;
        matchData.Teams[1].Gender = gender;


        matchData.MaxOversChosen = profile.MatchOptions.MaxOvers;

        matchData.Difficulty = profile.MatchOptions.Difficulty;
        matchData.StadiumIndex = 0;
        matchData.TeamBattingFirstIndex = 0;
        matchData.BattingTeamIndex = 0;

        PlayerDatabase playerDatabase = PlayerDatabase.Instance;
        playerDatabase.GenerateTeams(matchData);

        profile.PlayingTournamentMatch = true;
		// Stored on TournamentData, not in the profile's quick-play slot;
		// ScreenTournamentHome_SelectedPlayMatch treats a non-null value there as a match to
		// resume.
		profile.TournamentData.MatchData = matchData;
		ProfileManager.Instance.PlayerElectedToBatFirst = profile.MatchOptions.BatFirst;

		if (gender == Gender.Male)
		{
			GameAnalytics.NewDesignEvent("StartMatch:Tournament:IXVITO");
		}
		else
		{
			GameAnalytics.NewDesignEvent("StartMatch:Tournament:WBBL");
		}

    }
    #endregion

    #region ScreenTournamentHome
    /// <summary>
    /// Play on the tournament home. With no stored tournament match, it loads the current fixture
    /// into MatchOptions and shows the match options; with one stored, it goes straight to
    /// gameplay.
    /// </summary>
    private void ScreenTournamentHome_SelectedPlayMatch()
	{
        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
		TournamentData tournamentData = profile.TournamentData;

		if (tournamentData.MatchData == null)
        {
			TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;

			Gender gender = profile.TournamentData.Gender;
			// CurrentMatch selects the fixture from the schedule for the tournament's gender; its
			// home and away indices reach CreateTournamentMatch through MatchOptions.
			TournamentDatabase.Match currentMatchInfo = TournamentDatabase.GetCurrentMatch(gender, tournamentData.CurrentMatch);

			// In MatchOptions, HumanTeamIndex holds the team index the player chose for the
			// tournament, not a slot number.
			profile.MatchOptions.HumanTeamIndex = profile.TournamentData.SelectedTeamIndex;
			profile.MatchOptions.HomeTeamIndex = currentMatchInfo.HomeTeamIndex;
			profile.MatchOptions.AwayTeamIndex = currentMatchInfo.AwayTeamIndex;
			profile.MatchOptions.Gender = gender;

			StartCoroutine(ScreenTournamentHome_SelectedPlayMatchCoroutine());
        }
        else
        {
            // Match prepared already and a match is on going
            SceneManager.Instance.LoadScene("SceneGameplay", 0.25f, null, LoadingScreen.Type.BuyTickets);
        }
    }

    private IEnumerator ScreenTournamentHome_SelectedPlayMatchCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentHome_Disable();
        ScreenTournamentMatchOptions_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    /// <summary>
    /// Shows the shared match options for the tournament. Clearing quickPlay here makes CreateMatch
    /// build a tournament match. The second argument is true here and false on the quick-play path.
    /// </summary>
    private void ScreenTournamentMatchOptions_Enable()
    {
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		quickPlay = false;
		screenMatchOptions.Enable(profile.MatchOptions, true);

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTournamentMatchOptions_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTournamentMatchOptions_OnHomeClicked);
    }

    private void ScreenTournamentMatchOptions_Disable()
    {
        screenMatchOptions.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTournamentMatchOptions_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTournamentMatchOptions_OnHomeClicked);
    }

    private void ScreenTournamentMatchOptions_OnBackClicked()
    {
        StartCoroutine(ScreenTournamentMatchOptions_OnBackClickedCoroutine());
    }

    /// <summary>
    /// Back from the tournament match options returns to the tournament home, whose handlers are
    /// chosen again from screenTournamentHomeState.
    /// </summary>
    private IEnumerator ScreenTournamentMatchOptions_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentMatchOptions_Disable();
        ScreenTournamentHome_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTournamentMatchOptions_OnHomeClicked()
    {
        StartCoroutine(ScreenTournamentMatchOptions_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenTournamentMatchOptions_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentMatchOptions_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenTournamentResults
    /// <summary>
    /// The results and fixture views share screenTournamentFixture and differ only in the Display
    /// value passed to Enable.
    /// </summary>
    private void ScreenTournamentHome_SelectedResults()
    {
        StartCoroutine(ScreenTournamentHome_SelectedResultsCoroutine());
    }

    private IEnumerator ScreenTournamentHome_SelectedResultsCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentHome_Disable();
        ScreenTournamentResults_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTournamentResults_Enable()
    {
        screenTournamentFixture.Enable(ScreenTournamentFixture.Display.Results);

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTournamentResults_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTournamentResults_OnHomeClicked);
    }

    private void ScreenTournamentResults_Disable()
    {
        screenTournamentFixture.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTournamentResults_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTournamentResults_OnHomeClicked);
    }

    private void ScreenTournamentResults_OnBackClicked()
    {
        StartCoroutine(ScreenTournamentResults_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenTournamentResults_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentFixture_Disable();
        ScreenTournamentHome_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTournamentResults_OnHomeClicked()
    {
        StartCoroutine(ScreenTournamentResults_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenTournamentResults_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentFixture_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenTournamentLadder
    /// <summary>
    /// The ladder view opens from the tournament home; Back returns there and Home goes to the
    /// title.
    /// </summary>
    private void ScreenTournamentHome_SelectedLadder()
    {
        StartCoroutine(ScreenTournamentHome_SelectedLadderCoroutine());
    }

    private IEnumerator ScreenTournamentHome_SelectedLadderCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentHome_Disable();
        ScreenTournamentLadder_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTournamentLadder_Enable()
    {
        screenTournamentLadder.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTournamentLadder_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTournamentLadder_OnHomeClicked);      
    }

    private void ScreenTournamentLadder_Disable()
    {
        screenTournamentLadder.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTournamentLadder_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTournamentLadder_OnHomeClicked);
    }

    private void ScreenTournamentLadder_OnBackClicked()
    {
        StartCoroutine(ScreenTournamentLadder_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenTournamentLadder_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentLadder_Disable();
        ScreenTournamentHome_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenTournamentLadder_OnHomeClicked()
    {
        StartCoroutine(ScreenTournamentLadder_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenTournamentLadder_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenTournamentLadder_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region Codes
    /// <summary>
    /// Opens the register screen from the title. The Register event later saves the profile and
    /// moves on to the codes screen.
    /// </summary>
    private void SelectRegister()
    {
        StartCoroutine(SelectRegisterCoroutine());
    }

    private IEnumerator SelectRegisterCoroutine()
    {
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		yield return ScreenManager.Instance.FadeDown(0.25f);

        screenTitle.Disable();
        ScreenNavBar.Enable();

        ScreenRegister_Enable();

        yield return null;

        ScreenManager.Instance.FadeUp(0.25f);
    }

    #region ScreenCodes
    /// <summary>
    /// Reached only from the register flow; both of its nav buttons lead back to the title.
    /// </summary>
    private void ScreenCodes_Enable()
    {
        screenCodes.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenCodes_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenCodes_OnHomeClicked);
    }

    private void ScreenCodes_Disable()
    {
        screenCodes.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenCodes_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenCodes_OnHomeClicked);
    }

    private void ScreenCodes_OnBackClicked()
    {
        StartCoroutine(ScreenCodes_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenCodes_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenCodes_Disable();
        ScreenNavBar.Disable();

        screenTitle.Enable();

        // Waits one frame after the title is enabled before fading up.
        yield return null;

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenCodes_OnHomeClicked()
    {
        StartCoroutine(ScreenCodes_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenCodes_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenCodes_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenCredits
    /// <summary>
    /// Credits open from the options screen.
    /// </summary>
    private void SelectCredits()
    {
        StartCoroutine(SelectCreditsCoroutine());
    }

    private IEnumerator SelectCreditsCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        // Only the options screen itself is hidden, not through ScreenOptions_Disable, so the nav
        // bar stays visible for credits; ScreenCredits_Enable replaces the options listeners.
        screenOptions.Disable();
        ScreenCredits_Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenCredits_Enable()
    {
        screenCredits.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenCredits_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenCredits_OnHomeClicked);
    }

    private void ScreenCredits_Disable()
    {
        screenCredits.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenCredits_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenCredits_OnHomeClicked);
    }


    private void ScreenCredits_OnBackClicked()
    {
        StartCoroutine(ScreenCredits_OnBackClickedCoroutine());
    }

    private IEnumerator ScreenCredits_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        // Back from credits returns to options; ScreenOptions_Enable shows the nav bar again and
        // restores the options listeners.
        ScreenCredits_Disable();
        ScreenOptions_Enable();
        screenTitle.Disable();

        ScreenManager.Instance.FadeUp(0.25f);
    }


    private void ScreenCredits_OnHomeClicked()
    {
        StartCoroutine(ScreenCredits_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenCredits_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenCredits_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #region ScreenRegister
    private void ScreenRegister_Enable()
    {
        screenRegister.Enable();

        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenRegister_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.AddListener(ScreenRegister_OnHomeClicked);
    }

    private void ScreenRegister_Disable()
    {
        screenRegister.Disable();

        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenRegister_OnBackClicked);
        ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenRegister_OnHomeClicked);
    }

    private void ScreenRegister_OnBackClicked()
    {
        StartCoroutine(ScreenRegister_OnBackClickedCoroutine());
    }

    /// <summary>
    /// Back from register returns to the title and hides the nav bar, then waits a frame before
    /// fading up.
    /// </summary>
    private IEnumerator ScreenRegister_OnBackClickedCoroutine()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenRegister_Disable();
        ScreenNavBar.Disable();

        screenTitle.Enable();

        yield return null;

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenRegister_OnHomeClicked()
    {
        StartCoroutine(ScreenRegister_OnHomeClickedCoroutine());
    }

    private IEnumerator ScreenRegister_OnHomeClickedCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenRegister_Disable();
        ScreenNavBar.Disable();
        screenTitle.Enable();

        ScreenManager.Instance.FadeUp(0.25f);
    }

    private void ScreenRegister_Register()
    {
        StartCoroutine(ScreenRegister_RegisterCoroutine());
    }

    /// <summary>
    /// Runs after the register event: it swaps to the codes screen, saves the profile while the
    /// screen is faded down, then waits a frame before fading up.
    /// </summary>
    private IEnumerator ScreenRegister_RegisterCoroutine()
    {
		yield return ScreenManager.Instance.FadeDown(0.25f);

        ScreenRegister_Disable();
        ScreenCodes_Enable();

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        profileManager.Save(profile);

        yield return null;

        ScreenManager.Instance.FadeUp(0.25f);
    }
    #endregion

    #endregion

	#region ScreenTournamentFixture
	private void ScreenTournamentHome_SelectedFixture()
	{
		StartCoroutine(ScreenTournamentHome_SelectedFixtureCoroutine());
	}

	/// <summary>
	/// Fixture view of the shared screenTournamentFixture, opened from the tournament home.
	/// </summary>
	private IEnumerator ScreenTournamentHome_SelectedFixtureCoroutine()
	{
		yield return ScreenManager.Instance.FadeDown(0.25f);

		ScreenTournamentHome_Disable();
		ScreenTournamentFixture_Enable();

		ScreenManager.Instance.FadeUp(0.25f);
	}

	private void ScreenTournamentFixture_Enable()
	{
		screenTournamentFixture.Enable(ScreenTournamentFixture.Display.Fixture);

		ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
		ScreenNavBar.ButtonHome.onClick.RemoveAllListeners();

		ScreenNavBar.ButtonBack.onClick.AddListener(ScreenTournamentFixture_OnBackClicked);
		ScreenNavBar.ButtonHome.onClick.AddListener(ScreenTournamentFixture_OnHomeClicked);
	}

	private void ScreenTournamentFixture_Disable()
	{
		screenTournamentFixture.Disable();

		ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenTournamentFixture_OnBackClicked);
		ScreenNavBar.ButtonHome.onClick.RemoveListener(ScreenTournamentFixture_OnHomeClicked);
	}

	private void ScreenTournamentFixture_OnBackClicked()
	{
		StartCoroutine(ScreenTournamentFixture_OnBackClickedCoroutine());
	}

	/// <summary>
	/// Back from the fixture returns to the tournament home; Home goes to the title and hides the
	/// nav bar.
	/// </summary>
	private IEnumerator ScreenTournamentFixture_OnBackClickedCoroutine()
	{
		AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");

		yield return ScreenManager.Instance.FadeDown(0.25f);

		ScreenTournamentFixture_Disable();
		ScreenTournamentHome_Enable();

		ScreenManager.Instance.FadeUp(0.25f);
	}

	private void ScreenTournamentFixture_OnHomeClicked()
	{
		StartCoroutine(ScreenTournamentFixture_OnHomeClickedCoroutine());
	}

	private IEnumerator ScreenTournamentFixture_OnHomeClickedCoroutine()
	{
		yield return ScreenManager.Instance.FadeDown(0.25f);

		ScreenTournamentFixture_Disable();
		ScreenNavBar.Disable();
		screenTitle.Enable();

		ScreenManager.Instance.FadeUp(0.25f);
	}
	#endregion

	#region Match Management
	/// <summary>
	/// Builds the match with the builder chosen by quickPlay, then requests the gameplay scene with
	/// LoadingScreen.Type.BuyTickets.
	/// </summary>
	private void CreateMatch()
	{
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		if (quickPlay)
			CreateQuickPlayMatch();
		else
			CreateTournamentMatch();

		SceneManager.Instance.LoadScene("SceneGameplay", 0.25f, null, LoadingScreen.Type.BuyTickets);
	}

    /// <summary>
    /// These option-change handlers are subscribed in SceneInitialise and unsubscribed in OnDestroy
    /// but do nothing here; match settings are read from profile.MatchOptions when the match is
    /// built.
    /// </summary>
    private void ScreenMatchOptions_SelectedBowlFirst()
    {
    }

    private void ScreenMatchOptions_SelectedBatFirst()
    {
    }

    private void ScreenMatchOptions_SelectedOvers2()
    {
    }

    private void ScreenMatchOptions_SelectedOvers5()
    {
    }

    private void ScreenMatchOptions_SelectedOvers10()
    {
    }

    private void ScreenMatchOptions_SelectedOvers15()
    {
    }

    private void ScreenMatchOptions_SelectedOvers20()
    {
    }

    private void ScreenMatchOptions_SelectedDifficultyEasy()
    {
    }

    private void ScreenMatchOptions_SelectedDifficultyMedium()
    {
    }

    private void ScreenMatchOptions_SelectedDifficultyHard()
    {
    }

    private void ScreenMatchOptions_SelectedGenderMale()
    {
    }

    private void ScreenMatchOptions_SelectedGenderFemale()
    {
    }
    #endregion

    #region OnDestroy
    /// <summary>
    /// Tears the scene down. For each screen that finished loading, it unsubscribes this scene's
    /// handlers, unloads the screen through ScreenManager and nulls the field; the null checks
    /// cover screens whose load callbacks never ran. Last, it fades the menu music if a GameManager
    /// exists.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        ScreenManager sm = ScreenManager.Instance;

        // The nav bar has no events subscribed by this scene, so it is only unloaded.
        if (ScreenNavBar != null)
        {
            sm.UnloadScreen(ScreenNavBar);
            ScreenNavBar = null;
        }

        if (screenTitle != null)
        {
            screenTitle.SelectQuickPlay -= SelectQuickPlay;
            screenTitle.SelectQuickPlayNew -= SelectQuickPlay;
            screenTitle.SelectTournament -= SelectTournament;
            screenTitle.SelectTournamentNew -= SelectTournament;
            screenTitle.SelectRegister -= SelectRegister;
            screenTitle.SelectOptions -= SelectOptions;
            screenTitle.SelectFavouriteTeam -= SelectFavouriteTeam;

            sm.UnloadScreen(screenTitle);
            screenTitle = null;
        }

        if (screenQuickPlay != null)
        {
            screenQuickPlay.SelectExit -= ScreenQuickPlay_SelectExit;

            sm.UnloadScreen(screenQuickPlay);
            screenQuickPlay = null;
        }

        if (screenLeagueSelect != null)
        {
            screenLeagueSelect.SelectBBL -= ScreenLeagueSelect_SelectIXVITO;
            screenLeagueSelect.SelectWBBL -= ScreenLeagueSelect_SelectWBBL;

            sm.UnloadScreen(screenLeagueSelect);
            screenLeagueSelect = null;
        }

        if (screenTeamSelectTournament != null)
        {
            screenTeamSelectTournament.SelectionMade -= ScreenTeamSelectTournament_SelectionMade;

            sm.UnloadScreen(screenTeamSelectTournament);
            screenTeamSelectTournament = null;
        }

        if (screenTeamSelectQuickPlay != null)
        {
            screenTeamSelectQuickPlay.SelectionMade -= ScreenTeamSelectQuickPlay_SelectionMade;

            sm.UnloadScreen(screenTeamSelectQuickPlay);
            screenTeamSelectQuickPlay = null;
        }

        if (screenTournamentHome != null)
        {
            screenTournamentHome.SelectedPlay -= ScreenTournamentHome_SelectedPlayMatch;
            screenTournamentHome.SelectedResults -= ScreenTournamentHome_SelectedResults;
            screenTournamentHome.SelectedLadder -= ScreenTournamentHome_SelectedLadder;
            screenTournamentHome.SelectedFixture -= ScreenTournamentHome_SelectedFixture;

            sm.UnloadScreen(screenTournamentHome);
            screenTournamentHome = null;
        }

        // The fixture and ladder screens had no events subscribed, so they are unloaded directly.
        if (screenTournamentFixture != null)
        {
            sm.UnloadScreen(screenTournamentFixture);
            screenTournamentFixture = null;
        }

        if (screenTournamentLadder != null)
        {
            sm.UnloadScreen(screenTournamentLadder);
            screenTournamentLadder = null;
        }

        if (screenMatchOptions != null)
        {
            screenMatchOptions.SelectedBowlFirst -= ScreenMatchOptions_SelectedBowlFirst;
            screenMatchOptions.SelectedBatFirst -= ScreenMatchOptions_SelectedBatFirst;
            screenMatchOptions.SelectedOvers2 -= ScreenMatchOptions_SelectedOvers2;
            screenMatchOptions.SelectedOvers5 -= ScreenMatchOptions_SelectedOvers5;
            screenMatchOptions.SelectedOvers10 -= ScreenMatchOptions_SelectedOvers10;
            screenMatchOptions.SelectedOvers15 -= ScreenMatchOptions_SelectedOvers15;
            screenMatchOptions.SelectedOvers20 -= ScreenMatchOptions_SelectedOvers20;
            screenMatchOptions.SelectedDifficultyEasy -= ScreenMatchOptions_SelectedDifficultyEasy;
            screenMatchOptions.SelectedDifficultyMedium -= ScreenMatchOptions_SelectedDifficultyMedium;
            screenMatchOptions.SelectedDifficultyHard -= ScreenMatchOptions_SelectedDifficultyHard;
            screenMatchOptions.SelectedGenderMale -= ScreenMatchOptions_SelectedGenderMale;
            screenMatchOptions.SelectedGenderFemale -= ScreenMatchOptions_SelectedGenderFemale;
            screenMatchOptions.PlayMatch -= ScreenMatchOptions_PlayMatch;

            sm.UnloadScreen(screenMatchOptions);
            screenMatchOptions = null;
        }

        if (screenOptions != null)
        {
            screenOptions.SelectFavouriteTeam -= ScreenOptions_SelectedFavouriteTeam;

            sm.UnloadScreen(screenOptions);
            screenOptions = null;
        }

        if (screenCodes != null)
        {
            screenCodes.SelectBack -= ScreenCodes_OnBackClicked;

            sm.UnloadScreen(screenCodes);
            screenCodes = null;
        }

        if (screenCredits != null)
        {
            screenCredits.SelectBack -= ScreenCredits_OnBackClicked;

            sm.UnloadScreen(screenCredits);
            screenCredits = null;
        }

        if (screenRegister != null)
        {
            screenRegister.Register -= ScreenRegister_Register;

            sm.UnloadScreen(screenRegister);
            screenRegister = null;
        }

        // The null check skips the music fade when no GameManager instance exists.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.FadeDownMusicTrack();
        }
    }
    #endregion
}
