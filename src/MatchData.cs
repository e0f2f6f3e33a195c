/*
 * Holds the JSON-serialized state of a two-team limited-overs match and moves it forward one
 * delivery at a time. Callers fill CurrentDeliveryData and then call Progress, which routes to the
 * innings path or the super-over path. Each path logs the delivery on the batting team, updates
 * team and player counters, and ends by calling CheckForMatchComplete. Over is called separately
 * at the end of an over to rotate strike and bowlers. Team roles come from BattingTeamIndex and
 * TeamBattingFirstIndex, and the other team is found with (index + 1) & 1, which fits exactly two
 * teams.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;

[Serializable]
public class MatchData
{
   public const int MaxOvers = 20;
   /// <summary>
   /// The extra slot lets per-over arrays keep index MaxOvers for the super over.
   /// MaxBallsPerInnings works out to 20 * 6 = 120.
   /// </summary>
   public const int MaxOversIncludingSuperOver = MaxOvers + 1;
   public const int MaxBallsPerInnings = MaxOvers * 6;
   public const int MaxTeams = 8;

   /// <summary>
   /// Defaults to a 20-over match at Normal difficulty with two new teams. The index properties
   /// start at 0, so team 0 both bats first and is the human side until they are set.
   /// </summary>
   public MatchData()
   {
      // defaults
      MaxOversChosen = MaxOvers;
      Difficulty = Difficulty.Normal;

      Teams = new TeamData[2];
      for (var t = 0; t < 2; t++)
      {
         Teams[t] = new TeamData();
      }
   }

   #region Serialized Properties

   [JsonProperty] public bool InProgress { get; set; }
   [JsonProperty] public bool SuperOver { get; set; }
   [JsonProperty] public int StadiumIndex { get; set; }
   [JsonProperty] public int MaxOversChosen { get; set; }
   [JsonProperty] public TeamData[] Teams { get; set; }
   [JsonProperty] public int BattingTeamIndex { get; set; }
   [JsonProperty] public int TeamBattingFirstIndex { get; set; }
   [JsonProperty] public int HumanTeamIndex { get; set; }
   [JsonProperty] public Difficulty Difficulty { get; set; }

   #endregion

   #region Non-Serialized Properties

   [JsonIgnore] public bool HumanBatting => BattingTeamIndex == HumanTeamIndex;
   [JsonIgnore] public DeliveryData CurrentDeliveryData { get; set; }
   /// <summary>
   /// Gender is read from team 0 alone.
   /// </summary>
   [JsonIgnore] public Gender Gender => Teams[0].Gender;
   [JsonIgnore] public TeamData BattingTeam => Teams[BattingTeamIndex];
   /// <summary>
   /// (i + 1) &amp; 1 maps 0 to 1 and 1 to 0, which gives the opposing team.
   /// </summary>
   [JsonIgnore] public TeamData BowlingTeam => Teams[(BattingTeamIndex + 1) & 1];
   [JsonIgnore] public TeamData TeamBattingFirst => Teams[TeamBattingFirstIndex];
   [JsonIgnore] public TeamData TeamBattingSecond => Teams[(TeamBattingFirstIndex + 1) & 1];

   [JsonIgnore]
   public bool PowerPlay {
      get {
         if (SuperOver)
            return false;

         switch (MaxOversChosen) {
            case 2:
               return BattingTeam.OversCompleted < 1;
            case 5:
               return BattingTeam.OversCompleted < 2;
            case 10:
               return BattingTeam.OversCompleted < 3;
            case 15:
               return BattingTeam.OversCompleted < 5;
            default:
               return BattingTeam.OversCompleted < 6;
         }
      }
   }

   /// <summary>
   /// Completed overs come from ValidBallsFaced / 6, so an over that has started but not finished
   /// still counts as remaining.
   /// </summary>
   [JsonIgnore] public int OversRemaining => MaxOversChosen - BattingTeam.OversCompleted;

   [JsonIgnore]
   public bool IsFirstBallOfOver {
      get {
         var inningsOverIndex = SuperOver ? MaxOvers : BowlingTeam.ValidBallsDelivered / 6;
         var ballsDeliveredInCurrentOver = BowlingTeam.BallsDeliveredInEachOver[inningsOverIndex];
         return ballsDeliveredInCurrentOver == 0;
      }
   }

   [JsonIgnore]
   public bool EndOfOver {
      get {
         if (SuperOver) {
            return BowlingTeam.SuperOver.ValidBallsDeliveredThisOver == 6;
         }

         return BowlingTeam.ValidBallsDeliveredThisOver == 6;
      }
   }

   [JsonIgnore]
   public bool AllOut {
      get {
         if (SuperOver) {
            return BattingTeam.SuperOver.Wickets == 10;
         }

         return BattingTeam.AllOut;
      }
   }

   [JsonIgnore]
   public bool EndOfInnings {
      get {
         var otherTeam = GetOtherTeam(TeamBattingFirst);
         if (SuperOver) {
            return BowlingTeam.SuperOver.ValidBallsDeliveredThisOver >= 6 ||
                   AllOut ||
                   TeamBattingFirst.SuperOver.Score > otherTeam.SuperOver.Score;
         }

         return BowlingTeam.ValidBallsDelivered >= MaxOversChosen * 6 ||
                AllOut ||
                otherTeam.Score > TeamBattingFirst.Score;
      }
   }

   [JsonIgnore]
   public bool HumanWon {
      get {
         var humanWon = false;
         var humanBattedFirst = HumanTeamIndex == TeamBattingFirstIndex;
         var teamBattingFirst = TeamBattingFirst;
         var teamInSecond = GetOtherTeam(teamBattingFirst);
         if (teamBattingFirst.Score == teamInSecond.Score) {
            if (teamInSecond.Score == teamBattingFirst.Score) {
               if (teamBattingFirst.SuperOver.Score > teamInSecond.SuperOver.Score)
                  return humanBattedFirst;
               else if (teamInSecond.SuperOver.Score > teamBattingFirst.SuperOver.Score)
                  return !humanBattedFirst;
            }
         }
         else {
            if (teamBattingFirst.Score > teamInSecond.Score)
               return humanBattedFirst;
            else if (teamInSecond.Score > teamBattingFirst.Score)
               return !humanBattedFirst;
         }

         return humanWon;
      }
   }

   /// <summary>
   /// Compares by reference, so any instance that is not Teams[0] yields Teams[0].
   /// </summary>
   public TeamData GetOtherTeam(TeamData team)
   {
      return team == Teams[0] ? Teams[1] : Teams[0];
   }

   #endregion

   #region Public Methods

   /// <summary>
   /// Resets each team's crease, super-over record and bowler before switching the match into
   /// super-over mode; the main-innings totals are kept.
   /// </summary>
   public void ResetForSuperOver()
   {
      Teams[0].ResetForSuperOver();
      Teams[1].ResetForSuperOver();

      SuperOver = true;
   }

   /// <summary>
   /// Ends alternate by completed overs: even counts give 0 and odd counts give 1. The super over
   /// always uses end 0.
   /// </summary>
   public int BowlingEndIndex {
      get {
         if (SuperOver) {
            return 0;
         }

         return (BattingTeam.OversCompleted) & 1;
      }
   }

   public void SwapTeams()
   {
      BattingTeamIndex = ((BattingTeamIndex + 1) & 1);
   }

   /// <summary>
   /// A finished innings ends the match only when the deciding side has batted and the two scores
   /// differ. That side is the one batting second in regular play, and the one that batted first in
   /// a super over. A tie returns false and leaves InProgress unchanged.
   /// </summary>
   public bool CheckForMatchComplete()
   {
      var matchComplete = false;
      if (EndOfInnings) {
         if (SuperOver) {
            if (BattingTeam == TeamBattingFirst && BattingTeam.SuperOver.Score != TeamBattingSecond.SuperOver.Score) {
               matchComplete = true;
            }
         }
         else {
            if (BattingTeam != TeamBattingFirst && BattingTeam.Score != TeamBattingFirst.Score) {
               matchComplete = true;
            }
         }
      }

      if (matchComplete) {
         InProgress = false;
      }

      return matchComplete;
   }

   /// <summary>
   /// Expects CurrentDeliveryData to be set; catchingPlayerIndex is recorded only when the ball is
   /// a wicket.
   /// </summary>
   public void Progress(int catchingPlayerIndex)
   {
      if (SuperOver) {
         ProgressSuperOver(catchingPlayerIndex);
      }
      else {
         ProgressInnings(catchingPlayerIndex);
      }
   }

   /// <summary>
   /// The over index is taken before any counter changes, so this ball's wicket tally and delivery
   /// count land in the over it belongs to.
   /// </summary>
   void ProgressInnings(int catchingPlayerIndex)
   {
      var battingPlayer = BattingTeam.Players[BattingTeam.PlayerIndexFacingBatsman];
      var bowlingPlayer = BowlingTeam.Players[BowlingTeam.PlayerIndexBowler];

      var inningsOverIndex = BowlingTeam.ValidBallsDelivered / 6;
      var score = CurrentDeliveryData.Score;
      var deliveryType = CurrentDeliveryData.Type;

      var deliveryDataSet = BattingTeam.GetDeliveryData(SuperOver);
      deliveryDataSet.Add(CurrentDeliveryData);

      // need to swap batsman?
      if ((score & 1) != 0) {
         // For a wide or no-ball, the penalty run added later does not take part in this parity
         // check.
         BattingTeam.SwapBatsmanAtCrease();
      }

      // A wicket counts as a legal ball with no runs added, and it is also counted as a dot for
      // the bowler.
      switch (deliveryType) {
         case DeliveryType.Bowled:
         case DeliveryType.Caught:
         case DeliveryType.LBW:
            if (deliveryType == DeliveryType.LBW) {
               battingPlayer.OutLBW = true;
            }

            BattingTeam.AddWicketsInOver(inningsOverIndex, 1);
            BattingTeam.Wickets++;
            bowlingPlayer.Wickets++;

            battingPlayer.PlayerIndexOutBowledBy = bowlingPlayer.PlayerIndex;
            battingPlayer.PlayerIndexOutCaughtBy = catchingPlayerIndex;

            BattingTeam.LastWicketBowledBy = bowlingPlayer.PlayerIndex;
            BattingTeam.LastWicketCaughtBy = catchingPlayerIndex;

            // The innings counts as complete when this is the last legal ball of the allotment.
            BattingTeam.GetNextBatsman(battingPlayer.PlayerIndex, BowlingTeam.ValidBallsDelivered + 1 == MaxOversChosen * 6);
            BattingTeam.LastWicketPlayerIndex = battingPlayer.PlayerIndex;

            BowlingTeam.ValidBallsDelivered++;
            BowlingTeam.ValidBallsDeliveredThisOver++;
            BattingTeam.ValidBallsFaced++;

            battingPlayer.BallsFaced++;
            bowlingPlayer.BallsDelivered++;

            bowlingPlayer.Dots++;

            break;
         // Extras advance no ball counter. The team gets the batsman's runs plus one penalty run,
         // and the bowler is charged for both. Example: a wide with Score 2 gives the batsman 2,
         // the team 3 and Extras 1.
         case DeliveryType.NoBall:
         case DeliveryType.Wide:
            battingPlayer.Score += score;
            if (score == 4) {
               battingPlayer.Fours++;
            }
            else if (score == 6) {
               battingPlayer.Sixes++;
            }

            BattingTeam.Extras++;
            score++;
            BattingTeam.AddScore(score);
            bowlingPlayer.RunsScoredOff += score;
            break;
         case DeliveryType.Normal:
            battingPlayer.Score += score;
            if (score == 0) {
               bowlingPlayer.Dots++;
            }
            else if (score == 4) {
               battingPlayer.Fours++;
            }
            else if (score == 6) {
               battingPlayer.Sixes++;
            }

            // AddScore must run before ValidBallsFaced advances so that the sixth ball's runs stay
            // in the current over's slot.
            BattingTeam.AddScore(score);
            bowlingPlayer.RunsScoredOff += score;
            BowlingTeam.ValidBallsDelivered++;
            BowlingTeam.ValidBallsDeliveredThisOver++;
            BattingTeam.ValidBallsFaced++;

            battingPlayer.BallsFaced++;
            bowlingPlayer.BallsDelivered++;
            break;
      }

      // Counts every delivery, extras included, so an over's total here can be more than six.
      BowlingTeam.BallsDeliveredInEachOver[inningsOverIndex]++;

      CheckForMatchComplete();
   }

   /// <summary>
   /// Keeps runs and wickets on the SuperOver record and the player's super-over fields, leaving
   /// main-innings totals untouched. Unlike the innings path, runs on a wicket ball are still
   /// added, and extras are not charged to the bowler.
   /// </summary>
   void ProgressSuperOver(int catchingPlayerIndex)
   {
      var battingPlayer = BattingTeam.Players[BattingTeam.PlayerIndexFacingBatsman];
      var bowlingPlayer = BowlingTeam.Players[BowlingTeam.PlayerIndexBowler];
      var score = CurrentDeliveryData.Score;
      var deliveryType = CurrentDeliveryData.Type;

      var deliveryDataSet = BattingTeam.GetDeliveryData(SuperOver);
      deliveryDataSet.Add(CurrentDeliveryData);

      // need to swap batsman?
      if ((score & 1) != 0) {
         BattingTeam.SwapBatsmanAtCrease();
      }

      switch (deliveryType) {
         case DeliveryType.Bowled:
         case DeliveryType.Caught:
         case DeliveryType.LBW:
            BattingTeam.SuperOver.Wickets++;

            BattingTeam.LastWicketBowledBy = bowlingPlayer.PlayerIndex;
            BattingTeam.LastWicketCaughtBy = catchingPlayerIndex;

            battingPlayer.OutInSuperOver = true;
            battingPlayer.BallsFacedSuperOver++;

            BattingTeam.GetNextBatsmanForSuperOver(battingPlayer.PlayerIndex);
            BattingTeam.LastWicketPlayerIndex = battingPlayer.PlayerIndex;

            BattingTeam.SuperOver.Score += score;
            battingPlayer.ScoreSuperOver += score;

            BowlingTeam.SuperOver.ValidBallsDeliveredThisOver += 1;

            break;
         case DeliveryType.NoBall:
         case DeliveryType.Wide:
            BattingTeam.SuperOver.Extras++;
            BattingTeam.SuperOver.Score += score + 1;
            battingPlayer.ScoreSuperOver += score;

            if (score == 4) {
               battingPlayer.FoursInSuperOver++;
            }
            else if (score == 6) {
               battingPlayer.SixesInSuperOver++;
            }

            break;
         case DeliveryType.Normal:
            battingPlayer.BallsFacedSuperOver++;
            if (score == 4) {
               battingPlayer.FoursInSuperOver++;
            }
            else if (score == 6) {
               battingPlayer.SixesInSuperOver++;
            }

            BattingTeam.SuperOver.Score += score;
            battingPlayer.ScoreSuperOver += score;

            BowlingTeam.SuperOver.ValidBallsDeliveredThisOver += 1;

            break;
      }

      // Slot MaxOvers is the super-over column of the per-over array.
      BowlingTeam.BallsDeliveredInEachOver[MaxOvers]++;

      CheckForMatchComplete();
   }

   /// <summary>
   /// Call after an over's sixth legal ball. Clears the over counter, changes strike, credits a
   /// maiden, rotates the bowler pair, and may bring in the next bowler from the bowling order.
   /// Returns whether the over was a maiden.
   /// </summary>
   public bool Over()
   {
      var bowlingPlayer = BowlingTeam.Players[BowlingTeam.PlayerIndexBowler];

      int inningsOverIndex;
      var maiden = false;

      if (SuperOver) {
         inningsOverIndex = MaxOversChosen;
      }
      else {
         // Evaluated after the over's balls are counted, so this points one past the over just
         // bowled. Example: after 12 legal balls the index is 2 and the maiden check reads over 1.
         inningsOverIndex = BowlingTeam.ValidBallsDelivered / 6;
      }

      // Each bowler gets a fifth of the overs, with at least one in matches of two overs or fewer.
      // Example: 20 overs gives 4, 15 gives 3 and 5 gives 1.
      int bowlerOversLimit;
      switch (MaxOversChosen) {
         case 0:
         case 1:
         case 2:
            bowlerOversLimit = 1;
            break;
         default:
            bowlerOversLimit = MaxOversChosen / 5;
            break;
      }

      BowlingTeam.ValidBallsDeliveredThisOver = 0;
      BattingTeam.SwapBatsmanAtCrease();
      if (SuperOver) {
         // In a super over the whole super-over score is checked, and no maiden is credited to the
         // bowler.
         if (BattingTeam.SuperOver.Score == 0) {
            maiden = true;
         }
      }
      else {
         if (BattingTeam.GetScoreForOver(inningsOverIndex - 1) == 0) {
            bowlingPlayer.Maidens++;
            maiden = true;
         }
      }

      // After the swap, the bowler who just finished sits in slot 1 and the other active bowler
      // takes the next over.
      BowlingTeam.SwapBowlers();
      bowlingPlayer = BowlingTeam.Players[BowlingTeam.PlayerIndexBowler];

      if (inningsOverIndex != MaxOversChosen) {
         // The incoming bowler is replaced from the bowling order after the first over, or once
         // they have bowled their allotment. Example: in a 20-over match a bowler with 24 legal
         // balls is replaced.
         if (bowlingPlayer.BallsDelivered == 6 * bowlerOversLimit || inningsOverIndex == 1) {
            BowlingTeam.GetNextBowler();
         }
      }

      return maiden;
   }

   /// <summary>
   /// A new DeliveryData has Score 0 and Type at its enum default.
   /// </summary>
   public void ResetCurrentDeliveryData()
   {
      CurrentDeliveryData = new DeliveryData();
   }

   /// <summary>
   /// In regular play the side batting second chases; in a super over the roles reverse.
   /// </summary>
   public bool IsCurrentTeamChasing()
   {
      if (SuperOver) {
         if (BattingTeamIndex == TeamBattingFirstIndex)
            return true;
      }
      else {
         if (BattingTeamIndex != TeamBattingFirstIndex)
            return true;
      }

      return false;
   }

   /// <summary>
   /// Asks whether the target is still reachable at six runs per remaining ball, with balls counted
   /// on the side now bowling. Example: needing 40 (a 39-run gap plus 1) with 6 balls left gives 40
   /// &lt;= 36, so false. Returns false whenever the batting side is not the chasing side.
   /// </summary>
   public bool IsChasingTeamWithinRange()
   {
      int ballsOfTeamInFieldRemaining;
      int runsDifferential;

      if (SuperOver) {
         if (BattingTeamIndex == TeamBattingFirstIndex) {
            ballsOfTeamInFieldRemaining = 6 - TeamBattingSecond.SuperOver.ValidBallsDeliveredThisOver;
            runsDifferential = TeamBattingSecond.SuperOver.Score - TeamBattingFirst.SuperOver.Score + 1;

            return runsDifferential <= ballsOfTeamInFieldRemaining * 6;
         }
      }
      else {
         if (BattingTeamIndex != TeamBattingFirstIndex) {
            var ballsRemaining = MaxOversChosen * 6 - TeamBattingFirst.ValidBallsDelivered;
            runsDifferential = TeamBattingFirst.Score - TeamBattingSecond.Score + 1;

            return runsDifferential <= ballsRemaining * 6;
         }
      }

      return false;
   }

   #endregion
}
