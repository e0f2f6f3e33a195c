/*
 * Drives the menu scene by calling the handlers its buttons are wired to, then running the game
 * between taps so each screen change can finish before the asserts. Two start helpers set up the
 * game: one picks a favourite club on a fresh first run, and one writes a prepared profile into a
 * new save folder and then starts from it. Many checks read the profile back with
 * ProfileManager.Load(), so they test what was saved and not only what is held in memory. Screen
 * lookups go through TestGame.Find, so each assert sees the live screen object.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>
/// The menu scene's jobs, through the handlers its buttons are wired to, with frames run between taps.
/// </summary>
public class MenuTests
{
    private static T Screen<T>() where T : Screen
    {
        // Each call looks the screen up again instead of caching it, so the result always reflects
        // the currently running game.
        return TestGame.Find<T>();
    }

    private static ScreenNavBar NavBar
    {
        // Like Screen<T>, this looks up the nav bar again on every access, so title text read
        // after a tap comes from the screen that tap opened.
        get { return Screen<ScreenNavBar>(); }
    }

    private static void Tap(Action handler)
    {
        handler();
        // Running the game after the handler gives any transition or fade it started frames to
        // complete; handlers whose effects are checked straight away are called directly instead.
        TestGame.Run(1f);
    }

    /// <summary>A first run: the favourite club is Heat (1) and the title is showing.</summary>
    private static void StartWithHeat()
    {
        TestGame.Start();
        // Tapping the club at index 1 on first-run club selection saves it as the favourite and
        // leads to the title.
        Tap(Screen<ScreenTeamSelectTournament>().ButtonHeat_OnClick);
    }

    /// <summary>A save whose profile, with Heat as favourite, the change gives; then the start.</summary>
    private static void StartWithSaved(Action<Profile> change)
    {
        string save = TestGame.NewSaveFolder();
        // Setup must come before the ProfileManager is created so that the manager reads and
        // writes in this save folder.
        TestGame.Setup(save);
        ProfileManager manager = new GameObject("ProfileManager").AddComponent<ProfileManager>();
        // The favourite is set before the change runs, so a change may still override it; with a
        // favourite set, these tests can go to the title's buttons directly.
        manager.Profile.FavouriteTeamIndex = 1;
        change(manager.Profile);
        // The profile is written before the game starts from the folder, so the started game loads
        // the changed profile.
        manager.Save(manager.Profile);
        TestGame.Start(save);
    }

    private static MatchData SavedQuickMatch()
    {
        // An in-progress match between clubs 1 and 7 is the kind of quick match that the title
        // offers to resume or delete.
        var match = new MatchData { InProgress = true };
        match.Teams[0].TeamIndex = 1;
        match.Teams[1].TeamIndex = 7;
        return match;
    }

    private static void OpenQuickMatchOptions()
    {
        Tap(Screen<ScreenTitle>().ButtonQuickPlay_OnClick);
        // Thunder is club 7: the quick-match test below expects teams {1, 7} after this, and its
        // tile colour is checked against TeamColors[7].
        Tap(Screen<ScreenTeamSelectQuickPlay>().ButtonThunder_OnClick);
    }

    [Fact]
    public void FavouriteClubChosenOnFirstRunAndFromTheTitleIsSavedAndColoursTheMenus()
    {
        StartWithHeat();
        ScreenTitle title = Screen<ScreenTitle>();
        Assert.True(title.Enabled);
        Assert.Equal("BrisbaneHeat-HUDLogo", title.FavoriteTeamLogo.sprite.name);
        // Load reads the saved file, so this proves the first-run choice was written to disk and
        // not only held in memory.
        Assert.Equal(1, ProfileManager.Load().FavouriteTeamIndex);

        Tap(title.ButtonFavouriteTeamSelect_OnClick);
        Assert.Equal("SELECT YOUR FAVOURITE CLUB", NavBar.Title.text);
        Tap(Screen<ScreenTeamSelectTournament>().ButtonSixers_OnClick);

        Assert.True(title.Enabled);
        Assert.Equal("SydneySixers-HUDLogo", title.FavoriteTeamLogo.sprite.name);
        // Index 6 matches ButtonSixers: every coloured element on the title takes that club's
        // colour, and the saved favourite is 6.
        Assert.All(title.ColoredUIElements, image => Assert.Equal(PlayerDatabase.TeamColors[6], image.color));
        Assert.Equal(6, ProfileManager.Load().FavouriteTeamIndex);
    }

    [Fact]
    public void FavouriteClubChosenFromOptionsReturnsToOptionsWhoseBackStillWorks()
    {
        StartWithHeat();
        Tap(Screen<ScreenTitle>().ButtonOptions_OnClick);
        Tap(Screen<ScreenOptions>().ButtonFavouriteTeamSelect_OnClick);
        Tap(Screen<ScreenTeamSelectTournament>().ButtonSixers_OnClick);

        // When the club is picked from Options, the flow returns to Options instead of the title,
        // and the Options screen shows the new club's caps name.
        Assert.True(Screen<ScreenOptions>().Enabled);
        Assert.Equal("SIXERS", Screen<ScreenOptions>().TextFavouriteTeam.text);

        // Back from Options still goes to the title, so choosing a club in between must not leave
        // extra entries in the back history.
        Tap(NavBar.ButtonBack.onClick.Invoke);
        Assert.True(Screen<ScreenTitle>().Enabled);
    }

    [Fact]
    public void OptionsOpenedWithoutTheFavouriteClubShowItWhenNextOpenedWithIt()
    {
        StartWithHeat();
        ScreenOptions options = Screen<ScreenOptions>();
        // Enable(false) hides the favourite-club group with alpha 0; a later Enable(true) has to
        // restore both its alpha and whether it can be clicked.
        options.Enable(false);
        Assert.Equal(0f, options.FavouriteTeamCanvasGroup.alpha);

        options.Enable(true);
        Assert.Equal(1f, options.FavouriteTeamCanvasGroup.alpha);
        Assert.True(options.FavouriteTeamCanvasGroup.interactable);
    }

    [Fact]
    public void OptionsSwitchMusicAndEffectsSavedWithTheMixerVolumesAndShowCredits()
    {
        StartWithHeat();
        Tap(Screen<ScreenTitle>().ButtonOptions_OnClick);
        ScreenOptions options = Screen<ScreenOptions>();
        AudioMixer mixer = Resources.Load<AudioMixer>("Audio/Global");

        // These handlers are called without Tap because their effects on the mixer and the save
        // happen at once, with no frames needed.
        options.ButtonMusicOff_OnClick();
        options.ButtonSoundFXOff_OnClick();
        // Off sets each exposed mixer parameter to -80, and Music On sets it back to -15; each
        // toggle is also saved to the profile.
        Assert.True(mixer.GetFloat("MusicEnable", out float music) && music == -80f);
        Assert.True(mixer.GetFloat("SFXEnable", out float sfx) && sfx == -80f);
        Assert.False(ProfileManager.Load().MusicEnabled);
        Assert.False(ProfileManager.Load().SFXEnabled);
        options.ButtonMusicOn_OnClick();
        Assert.True(mixer.GetFloat("MusicEnable", out music) && music == -15f);
        Assert.True(ProfileManager.Load().MusicEnabled);

        Tap(options.ButtonCredits_OnClick);
        Assert.True(Screen<ScreenCredits>().Enabled);
        // Back from Credits returns to Options, while Home jumps straight to the title and also
        // leaves Credits disabled.
        Tap(NavBar.ButtonBack.onClick.Invoke);
        Assert.True(options.Enabled);
        Tap(options.ButtonCredits_OnClick);
        Tap(NavBar.ButtonHome.onClick.Invoke);
        Assert.True(Screen<ScreenTitle>().Enabled);
        Assert.False(Screen<ScreenCredits>().Enabled);
    }

    [Fact]
    public void QuickMatchIsCreatedFromTheChosenOptionsSavedAndTheMatchSceneLoaded()
    {
        StartWithHeat();
        OpenQuickMatchOptions();
        ScreenMatchOptions options = Screen<ScreenMatchOptions>();
        options.ButtonOvers5_OnClick();
        options.ButtonDifficultyHard_OnClick();
        // ButtonWBBL gives team 0 the Female gender, ButtonDifficultyHard maps to
        // Difficulty.Legend, and ButtonBowlFirst sets TeamBattingFirstIndex to 1, so the away club
        // bats first.
        options.ButtonWBBL_OnClick();
        options.ButtonBowlFirst_OnClick();
        Tap(options.ButtonPlayMatch_OnClick);

        MatchData match = ProfileManager.Load().MatchData;
        Assert.Equal(new[] { 1, 7 }, match.Teams.Select(t => t.TeamIndex));
        Assert.Equal(Gender.Female, match.Teams[0].Gender);
        Assert.Equal(5, match.MaxOversChosen);
        Assert.Equal(Difficulty.Legend, match.Difficulty);
        Assert.Equal(1, match.TeamBattingFirstIndex);
        Assert.True(match.InProgress);
        // Play both saves the match as in progress and switches to the gameplay scene.
        Assert.IsType<SceneGameplay>(SceneManager.Instance.CurrentScene);
    }

    [Fact]
    public void AnotherOpponentTappedGivesTheFirstTileItsColourBackAndDarkensOnlyTheLast()
    {
        StartWithHeat();
        Tap(Screen<ScreenTitle>().ButtonQuickPlay_OnClick);
        ScreenTeamSelectQuickPlay teams = Screen<ScreenTeamSelectQuickPlay>();

        teams.ButtonThunder_OnClick();
        // Tapping Stars twice checks that a repeat tap leaves the darkening applied once, not
        // squared.
        teams.ButtonStars_OnClick();
        teams.ButtonStars_OnClick();

        Assert.Equal(PlayerDatabase.TeamColors[7], teams.ImageBackgroundThunder.color);
        // Only the last tile chosen is darkened, to its club colour times 0.87 (club 4 for Stars).
        // Thunder gets its plain TeamColors[7] back, and the away team saved is 4.
        Assert.Equal(PlayerDatabase.TeamColors[4] * 0.87f, teams.ImageBackgroundStars.color);
        Assert.Equal(4, ProfileManager.Instance.Profile.MatchOptions.AwayTeamIndex);
    }

    [Fact]
    public void ChoosingYourOwnClubAsOpponentIsIgnoredAndTheNextClubIsPlayed()
    {
        StartWithHeat();
        Tap(Screen<ScreenTitle>().ButtonQuickPlay_OnClick);
        // With the favourite at 1, tapping Heat (1) as the opponent does not pick the player's own
        // club; the flow moves on with club 2, whose logo shows as team B.
        Tap(Screen<ScreenTeamSelectQuickPlay>().ButtonHeat_OnClick);

        Assert.True(Screen<ScreenMatchOptions>().Enabled);
        Assert.Equal(2, ProfileManager.Instance.Profile.MatchOptions.AwayTeamIndex);
        Assert.Equal("HobartHurricanes-HUDLogo", Screen<ScreenMatchOptions>().ImageLogoTeamB.sprite.name);
    }

    [Fact]
    public void BestFiguresShownAreThoseOfTheChosenDifficultyAndOvers()
    {
        // Figures are indexed by [difficulty, overs slot]; only Legend with slot 1 is filled here.
        StartWithSaved(profile => profile.BestFigures[(int)Difficulty.Legend, 1] = new BestFigures
        {
            BattingScore = 41, BattingWickets = 2, BowlingScore = 40, BowlingWickets = 3
        });
        OpenQuickMatchOptions();
        ScreenMatchOptions options = Screen<ScreenMatchOptions>();

        options.ButtonOvers5_OnClick();
        // With 5 overs but the difficulty still at its default, the slot is empty, so "--/--"
        // shows.
        Assert.Equal("--/--", options.TextBestBattingFigures.text);
        options.ButtonDifficultyHard_OnClick();
        // Hard reads the Legend row, so 5 overs uses slot 1. The figures are shown as
        // wickets/score: 2 wickets for 41 when batting and 3 for 40 when bowling.
        Assert.Equal("2/41", options.TextBestBattingFigures.text);
        Assert.Equal("3/40", options.TextBestBowlingFigures.text);
        options.ButtonOvers10_OnClick();
        // Switching to 10 overs reads another, empty slot, so the bowling figures go back to
        // "--/--".
        Assert.Equal("--/--", options.TextBestBowlingFigures.text);
    }

    [Fact]
    public void ASavedQuickMatchShowsOnTheTitleAndIsDeletedOnlyAfterConfirming()
    {
        StartWithSaved(profile => profile.MatchData = SavedQuickMatch());
        ScreenTitle title = Screen<ScreenTitle>();
        // Confirmation screens are fetched by the hash of their name, so this string must match
        // the screen's registered name.
        var confirmation = (ScreenConfirmation)ScreenManager.Instance.GetScreen("ScreenConfirmationQuickPlayProfile".ToHash(true));
        Assert.Equal(1f, title.QuickPlay.CanvasGroup.alpha);
        Assert.Equal("BBL QUICK MATCH", title.QuickPlay.GameName.text);

        Tap(title.ButtonQuickPlayNew_OnClick);
        Assert.Equal("DELETE QUICK MATCH?", confirmation.MessageText.text);
        // Button index 1 cancels, which leaves the saved match in place; index 0, further down,
        // confirms the delete.
        Tap(() => confirmation.Button_Click(1));
        Assert.NotNull(ProfileManager.Instance.Profile.MatchData);

        Tap(title.ButtonQuickPlayNew_OnClick);
        Tap(() => confirmation.Button_Click(0));
        Assert.False(confirmation.Enabled);
        Assert.Null(ProfileManager.Load().MatchData);
        // After the delete, the title hides the resume panel (alpha 0) and shows the
        // new-quick-match panel instead.
        Assert.Equal(0f, title.QuickPlay.CanvasGroup.alpha);
        Assert.Equal(1f, title.NewQuickPlay.alpha);
    }

    [Fact]
    public void ResumingGoesThroughTheLoadingScreenWithTheClubsNextFixtureAndItsTicketsLink()
    {
        StartWithSaved(profile => profile.MatchData = SavedQuickMatch());
        // With a saved match in progress, Quick Play resumes it, going straight to the gameplay
        // scene behind the loading screen.
        Tap(Screen<ScreenTitle>().ButtonQuickPlay_OnClick);

        Assert.IsType<SceneGameplay>(SceneManager.Instance.CurrentScene);
        LoadingScreen loading = ScreenManager.Instance.LoadingScreen;
        Assert.Equal(1f, loading.ThisCanvasGroup.alpha);
        // The expected fixture comes from the same database query for club 1 and male, using the
        // current time, so the result depends on when the test runs.
        TournamentDatabase.Match next = TournamentDatabase.Instance.GetNextMatch(DateTime.Now, 1, Gender.Male, out _);
        if (next == null)
        {
            // With no upcoming fixture, the next-match panel stays hidden and there is nothing
            // more to check.
            Assert.Equal(0f, loading.NextMatchCanvasGroup.alpha);
            return;
        }
        // Fixtures with team indexes show "HOME v AWAY" in caps names; those with a negative home
        // index show the fixture's own name in upper case.
        Assert.Equal(next.HomeTeamIndex >= 0 ? PlayerDatabase.TeamNamesNoLocCaps[next.HomeTeamIndex] + " v " + PlayerDatabase.TeamNamesNoLocCaps[next.AwayTeamIndex] : next.Name.ToUpper(), loading.MatchTitle.text);
        Assert.Equal(1f, loading.NextMatchBuyTicketsCanvasGroup.alpha);

        TextWriter console = Console.Out;
        var printed = new StringWriter();
        // Console output is captured to read the "OpenURL: " line the handler prints. The finally
        // block restores the console even if the handler throws, so later tests still print
        // normally.
        Console.SetOut(printed);
        try
        {
            loading.ButtonSelectBuyTickets_OnClick();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("OpenURL: " + next.BuyTicketsURL, printed.ToString().Trim());
    }

    [Fact]
    public void TheBackKeyOnTheTitleAsksToExitNoClosesItAndYesQuits()
    {
        StartWithHeat();
        var exit = (ScreenConfirmation)ScreenManager.Instance.GetScreen("ScreenConfirmationExit".ToHash(true));
        // The key press is handled during frames, so the game must run before the exit prompt is
        // enabled.
        EngineHost.PressKey(KeyCode.Escape);
        TestGame.Run(1f);
        Assert.True(exit.Enabled);
        Assert.Equal("EXIT GAME?", exit.MessageText.text);

        Tap(() => exit.Button_Click(1));
        Assert.False(exit.Enabled);
        // Index 1 (No) closes the prompt without quitting; index 0 (Yes), further down, sets
        // Application.isQuitting.
        Assert.False(Application.isQuitting);

        EngineHost.PressKey(KeyCode.Escape);
        TestGame.Run(1f);
        Tap(() => exit.Button_Click(0));
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void TournamentHomeShowsTheNextGameResultsFixtureAndLadder()
    {
        StartWithHeat();
        Tap(Screen<ScreenTitle>().ButtonTournament_OnClick);
        Tap(Screen<ScreenLeagueSelect>().ButtonBBL_OnClick);

        ScreenTournamentHome home = Screen<ScreenTournamentHome>();
        // A fresh BBL tournament opens at game 4 with three results already saved, so the home
        // screen and the save agree on progress.
        Assert.Equal("BBL TOURNAMENT - GAME 4", NavBar.Title.text);
        Assert.Equal("Saltbush Oval\nMon, 21 Dec 2026", home.MatchInfo.text);
        Assert.Equal(3, ProfileManager.Load().TournamentData.Results.Count);

        Tap(home.ButtonResults_OnClick);
        Assert.Equal("RESULTS", Screen<ScreenTournamentFixture>().Title.text);
        Tap(NavBar.ButtonBack.onClick.Invoke);
        Tap(home.ButtonFixture_OnClick);
        Assert.Equal("FIXTURE", Screen<ScreenTournamentFixture>().Title.text);
        Tap(NavBar.ButtonBack.onClick.Invoke);
        Tap(home.ButtonLadder_OnClick);

        Assert.Equal("BBL LADDER", NavBar.Title.text);
        // Exactly one ladder row may carry the club's name; Single fails the test if there is none
        // or more than one.
        TournamentLadderRow heat = Screen<ScreenTournamentLadder>().GetComponentsInChildren<TournamentLadderRow>().Single(r => r.Name.text == "HEAT");
        Assert.True(heat.HumanIcon.enabled);
        // The human's row shows its icon and "-" for games played, since it has not played yet.
        Assert.Equal("-", heat.Played.text);
    }

    [Fact]
    public void TournamentPlayGoesThroughTournamentMatchOptionsToTheMatchScene()
    {
        StartWithHeat();
        Tap(Screen<ScreenTitle>().ButtonTournament_OnClick);
        Tap(Screen<ScreenLeagueSelect>().ButtonBBL_OnClick);
        Tap(Screen<ScreenTournamentHome>().ButtonPlay_OnClick);

        ScreenMatchOptions options = Screen<ScreenMatchOptions>();
        // Match options reached from a tournament hide the league selector, which quick matches
        // show.
        Assert.Equal(0f, options.LeagueSelect.alpha);
        Tap(options.ButtonPlayMatch_OnClick);

        // Tournament matches are saved under TournamentData.MatchData, not the profile's
        // quick-match slot; the favourite 1 plays club 0.
        MatchData match = ProfileManager.Load().TournamentData.MatchData;
        Assert.Equal(new[] { 1, 0 }, match.Teams.Select(t => t.TeamIndex));
        Assert.True(match.InProgress);
        Assert.IsType<SceneGameplay>(SceneManager.Instance.CurrentScene);
    }

    [Fact]
    public void TheTournamentIsDeletedOnlyAfterConfirming()
    {
        // Setting a selected team is enough for the tournament to count as in progress, as the
        // assert after the cancel shows.
        StartWithSaved(profile => profile.TournamentData.SelectedTeamIndex = 1);
        ScreenTitle title = Screen<ScreenTitle>();
        var confirmation = (ScreenConfirmation)ScreenManager.Instance.GetScreen("ScreenConfirmationTournamentProfile".ToHash(true));
        Assert.Equal(1f, title.Tournament.CanvasGroup.alpha);

        Tap(title.ButtonTournamentNew_OnClick);
        Assert.Equal("DELETE TOURNAMENT?", confirmation.MessageText.text);
        Tap(() => confirmation.Button_Click(1));
        Assert.True(ProfileManager.Instance.Profile.TournamentData.InProgress);

        Tap(title.ButtonTournamentNew_OnClick);
        Tap(() => confirmation.Button_Click(0));
        Assert.False(ProfileManager.Load().TournamentData.InProgress);
        Assert.Equal(1f, title.NewTournament.alpha);
        // Once the tournament is deleted, the Tournament button opens league selection again, as
        // for a new one.
        Tap(title.ButtonTournament_OnClick);
        Assert.True(Screen<ScreenLeagueSelect>().Enabled);
    }
}
