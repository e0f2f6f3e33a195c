using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The match rules as SceneGameplay drives them, with the game started and real teams: each delivery's type and runs
/// go into MatchData.CurrentDeliveryData, Progress scores it, Over ends an over, EndOfInnings and CheckForMatchComplete
/// decide what comes next.
/// </summary>
public class MatchTests
{
    /// <summary>A match as SceneStructure builds it: the human is side 0, team home against team away.</summary>
    private static MatchData NewMatch(int home = 0, int away = 1)
    {
        var matchData = new MatchData { HumanTeamIndex = 0, MaxOversChosen = 2 };
        matchData.Teams[0].TeamIndex = home;
        matchData.Teams[1].TeamIndex = away;
        PlayerDatabase.Instance.GenerateTeams(matchData);
        matchData.InProgress = true;
        StartInnings(matchData);
        return matchData;
    }

    /// <summary>SceneGameplay.InitialiseInnings: Fielders brings on the opening bowler.</summary>
    private static void StartInnings(MatchData matchData)
    {
        matchData.BowlingTeam.ActivateOpeningBowlers(matchData.SuperOver);
    }

    /// <summary>
    /// One delivery: StateDelivery_Enter resets the delivery data, the bowler, ball and fielders set its type and runs,
    /// the score or wicket state calls Progress, ScoreComplete or ShowOver calls Over at the end of an over. Returns
    /// EndOfInnings, which TransitionToCoroutine checks next.
    /// </summary>
    private static bool Bowl(MatchData matchData, DeliveryType type, int runs = 0, int catcher = -1)
    {
        matchData.ResetCurrentDeliveryData();
        matchData.CurrentDeliveryData.Type = type;
        matchData.CurrentDeliveryData.Score = runs;
        matchData.Progress(catcher);
        if (matchData.EndOfOver)
        {
            matchData.Over();
        }
        return matchData.EndOfInnings;
    }

    /// <summary>EndInnings after the first side: the sides change and the next innings starts.</summary>
    private static void NextInnings(MatchData matchData)
    {
        matchData.SwapTeams();
        StartInnings(matchData);
    }

    /// <summary>EndOfMatchCoroutine: the match is counted, its best figures kept, its result recorded and saved.</summary>
    private static TournamentMatchResult EndOfMatch(MatchData matchData)
    {
        Profile profile = ProfileManager.Instance.Profile;
        matchData.InProgress = false;
        profile.MatchesPlayed++;
        profile.UpdateBest(matchData);
        TournamentMatchResult result = profile.MatchComplete();
        ProfileManager.Instance.Save(profile);
        return result;
    }

    [Fact]
    public void QuickMatchBallByBallEndsWithTheResultBestFiguresAndNoSavedMatch()
    {
        TestGame.Start();
        Profile profile = ProfileManager.Instance.Profile;
        MatchData matchData = profile.MatchData = NewMatch();
        TeamData human = matchData.Teams[0], bot = matchData.Teams[1];
        int opener = bot.BowlerPlayerIndex;

        Bowl(matchData, DeliveryType.Normal, 1);
        Assert.Equal(1, human.PlayerIndexFacingBatsman);
        Bowl(matchData, DeliveryType.Wide);
        Bowl(matchData, DeliveryType.Normal, 4);
        Bowl(matchData, DeliveryType.NoBall, 2);
        Bowl(matchData, DeliveryType.Normal, 6);
        Assert.Equal((15, 2, 3), (human.Score, human.Extras, bot.ValidBallsDelivered));
        Assert.Equal((12, 1, 1), (human.Players[1].Score, human.Players[1].Fours, human.Players[1].Sixes));
        Bowl(matchData, DeliveryType.Bowled);
        Assert.Equal((opener, 2), (human.Players[1].PlayerIndexOutBowledBy, human.PlayerIndexFacingBatsman));
        Bowl(matchData, DeliveryType.Normal);
        Bowl(matchData, DeliveryType.Caught, 0, 5);
        // The over is done: batsman 3 came in on strike, the ends change and the second bowler in order comes on.
        Assert.Equal((5, 2), (human.Players[2].PlayerIndexOutCaughtBy, bot.Players[opener].Wickets));
        Assert.Equal(0, human.PlayerIndexFacingBatsman);
        Assert.Equal(2, bot.GetDatabasePlayer(bot.BowlerPlayerIndex).BowlingOrder);

        Bowl(matchData, DeliveryType.Normal, 2);
        Bowl(matchData, DeliveryType.Normal);
        Bowl(matchData, DeliveryType.Normal, 1);
        // The twelfth delivery is the tenth legal ball: the next batsman comes in.
        Bowl(matchData, DeliveryType.LBW);
        Assert.True(human.Players[3].OutLBW);
        Assert.Equal(4, human.PlayerIndexFacingBatsman);
        Bowl(matchData, DeliveryType.Normal);
        Assert.True(Bowl(matchData, DeliveryType.Normal, 3));
        Assert.False(matchData.CheckForMatchComplete());
        Assert.Equal((21, 3), (human.Score, human.Wickets));

        NextInnings(matchData);
        profile.UpdateBest(matchData);
        Assert.False(Bowl(matchData, DeliveryType.Normal, 6));
        Bowl(matchData, DeliveryType.Normal, 6);
        Bowl(matchData, DeliveryType.Normal, 6);
        Assert.True(Bowl(matchData, DeliveryType.Normal, 4));
        Assert.False(matchData.InProgress);
        Assert.False(matchData.HumanWon);

        EndOfMatch(matchData);
        Profile saved = ProfileManager.Load();
        Assert.Null(saved.MatchData);
        Assert.Equal(1, saved.MatchesPlayed);
        BestFigures best = saved.BestFigures[(int)Difficulty.Normal, 0];
        Assert.Equal((21, 3, 22, 0), (best.BattingScore, best.BattingWickets, best.BowlingScore, best.BowlingWickets));
    }

    [Fact]
    public void TiedMatchGoesToASuperOverThatDecidesIt()
    {
        TestGame.Start();
        MatchData matchData = ProfileManager.Instance.Profile.MatchData = NewMatch();
        TeamData first = matchData.Teams[0], second = matchData.Teams[1];
        for (int ball = 0; ball < 12; ball++)
        {
            Bowl(matchData, DeliveryType.Normal, 1);
        }
        NextInnings(matchData);
        for (int ball = 0; ball < 11; ball++)
        {
            Bowl(matchData, DeliveryType.Normal, 1);
        }
        Assert.True(Bowl(matchData, DeliveryType.Normal, 1));
        Assert.False(matchData.CheckForMatchComplete());
        Assert.True(matchData.InProgress);

        // MatchCompleteSuperOver: the side that batted second bats first in the super over.
        matchData.ResetForSuperOver();
        StartInnings(matchData);
        Bowl(matchData, DeliveryType.Bowled);
        Assert.True(second.Players[0].GoldenDuckSuperOver);
        Bowl(matchData, DeliveryType.NoBall, 4);
        Assert.Equal((5, 4, 1), (second.SuperOver.Score, second.Players[2].ScoreSuperOver, second.Players[2].FoursInSuperOver));
        for (int ball = 0; ball < 4; ball++)
        {
            Bowl(matchData, DeliveryType.Normal, 1);
        }
        Assert.True(Bowl(matchData, DeliveryType.Normal, 1));

        NextInnings(matchData);
        Assert.False(Bowl(matchData, DeliveryType.Normal, 6));
        Assert.True(Bowl(matchData, DeliveryType.Normal, 6));
        Assert.True(matchData.CheckForMatchComplete());
        Assert.False(matchData.InProgress);
        Assert.True(matchData.HumanWon);
        Assert.Equal((12, 12, 12, 10), (first.Score, second.Score, first.SuperOver.Score, second.SuperOver.Score));
    }

    [Fact]
    public void OnlyABatsmanOutToHisFirstBallIsAGoldenDuckInTheInningsAndTheSuperOver()
    {
        TestGame.Start();
        MatchData matchData = ProfileManager.Instance.Profile.MatchData = NewMatch();
        TeamData first = matchData.Teams[0], second = matchData.Teams[1];

        // A dot ball: the opener has faced one ball for nothing and is still in.
        Bowl(matchData, DeliveryType.Normal);
        Assert.False(first.Players[0].GoldenDuck);
        Bowl(matchData, DeliveryType.Bowled);
        Bowl(matchData, DeliveryType.Bowled);
        Assert.False(first.Players[0].GoldenDuck);
        Assert.True(first.Players[2].GoldenDuck);
        for (int ball = 3; ball < 12; ball++)
        {
            Bowl(matchData, DeliveryType.Normal, 1);
        }
        NextInnings(matchData);
        for (int ball = 0; ball < 12; ball++)
        {
            Bowl(matchData, DeliveryType.Normal, ball < 9 ? 1 : 0);
        }
        Assert.Equal(first.Score, second.Score);

        matchData.ResetForSuperOver();
        StartInnings(matchData);
        Bowl(matchData, DeliveryType.Normal);
        Assert.False(second.Players[0].GoldenDuckSuperOver);
        Bowl(matchData, DeliveryType.Caught, 0, 3);
        Assert.False(second.Players[0].GoldenDuckSuperOver);
        Bowl(matchData, DeliveryType.LBW);
        Assert.True(second.Players[2].GoldenDuckSuperOver);
    }

    /// <summary>The coin toss screen, loaded as the scenes load their screens, shown, its own Update run by frames.</summary>
    private static ScreenCoinToss ShowCoinToss(string name)
    {
        ScreenCoinToss toss = null;
        ScreenManager.Instance.LoadScreen(typeof(ScreenCoinToss), name, screen => toss = (ScreenCoinToss)screen);
        TestGame.RunUntil(() => toss != null, 5f);
        toss.Enable();
        TestGame.Run(0.5f);
        return toss;
    }

    [Fact]
    public void CoinTossTakesTheCallFlipsAndEitherSideCanWinItBeforeBatOrBowl()
    {
        TestGame.Start();
        var winners = new HashSet<string>();
        for (int toss = 0; toss < 40 && winners.Count < 2; toss++)
        {
            ScreenCoinToss screen = ShowCoinToss("ScreenCoinToss" + toss);
            Assert.Equal((1f, 0f), (screen.ButtonGroupCoin.alpha, screen.ButtonGroupBatBowl.alpha));
            screen.ButtonHeads_OnClick();
            TestGame.Run(0.5f);
            Assert.True(screen.Coin.enabled);
            Assert.Equal(0f, screen.ButtonGroupCoin.alpha);

            // The flip slows to a stop; the player wins when the coin lands on the call.
            TestGame.RunUntil(() => screen.Winner.enabled, 5f);
            Assert.Equal(screen.Coin.text == "Heads" ? "You won" : "AI won", screen.Winner.text);
            winners.Add(screen.Winner.text);
            TestGame.Run(1f);
            Assert.Equal((false, 1f), (screen.Winner.enabled, screen.ButtonGroupBatBowl.alpha));
        }
        Assert.Equal(2, winners.Count);
    }

    [Fact]
    public void TournamentGamesGoOnTheLadderOthersAreSimulatedThroughTheFinalsToTheEnd()
    {
        TestGame.Start();
        Profile profile = ProfileManager.Instance.Profile;
        TournamentData tournament = profile.TournamentData;
        const int human = 0;
        tournament.Gender = Gender.Male;
        tournament.SelectedTeamIndex = human;
        tournament.SimulateMatches();

        var fixtures = new List<string>();
        TournamentMatchResult final = null;
        while (final == null)
        {
            // CreateTournamentMatch: the human's next fixture, the human as side 0.
            TournamentDatabase.Match fixture = TournamentDatabase.GetCurrentMatch(Gender.Male, tournament.CurrentMatch);
            Assert.Contains(human, new[] { fixture.HomeTeamIndex, fixture.AwayTeamIndex });
            fixtures.Add(fixture.Name);
            MatchData matchData = tournament.MatchData = NewMatch(human, fixture.HomeTeamIndex + fixture.AwayTeamIndex - human);
            profile.PlayingTournamentMatch = true;
            for (int ball = 0; ball < 12; ball++)
            {
                Bowl(matchData, DeliveryType.Normal, 1);
            }
            NextInnings(matchData);
            for (int ball = 0; ball < 12; ball++)
            {
                Bowl(matchData, DeliveryType.Normal, ball & 1);
            }
            final = EndOfMatch(matchData);

            if (fixtures.Count == 1)
            {
                // 12 runs from 2 overs against 6 from 2 overs, and every game up to the human's next one simulated.
                TournamentLadderTally tally = tournament.Ladder[human];
                Assert.Equal((1, 1, 2, 3f), (tally.Played, tally.Won, tally.Points, tally.NetRunRate));
                Assert.Equal(2 * tournament.CurrentMatch, tournament.Ladder.Sum(team => team.Played));
            }
        }

        Assert.Equal(10, fixtures.Count);
        Assert.Equal(new[] { "Semi Final 1", "Final" }, fixtures.Skip(8));
        Assert.Equal((human, true, "by 6 runs"), (final.HomeTeamIndex, final.HomeTeamWon, final.WonBy));
        Assert.Empty(tournament.Results);
        Assert.False(tournament.InProgress || profile.PlayingTournamentMatch);
    }
}
