/*
 * Holds tournament state for one gender: the league ladder, the ordered match results, the
 * selected team and progress flags, all serialised with Newtonsoft.Json. A played match comes in
 * through AddResult(MatchData, bool), which records the player's game; SimulateMatches then fills
 * in every following fixture without the selected team, each through the lower-level AddResult,
 * which also updates the ladder. Results.Count doubles as the next fixture index. Once the league
 * is done, GetFinalsMatch builds the semi-finals and the final from the ladder and the semi
 * results.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One side's innings: runs, wickets lost and legal balls faced, plus its super over, used on a
/// tie.
/// </summary>
public class TournamentMatchScore
{
    public int Score;

    public int Wickets;

    public int Balls;

    /// <summary>
    /// Stays null unless it is copied in from match data; only its Score is read here.
    /// </summary>
    public SuperOver SuperOver;
}

/// <summary>
/// Per-team ladder row, indexed by team index in TournamentData.Ladder.
/// </summary>
public class TournamentLadderTally
{
    public int Played;

    public int Won;

    public int Lost;

    /// <summary>
    /// A win is worth 2 points; no other outcome awards any.
    /// </summary>
    public int Points;

    /// <summary>
    /// A running sum of each match's run-rate difference, not an average over matches.
    /// </summary>
    public float NetRunRate;

    public void Reset()
    {
        Played = 0;
        Won = 0;
        Lost = 0;
        Points = 0;
        NetRunRate = 0;
    }
}

public class TournamentMatchResult
{
    /// <summary>
    /// Slot 0 is the side that batted first and slot 1 the chasing side; HomeTeamBatFirst maps
    /// these to home and away.
    /// </summary>
    public TournamentMatchScore[] TeamScores;

    public bool HomeTeamBatFirst;

    public int HomeTeamIndex;

    public int AwayTeamIndex;

    public TournamentMatchResult()
    {
        // Both scores always exist, so callers can write into TeamScores[0] and [1] straight away.
        TeamScores = new TournamentMatchScore[2];
        
        for (int i = 0 ; i < 2; i++)
        {
            TeamScores[i] = new TournamentMatchScore();
        }
    }

    public bool HomeTeamWon
    {
        get
        {
            // The home score sits in slot 0 when home batted first; with home chasing, home is
            // slot 1 and away is slot 0.
            int homeTeamScore = (HomeTeamBatFirst) ? 0 : 1;
            int awayTeamScore = (HomeTeamBatFirst) ? 1 : 0;

            if (TeamScores[homeTeamScore].Score > TeamScores[awayTeamScore].Score)
            {
                return true;
            }
            else if (TeamScores[awayTeamScore].Score > TeamScores[homeTeamScore].Score)
            {
                return false;
            }
            else if (TeamScores[awayTeamScore].Score == TeamScores[homeTeamScore].Score)
            {
                // On level scores both SuperOver values must be set, since their Score is read.
                if (TeamScores[homeTeamScore].SuperOver.Score > TeamScores[awayTeamScore].SuperOver.Score)
                {
                    return true;
                }
                else if (TeamScores[awayTeamScore].SuperOver.Score > TeamScores[homeTeamScore].SuperOver.Score)
                {
                    return false;
                }
                else
                {
                    // Shouldn't get here, but return true just in case
                    return true;
                }
            }
            else // Shouldn't get here, but return true just in case
            {
                return true;
            }
        }
    }

    public string WonBy
    {
        get
        {
            int result;


            // The margin is told from the first-batting side's view: a successful defence counts
            // runs, so 150 against 140 reads "by 10 runs".
            if (TeamScores[0].Score > TeamScores[1].Score)
            {
                result = TeamScores[0].Score - TeamScores[1].Score;
                // Every branch reaches this point with a margin of at least 1, so the else case is
                // exactly one run.
                if (result > 1)
                {
                    return string.Format("by {0} runs", result);
                }
                else
                {
                    return string.Format("by 1 run");
                }
            }
            else if (TeamScores[1].Score > TeamScores[0].Score)
            {
                // A successful chase counts wickets in hand out of 10: losing 4 reads "by 6
                // wickets".
                result = 10 - TeamScores[1].Wickets;
                if (result > 1)
                {
                    return string.Format("by {0} wickets", result);
                }
                else
                {
                    return string.Format("by 1 wicket");
                }
            }
            else if (TeamScores[1].Score == TeamScores[0].Score)
            {
                // super over
                if (TeamScores[0].SuperOver.Score > TeamScores[1].SuperOver.Score)
                {
                    // Level totals fall back to the super over margin, counted in runs whichever
                    // side won it.
                    result = TeamScores[0].SuperOver.Score - TeamScores[1].SuperOver.Score;
                    if (result > 1)
                    {
                        return string.Format("by {0} runs", result);
                    }
                    else
                    {
                        return string.Format("by 1 run (SO)");
                    }
                }
                else if (TeamScores[1].SuperOver.Score > TeamScores[0].SuperOver.Score)
                {
                    result = TeamScores[1].SuperOver.Score - TeamScores[0].SuperOver.Score;

                    if (result > 1)
                    {
                        return string.Format("by {0} runs", result);
                    }
                    else
                    {
                        return string.Format("by 1 run (SO)");
                    }
                }
                else
                {
                    // Level totals and level super overs leave no margin to report.
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}

public class TournamentData
{
    public TournamentData()
    {
        // Results starts empty, so CurrentMatch starts at 0.
        Results = new List<TournamentMatchResult>();

        // One ladder slot per team index. Reset walks the same slots, so both counts must match.
        int count = (int)PlayerDatabase.TeamName.Count;
        Ladder = new TournamentLadderTally[count];

        for (int i = 0; i < count; i++)
        {
            Ladder[i] = new TournamentLadderTally();
        }
    }

    /// <summary>
    /// Newtonsoft.Json writes the fields marked JsonProperty, private ones included; the properties
    /// below are JsonIgnore, so each value is saved once, under its field name.
    /// </summary>
    [JsonProperty]
    public MatchData MatchData;

    [JsonProperty]
    public TournamentLadderTally[] Ladder;

    [JsonProperty]
    public List<TournamentMatchResult> Results;

    /// <summary>
    /// SimulateMatches also writes this field directly, without going through InProgress.
    /// </summary>
    [JsonProperty]
    private bool inProgress;

    [JsonProperty]
    private Gender gender;

    /// <summary>
    /// Writing this field directly, as SimulateMatches does, skips the Reset that the
    /// SelectedTeamIndex property runs.
    /// </summary>
    [JsonProperty]
    public int selectedTeamIndex = 0;

    [JsonIgnore]
    public bool InProgress
    {
        get
        {
            return inProgress;
        }
        set
        {
            inProgress = value;
            // Every assignment marks the data dirty, even when the value does not change.
            IsDirty = true;
        }
    }

    [JsonIgnore]
    public Gender Gender
    {
        get
        {
            return gender;
        }
        set
        {
            gender = value;
            // Switching gender wipes the results and ladder totals, and through Reset leaves the
            // tournament not in progress.
            Reset();
        }
    }

    [JsonIgnore]
    public int SelectedTeamIndex
    {
        get { return selectedTeamIndex; }
        set
        {
            selectedTeamIndex = value;
            // Order matters here: Reset clears InProgress, so setting it true must come
            // afterwards, or picking a team would leave no tournament running.
            Reset();
            InProgress = true;
        }
    }

    [JsonIgnore]
    public int CurrentMatch
    {
        // Results are appended in fixture order, so the count is the index of the next fixture to
        // play: 0 before any match.
        get { return Results.Count; }
    }

    [JsonIgnore]
    private bool dirty;

    [JsonIgnore]
    public bool IsDirty
    {
        get
        {
            return dirty;
        }
        set
        {
            dirty = value;
        }
    }

    public void Reset()
    {
        // Going through the property also sets IsDirty.
        InProgress = false;
        Results.Clear();
        MatchData = null;

        // This walks the same team count as the constructor, so Ladder must hold at least that
        // many entries, including after loading.
        int count = (int)PlayerDatabase.TeamName.Count;

        for (int i = 0; i < count; i++)
        {
            Ladder[i].Reset();
        }
    }

    public void AddResult(TournamentMatchResult result, int teamAIndex, int teamBIndex, bool final, int maxOvers)
    {
        // Net run rate uses runs per six balls, and an all-out side is charged the full quota.
        // With 20 overs, 160 off 120 balls gives 8.0, while 150 all out in 100 balls is counted as
        // 120 balls and gives 7.5, so A gains 0.5 and B loses 0.5.
        float maxBalls = maxOvers * 6;

        var aTeamBalls = result.TeamScores[0].Wickets < 10 ? result.TeamScores[0].Balls : maxBalls;
        var bTeamBalls = result.TeamScores[1].Wickets < 10 ? result.TeamScores[1].Balls : maxBalls;

        float nrrA = result.TeamScores[0].Score / (aTeamBalls / 6.0f);
        float nrrB = result.TeamScores[1].Score / (bTeamBalls / 6.0f);

        // Every result is stored, finals included, which keeps Results.Count in step with the
        // fixture index.
        Results.Add(result);

        // Only league matches touch the ladder.
        if (!final)
        {
            Ladder[teamAIndex].Played++;
            Ladder[teamBIndex].Played++;

            if (result.TeamScores[0].Score > result.TeamScores[1].Score)
            {
                Ladder[teamAIndex].Won += 1;
                Ladder[teamBIndex].Lost += 1;
                Ladder[teamAIndex].Points += 2;
            }
            else if (result.TeamScores[0].Score < result.TeamScores[1].Score)
            {
                Ladder[teamAIndex].Lost += 1;
                Ladder[teamBIndex].Won += 1;
                Ladder[teamBIndex].Points += 2;
            }
            else if (result.TeamScores[0].SuperOver.Score > result.TeamScores[1].SuperOver.Score)
            {
                Ladder[teamAIndex].Won += 1;
                Ladder[teamBIndex].Lost += 1;
                Ladder[teamAIndex].Points += 2;
            }
            else
            {
                Ladder[teamAIndex].Lost += 1;
                Ladder[teamBIndex].Won += 1;
                Ladder[teamBIndex].Points += 2;
            }

            Ladder[teamAIndex].NetRunRate += nrrA - nrrB;
            // The two sides move by equal and opposite amounts.
            Ladder[teamBIndex].NetRunRate += nrrB - nrrA;
        }
    }

    public void AddResult(MatchData matchData, bool final)
    {
        // This is read before AddResult appends, so it is the index of the match just played.
        int matchIndex = CurrentMatch;

        var match = TournamentDatabase.GetCurrentMatch(gender, matchIndex);

        var result = new TournamentMatchResult();
        var resultA = result.TeamScores[0];
        var resultB = result.TeamScores[1];

        var teamBattingFirst = matchData.Teams[matchData.TeamBattingFirstIndex];
        // + binds tighter than &, so this is (index + 1) & 1: 0 gives 1 and 1 gives 0, which is
        // the other team.
        var teamBattingSecond = matchData.Teams[matchData.TeamBattingFirstIndex + 1 & 1];
        result.HomeTeamBatFirst = match.HomeTeamIndex == teamBattingFirst.TeamIndex;
        
        resultA.Score = teamBattingFirst.Score;
        resultA.Wickets = teamBattingFirst.Wickets;
        // The balls a side faced are the legal balls the other side bowled, hence the crossed
        // fields.
        resultA.Balls = teamBattingSecond.ValidBallsDelivered;
        resultA.SuperOver = teamBattingFirst.SuperOver;

        resultB.Score = teamBattingSecond.Score;
        resultB.Wickets = teamBattingSecond.Wickets;
        resultB.Balls = teamBattingFirst.ValidBallsDelivered;
        resultB.SuperOver = teamBattingSecond.SuperOver;

        result.HomeTeamIndex = match.HomeTeamIndex;
        result.AwayTeamIndex = match.AwayTeamIndex;

        // Ladder indices come from the two teams in batting order, matching slots 0 and 1.
        AddResult(result, teamBattingFirst.TeamIndex, teamBattingSecond.TeamIndex, final, matchData.MaxOversChosen);

        // After the player's match, the following fixtures are simulated until the selected team
        // plays again.
        SimulateMatches();
    }

    public void SimulateMatches()
    {
        bool finalSimulation = false;

        // Nothing is simulated unless a tournament is running.
        if (inProgress)
        {
            var profileManager = ProfileManager.Instance;
            var profile = profileManager.Profile;
            var tournamentData = profile.TournamentData;

            var tournamentDatabase = TournamentDatabase.Instance;

            int maxMatches = TournamentDatabase.GetMaxMatches(gender);

            var maxOvers = profile.MatchOptions.MaxOvers;

            var Base = tournamentDatabase.TournamentBase[(int)gender];

            // Base.Length is the league count plus two semis and a final, so the scan can run into
            // the finals, which GetCurrentMatch builds through GetFinalsMatch.
            for (int matchIndex = CurrentMatch; matchIndex < Base.Length; matchIndex++)
            {
                var match = TournamentDatabase.GetCurrentMatch(gender, matchIndex);
                var teamAIndex = match.HomeTeamIndex;
                var teamBIndex = match.AwayTeamIndex;

                // A fixture is simulated unless the selected team plays in it; the first fixture
                // it plays in ends the loop and is left for the player.
                if ((teamAIndex != SelectedTeamIndex && teamBIndex != SelectedTeamIndex && !finalSimulation) || (finalSimulation && match.Name != "Final"))
                {
                    var result = new TournamentMatchResult();
                    var resultA = result.TeamScores[0];
                    var resultB = result.TeamScores[1];


                    // The int Range returns 0 to 99, so values above 50 make home bat first 49
                    // times in 100.
                    result.HomeTeamBatFirst = UnityEngine.Random.Range(0, 100) > 50;

                    int teamA = result.HomeTeamBatFirst ? teamAIndex : teamBIndex;
                    int teamB = result.HomeTeamBatFirst ? teamBIndex : teamAIndex;

                    float teamBattingA = PlayerDatabase.TeamBattingRating[(int)gender, teamA];
                    float teamBattingB = PlayerDatabase.TeamBattingRating[(int)gender, teamB];

                    float teamBowlingA = PlayerDatabase.TeamBowlingRating[(int)gender, teamA];
                    float teamBowlingB = PlayerDatabase.TeamBowlingRating[(int)gender, teamB];

                    // Each side's strength is its batting times the opponent's bowling, then
                    // normalised: 1.0 × 0.8 against 0.9 × 1.0 gives B 0.9 / 1.7, about 0.53.
                    float winPercentageA = teamBattingA * teamBowlingB;
                    float winPercentageB = teamBattingB * teamBowlingA;
                    float winPercentageANormalised = winPercentageA / (winPercentageA + winPercentageB);
                    float winPercentageBNormalised = winPercentageB / (winPercentageA + winPercentageB);

                    const int minRunsPerOver = 5;
                    const int maxRunsPerOver = 14;

                    var minRuns = minRunsPerOver * maxOvers;
                    var maxRuns = maxRunsPerOver * maxOvers;

                    var chanceResult = UnityEngine.Random.Range(0f, 100f) / 100.0f;
                    // B wins when the uniform draw between 0 and 1 falls below B's normalised
                    // share.
                    bool bWins = chanceResult < winPercentageBNormalised;

                    // The int Range excludes its maximum, so with 20 overs the first innings draws
                    // 100 to 279 runs before batting scaling and truncation; wickets draw 2 to 8,
                    // scaled by the opponent's bowling.
                    resultA.Score = (int)(UnityEngine.Random.Range(minRuns, maxRuns) * teamBattingA);
                    resultA.Wickets = (int)(UnityEngine.Random.Range(2, 9) * teamBowlingB);
                    resultA.Balls = maxOvers * 6;

                    if (bWins)
                    {
                        // A winning chase ends one run past the first total, after 15 to 19 whole
                        // overs when the limit is 20.
                        resultB.Score = resultA.Score + 1;
                        resultB.Wickets = (int)(UnityEngine.Random.Range(2, 9) * teamBowlingA);
                        resultB.Balls = UnityEngine.Random.Range((int)(maxOvers * 0.75f),maxOvers) * 6;
                    }
                    else
                    {
                        // A losing chase stays below A's total; the clamp below keeps it so
                        // whatever the draw returns.
                        resultB.Score = UnityEngine.Random.Range((int)((minRuns - 1) * teamBattingA), resultA.Score - 1);
                        if (resultB.Score >= resultA.Score)
                        {
                            resultB.Score = resultA.Score - 1;
                        }
                        // B loses 6 to 10 wickets; only all out (10) ends the innings early, at 15
                        // to 18 overs in a 20-over match.
                        resultB.Wickets = UnityEngine.Random.Range(6, 11);
                        if (resultB.Wickets == 10)
                        {
                            resultB.Balls = UnityEngine.Random.Range((int)(maxOvers * 0.75f), maxOvers - 1) * 6;
                        }
                        else
                        {
                            resultB.Balls = maxOvers * 6;
                        }
                    }

                    result.HomeTeamIndex = match.HomeTeamIndex;
                    result.AwayTeamIndex = match.AwayTeamIndex;


                    // Ladder indices follow batting order here too; fixtures at or past the league
                    // count go in as finals, with no ladder change.
                    AddResult(result, teamA, teamB, matchIndex >= maxMatches, maxOvers);
                }
                else
                {
                    if (finalSimulation)
                    {

                        profile.FavouriteTeamIndex = teamAIndex;
                        tournamentData.selectedTeamIndex = teamAIndex;
                        tournamentData.inProgress = true;
                        profile.SeenBattingTutorial = true;
                        profile.SeenBowlingTutorial = true;

                        profile.PlayingTournamentMatch = true;

                        profileManager.Save(profileManager.Profile);
                    }

                    // Stopping here leaves CurrentMatch pointing at this fixture, so it becomes
                    // the player's next match.
                    break;
                }

            }
        }
    }

    public TournamentDatabase.Match GetFinalsMatch(int finalIndex)
    {
        // finalIndex 0 and 1 are the semi-finals and 2 is the final; their schedule rows sit at
        // maxMatches + finalIndex, where ReadCSV stores them.
        int maxMatches = TournamentDatabase.GetMaxMatches(gender);
        TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
        var Base = tournamentDatabase.TournamentBase[(int)Gender];

        // The semis exist once every league result is in: with 32 league fixtures, CurrentMatch
        // must reach 32.
        if (finalIndex < 2 && CurrentMatch >= maxMatches)
        {
            // A fresh Match is built on each call: it copies the schedule fields and takes its
            // teams from the ladder as it stands at that moment.
            var match = new TournamentDatabase.Match();
            var sortedLadder = ScreenTournamentLadder.GetLadder();

            match.Name = Base[maxMatches + finalIndex].Name;
            match.Date = Base[maxMatches + finalIndex].Date;
            match.DateShort = Base[maxMatches + finalIndex].DateShort;
            match.Time = Base[maxMatches + finalIndex].Time;
            match.Venue = Base[maxMatches + finalIndex].Venue;

            if (finalIndex == 0)
            {
                // The first semi pairs ladder entries 0 and 3, the second pairs 1 and 2.
                match.HomeTeamIndex = sortedLadder[0].TeamIndex;
                match.AwayTeamIndex = sortedLadder[3].TeamIndex;
            }
            else
            {
                match.HomeTeamIndex = sortedLadder[1].TeamIndex;
                match.AwayTeamIndex = sortedLadder[2].TeamIndex;
            }

            return match;
        }
        else if (finalIndex == 2 && CurrentMatch >= maxMatches + 2)
        {
            // The final needs both semi results, so CurrentMatch must reach maxMatches + 2, which
            // is 34 for 32 league fixtures.
            var match = new TournamentDatabase.Match();
            var sortedLadder = ScreenTournamentLadder.GetLadder();

            match.Name = Base[maxMatches + finalIndex].Name;
            match.Date = Base[maxMatches + finalIndex].Date;
            match.DateShort = Base[maxMatches + finalIndex].DateShort;
            match.Time = Base[maxMatches + finalIndex].Time;
            match.Venue = Base[maxMatches + finalIndex].Venue;

            // The results after the league are semi 0 then semi 1, each with the higher-placed
            // side at home.
            match.HomeTeamIndex = Results[maxMatches].HomeTeamWon ? sortedLadder[0].TeamIndex : sortedLadder[3].TeamIndex;
            match.AwayTeamIndex = Results[maxMatches + 1].HomeTeamWon ? sortedLadder[1].TeamIndex : sortedLadder[2].TeamIndex;

            return match;
        }

        // Returns null for a final not yet decided, a semi before the league ends, or any other
        // index.
        return null;
    }

    public TournamentMatchResult GetFinalResult()
    {
        int maxMatches = TournamentDatabase.GetMaxMatches(gender);

        // The final's result is the third after the league, at maxMatches + 2, so it exists only
        // once the count passes that.
        if (CurrentMatch > maxMatches + 2)
        {
            return Results[maxMatches + 2];
        }

        return null;
    }

    public bool IsTournamentComplete()
    {
        int maxMatches = TournamentDatabase.GetMaxMatches(Gender);
        // The tournament is complete once the final is recorded: 35 results for 32 league
        // fixtures.
        return CurrentMatch > maxMatches + 2;
    }
}
