/*
 * Tests the tournament by starting the game from the shipped Resources folder or from an edited
 * copy, then driving TournamentData and TournamentDatabase directly. ResourcesWith copies the
 * resources and rewrites the two data tables through a callback. StartWith boots from that folder
 * and captures the console output so tests can check what was printed. Result builds fixed-score
 * results that feed the league, semis and final.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The tournament's job: the data tables it is read from, the games simulated around the player's, the finals
/// and the schedule screen.
/// </summary>
public class TournamentTests
{
    /// <summary>A copy of the Resources folder in which the change rewrites each data table (file name, text).</summary>
    private static string ResourcesWith(Func<string, string, string> change)
    {
        // The copy sits under a new GUID-named temporary folder, so File.Copy never meets an
        // existing target and each call gets its own tables.
        string copy = Path.Combine(TestGame.NewSaveFolder(), "Resources");
        foreach (string file in Directory.GetFiles(TestGame.ResourcesPath, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(copy, Path.GetRelativePath(TestGame.ResourcesPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        // The callback gets the bare file name to choose which table to alter; returning the text
        // unchanged leaves that table as copied.
        foreach (string table in new[] { "players.csv", "tournament_official.csv" })
        {
            string path = Path.Combine(copy, "Datatables", table);
            File.WriteAllText(path, change(table, File.ReadAllText(path)));
        }
        return copy;
    }

    /// <summary>Starts the game with the Resources of that folder; returns what it printed.</summary>
    private static string StartWith(string resources)
    {
        // Console output is redirected for the whole start; the finally block restores the
        // previous writer even when Start fails or times out.
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            TestGame.Start(null, resources);
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    /// <summary>The players table with the male batting ratings of these teams set to 0.</summary>
    private static string WithoutBatting(string players, params string[] teams)
    {
        // Lines are split on '\n' only; field 0 is compared with the gender and field 1 with the
        // team name, both matched exactly.
        return string.Join("\n", players.Split('\n').Select(line =>
        {
            string[] fields = line.Split(',');
            if (fields[0] == "Male" && teams.Contains(fields[1]))
            {
                fields[(int)PlayerDatabase.Column.BattingRating] = "0";
            }
            return string.Join(",", fields);
        }));
    }

    /// <summary>A result of that fixture in which the home side bats first and wins or loses by 50 runs.</summary>
    private static TournamentMatchResult Result(TournamentDatabase.Match fixture, bool homeWins)
    {
        // TeamScores[0] carries the home innings, so 150 against 100, each in 120 balls, gives a
        // 50-run margin either way.
        var result = new TournamentMatchResult { HomeTeamBatFirst = true, HomeTeamIndex = fixture.HomeTeamIndex, AwayTeamIndex = fixture.AwayTeamIndex };
        result.TeamScores[0].Score = homeWins ? 150 : 100;
        result.TeamScores[1].Score = homeWins ? 100 : 150;
        result.TeamScores[0].Balls = result.TeamScores[1].Balls = 120;
        return result;
    }

    [Fact]
    public void DataTablesEndingWithANewlineOrWithARowForAnUndecidedTeamLoadAsTheGivenOnes()
    {
        TestGame.Start();
        // Ratings from the shipped tables are cloned so they can be compared with those loaded by
        // the later starts.
        var batting = (float[,])PlayerDatabase.TeamBattingRating.Clone();
        var bowling = (float[,])PlayerDatabase.TeamBowlingRating.Clone();

        // A trailing newline on both tables must print no exception and change no rating.
        string printed = StartWith(ResourcesWith((table, text) => text + "\n"));
        Assert.DoesNotContain("Exception", printed);
        Assert.Equal(batting, PlayerDatabase.TeamBattingRating);
        Assert.Equal(bowling, PlayerDatabase.TeamBowlingRating);

        // A player not yet signed by any club, listed first.
        StartWith(ResourcesWith((table, text) => table == "players.csv"
            ? text.Insert(text.IndexOf('\n') + 1, "Male,TBD,Sam,Unsigned,Batsman,99,1,0,9,9,0,RH,RH,None,None,E0AC82,2B2B2B,180,Trialist\n")
            : text));
        // The extra TBD row must leave every side at eleven players and every team rating
        // unchanged.
        Assert.All(PlayerDatabase.Instance.Teams, team => Assert.All(team.Players, players => Assert.Equal(11, players.Count)));
        Assert.Equal(batting, PlayerDatabase.TeamBattingRating);
        Assert.Equal(bowling, PlayerDatabase.TeamBowlingRating);
    }

    [Fact]
    public void ASideWithNoBattingLosesEachSimulatedGame()
    {
        // Games 1 to 3, before Heat's first: Thunder v Scorchers, Renegades v Sixers, Stars v Hurricanes.
        StartWith(ResourcesWith((table, text) => table == "players.csv" ? WithoutBatting(text, "Sydney Thunder", "Sydney Sixers", "Hobart Hurricanes") : text));
        TournamentData tournament = ProfileManager.Instance.Profile.TournamentData;
        tournament.Gender = Gender.Male;
        tournament.SelectedTeamIndex = 1;
        tournament.SimulateMatches();

        // For each result the winner is taken through HomeTeamWon, giving indices 5, 3 and 4, the
        // opponents of the sides without batting.
        Assert.Equal(new[] { 5, 3, 4 }, tournament.Results.Select(result => result.HomeTeamWon ? result.HomeTeamIndex : result.AwayTeamIndex));
    }

    [Fact]
    public void TheFinalStaysBetweenTheSemiWinnersOnceItsResultIsInAndThatResultIsTheFinalResult()
    {
        TestGame.Start();
        TournamentData tournament = ProfileManager.Instance.Profile.TournamentData;
        tournament.Gender = Gender.Male;
        tournament.SelectedTeamIndex = 1;
        // Fixture indices 0 to league-1 are league games; league and league+1 are the semis and
        // league+2 the final.
        int league = TournamentDatabase.GetMaxMatches(Gender.Male);
        for (int game = 0; game < league; game++)
        {
            TournamentDatabase.Match fixture = TournamentDatabase.GetCurrentMatch(Gender.Male, game);
            // Every league game is a home win; the fourth argument is false here and true for the
            // semis and final.
            tournament.AddResult(Result(fixture, true), fixture.HomeTeamIndex, fixture.AwayTeamIndex, false, 20);
        }
        TournamentDatabase.Match semi1 = TournamentDatabase.GetCurrentMatch(Gender.Male, league);
        // Semi one goes to its away side and semi two to its home side; with no final played,
        // GetFinalResult is null.
        tournament.AddResult(Result(semi1, false), semi1.HomeTeamIndex, semi1.AwayTeamIndex, true, 20);
        TournamentDatabase.Match semi2 = TournamentDatabase.GetCurrentMatch(Gender.Male, league + 1);
        tournament.AddResult(Result(semi2, true), semi2.HomeTeamIndex, semi2.AwayTeamIndex, true, 20);
        Assert.Null(tournament.GetFinalResult());

        TournamentDatabase.Match final = TournamentDatabase.GetCurrentMatch(Gender.Male, league + 2);
        Assert.Equal((semi1.AwayTeamIndex, semi2.HomeTeamIndex), (final.HomeTeamIndex, final.AwayTeamIndex));
        TournamentMatchResult finalResult = Result(final, false);
        // Recording the final as an away win must not change the pairing GetCurrentMatch returns,
        // and GetFinalResult must return this same object.
        tournament.AddResult(finalResult, final.HomeTeamIndex, final.AwayTeamIndex, true, 20);

        final = TournamentDatabase.GetCurrentMatch(Gender.Male, league + 2);
        Assert.Equal((semi1.AwayTeamIndex, semi2.HomeTeamIndex), (final.HomeTeamIndex, final.AwayTeamIndex));
        Assert.Same(finalResult, tournament.GetFinalResult());
    }

    [Fact]
    public void TheScheduleScreenHasAPageForEachFixtureOfEachLeague()
    {
        TestGame.Start();
        ScreenTournament schedule = null;
        // The screen arrives through the callback, so frames are run until it is set, failing
        // after five seconds of game time.
        ScreenManager.Instance.LoadScreen(typeof(ScreenTournament), "ScreenTournament", screen => schedule = (ScreenTournament)screen);
        TestGame.RunUntil(() => schedule != null, 5f);

        HorizontalScroll[] scrolls = { schedule.HorizontalScrollScheduleBBL, schedule.HorizontalScrollScheduleWBBL };
        for (int gender = 0; gender < 2; gender++)
        {
            TournamentDatabase.Match[] fixtures = TournamentDatabase.Instance.TournamentBase[gender];
            // Inactive pages are included too, and they must follow fixture order, each showing
            // the date and venue.
            PageTournamentSchedule[] pages = scrolls[gender].Content.GetComponentsInChildren<PageTournamentSchedule>(true);
            Assert.Equal(fixtures.Select(match => match.Date + " " + match.Venue), pages.Select(page => page.Date.text));
            // Only the first page's team labels are checked against the team names.
            Assert.Equal(PlayerDatabase.TeamNames[fixtures[0].HomeTeamIndex], pages[0].TeamA.text);
            Assert.Equal(PlayerDatabase.TeamNames[fixtures[0].AwayTeamIndex], pages[0].TeamB.text);
        }
    }
}
