/*
 * Holds one side's state for both batting and bowling: totals, per-over arrays, eleven players,
 * the two batsmen at the crease and the two active bowlers. MatchData drives it, calling AddScore,
 * the strike and bowler swaps, and the next-batsman searches as deliveries are processed. Names,
 * hands, numbers and bowling order come from PlayerDatabase.Instance through TeamIndex, Gender and
 * each player's database index. Per-over arrays have MatchData.MaxOversIncludingSuperOver slots,
 * and the last slot holds the super over.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System;

[Serializable]
public class TeamData {
   /// <summary>
   /// Players 0 and 1 open: both are placed at the crease and marked as batted, with player 0 on
   /// strike. Both bowler slots start at 0 until a bowler is set.
   /// </summary>
   public TeamData() {
      Extras                      = 0;
      Wickets                     = 0;
      Score                       = 0;
      ValidBallsDelivered         = 0;
      ValidBallsDeliveredThisOver = 0;
      ValidBallsFaced             = 0;
      BatsmanAtCreaseIndex        = 0;
      BowlingOrderCount           = 0;
      PlayerIndexFacingBatsman    = 0;

      BatsmanAtCrease = new int[2];
      BatsmanAtCrease[0] = 0;
      BatsmanAtCrease[1] = 1;

      BowlersActive = new int[2];

      ScoreForOver       = new int[MatchData.MaxOversIncludingSuperOver];
      WicketsInOver      = new int[MatchData.MaxOversIncludingSuperOver];
      BallsDeliveredInEachOver = new int[MatchData.MaxOversIncludingSuperOver];

      DeliveryData       = new List<DeliveryData>();
      SuperOver          = new SuperOver();

      Players = new PlayerData[11];
      for (var player = 0; player < 11; player++) {
         var playerData = new PlayerData();
         playerData.PlayerIndex = player;

         if (player < 2) {
            playerData.Batted = true;
         }

         Players[player] = playerData;
      }
   }

#region Serialized Properties

   [JsonProperty] public int Extras { get; set; }
   [JsonProperty] public Gender Gender { get; set; }
   [JsonProperty] public int ValidBallsDeliveredThisOver { get; set; }
   [JsonProperty] public int Wickets { get; set; }
   [JsonProperty] public int Score { get; set; }
   [JsonProperty] public int ValidBallsDelivered { get; set; }
   [JsonProperty] public int ValidBallsFaced { get; set; }
   [JsonProperty] public int TeamIndex { get; set; }
   [JsonProperty] public PlayerData[] Players { get; set; }
   [JsonProperty] public int[] ScoreForOver { get; set; }
   [JsonProperty] public int[] WicketsInOver { get; set; }
   [JsonProperty] public int PlayerIndexFacingBatsman { get; set; }
   [JsonProperty] public int PlayerIndexKeeper { get; set; }
   [JsonProperty] public int[] BatsmanAtCrease { get; set; }
   [JsonProperty] public int BatsmanAtCreaseIndex { get; set; }
   /// <summary>
   /// Slot 0 holds the current bowler, and after a swap slot 1 holds the bowler of the previous
   /// over.
   /// </summary>
   [JsonProperty] int[] BowlersActive { get; set; }
   [JsonProperty] public int BowlingOrderCount { get; set; }

   /// <summary>
   /// Filled on the side that is bowling, and it counts wides and no-balls as well as legal balls.
   /// </summary>
   [JsonProperty] public int[] BallsDeliveredInEachOver;
   [JsonProperty] public int LastWicketPlayerIndex;
   [JsonProperty] public SuperOver SuperOver;
   [JsonProperty] private List<DeliveryData> DeliveryData;

#endregion

#region Non-Serialized Properties

   /// <summary>
   /// Derived from balls faced, so it reflects this team's batting. Example: 13 legal balls faced
   /// gives 2.
   /// </summary>
   [JsonIgnore] public int OversCompleted {
      get {
         return ValidBallsFaced / 6;
      }
   }

   [JsonIgnore] public int PlayerIndexBowler => BowlersActive[0];
   [JsonIgnore] public int LastWicketCaughtBy { get; set; }
   [JsonIgnore] public int LastWicketBowledBy { get; set; }

   /// <summary>
   /// Runs per six legal balls; 45 runs off 30 balls gives 9.0. Before any legal ball it returns
   /// the raw score, which extras can already have raised.
   /// </summary>
   [JsonIgnore]
   public float RunRate {
      get {
         if (ValidBallsFaced > 0) {
            return (((float) Score / ValidBallsFaced) * 6.0f);
         }

         return Score;
      }
   }

   /// <summary>
   /// Scans completed overs only, so the over in progress is ignored.
   /// </summary>
   [JsonIgnore]
   public int MostRunsInOver {
      get {
         var mostRunsInOver = 0;
         for (var over = 0; over < OversCompleted; over++) {
            mostRunsInOver = Mathf.Max(mostRunsInOver, ScoreForOver[over]);
         }

         return mostRunsInOver;
      }
   }

   [JsonIgnore] public bool AllOut => Wickets == 10;
   [JsonIgnore] public int BowlerPlayerIndex => BowlersActive[0];
   [JsonIgnore] public PlayerData BowlerPlayerData => Players[BowlerPlayerIndex];
   [JsonIgnore] public PlayerData StrikerPlayerData => Players[PlayerIndexFacingBatsman];

   [JsonIgnore] public PlayerData NonStrikerPlayerData {
      get {
         // The non-striker is whoever holds the crease slot opposite BatsmanAtCreaseIndex.
         var nonStrikingBatsmanIndex = BatsmanAtCrease[(BatsmanAtCreaseIndex + 1) & 1];
         return Players[nonStrikingBatsmanIndex];
      }
   }

   [JsonIgnore] public int NewestBatsmansPlayerIndex {
      get;
      private set;
   }

#endregion

#region Public Methods

   public void SetScoreForOver(int over, int score)
   {
      ScoreForOver[over] = score;
   }

   public void AddToScoreForOver(int over, int score)
   {
      ScoreForOver[over] += score;
   }

   public int GetScoreForOver(int over)
   {
      return ScoreForOver[over];
   }

   /// <summary>
   /// The over slot comes from legal balls faced so far. Example: runs on the seventh legal ball,
   /// scored while six have been faced, go to slot 1.
   /// </summary>
   public void AddScore(int score)
   {
      Score += score;
      ScoreForOver[OversCompleted] += score;
   }

   public void SetWicketsInOver(int over, int wickets)
   {
      WicketsInOver[over] = wickets;
   }

   public void AddWicketsInOver(int over, int wickets)
   {
      WicketsInOver[over] += wickets;
   }

   public int GetWicketsInOver(int over)
   {
      return WicketsInOver[over];
   }

   /// <summary>
   /// Database bowling order is 1-based, so order 0 matches BowlingOrder 1. Returns -1 when no
   /// player holds that position.
   /// </summary>
   public int GetPlayerIndexForBowlingOrder(int bowlingOrder)
   {
      for (var p = 0; p < 11; p++) {
         var player = GetDatabasePlayer(p);
         if (player.BowlingOrder - 1 == bowlingOrder) {
            return p;
         }
      }

      return -1;
   }

   /// <summary>
   /// Places the player whose database bowling order is BowlingOrderCount + 1 into the given slot
   /// and advances the count. If nobody matches, the slot and count stay unchanged. Example: with a
   /// count of 2, the player with BowlingOrder 3 is chosen.
   /// </summary>
   public void SetBowler(int activeIndex)
   {
      for (var p = 0; p < 11; p++) {
         var player = GetDatabasePlayer(p);
         if (player.BowlingOrder - 1 == BowlingOrderCount) {
            BowlersActive[activeIndex] = p;
            BowlingOrderCount++;
            break;
         }
      }
   }

   /// <summary>
   /// Always puts the first bowler in the order into slot 0 and leaves BowlingOrderCount untouched.
   /// </summary>
   public void SetBowlerForSuperOver()
   {
      for (var p = 0; p < 11; p++) {
         var player = GetDatabasePlayer(p);
         if (player.BowlingOrder - 1 == 0) {
            BowlersActive[0] = p;
            break;
         }
      }
   }

   public bool IsBatsmanAtCrease(int playerIndex)
   {
      return (playerIndex == BatsmanAtCrease[0]) || (playerIndex == BatsmanAtCrease[1]);
   }

   public void SwapBatsmanAtCrease()
   {
      // Toggles the striker slot between 0 and 1, and the striker becomes whoever holds the new
      // slot.
      BatsmanAtCreaseIndex = ((BatsmanAtCreaseIndex + 1) & 1);
      PlayerIndexFacingBatsman = BatsmanAtCrease[BatsmanAtCreaseIndex];
   }

   /// <summary>
   /// Puts players 0 and 1 back at the crease with player 0 on strike, clears the super-over record
   /// and its per-over slot, and sets the super-over bowler.
   /// </summary>
   public void ResetForSuperOver()
   {
      BatsmanAtCrease[0]     = 0;
      BatsmanAtCrease[1]     = 1;

      BatsmanAtCreaseIndex   = 0;
      SuperOver              = new SuperOver();

      BallsDeliveredInEachOver[MatchData.MaxOvers] = 0;

      SetBowlerForSuperOver();

      PlayerIndexFacingBatsman = 0;
   }

   public void ActivateOpeningBowlers(bool superOver)
   {
      if (superOver) {
         SetBowlerForSuperOver();
      }
      else if (BallsDeliveredInEachOver[0] == 0) {
         BowlingOrderCount = 0;
         SetBowler(0);
      }
   }

   public void SwapBowlers()
   {
      var bowlerA = BowlersActive[0];
      BowlersActive[0] = BowlersActive[1];
      BowlersActive[1] = bowlerA;
   }

   public void GetNextBowler()
   {
      SetBowler(0);
   }

   /// <summary>
   /// Finds the lowest-indexed player who is not out and not at the crease, puts them in the
   /// dismissed batsman's slot, and gives them strike if the dismissed batsman had it. Returns true
   /// only when nobody is left. When inningsComplete is true, player 0 goes into the slot instead
   /// and nobody is marked as batted.
   /// </summary>
   public bool GetNextBatsman(int playerIndexOut, bool inningsComplete)
   {
      for (int playerIndex = 0; playerIndex < 11; playerIndex++) {
         var playerData = Players[playerIndex];
         if (playerData.PlayerIndexOutBowledBy == -1 &&
             playerData.PlayerIndex != BatsmanAtCrease[0] &&
             playerData.PlayerIndex != BatsmanAtCrease[1]) {
            int newBatsmanIndex;
            if (inningsComplete) {
               newBatsmanIndex = 0;
            }
            else {
               newBatsmanIndex = playerIndex;
            }

            // If the dismissed player is not in slot 0, slot 1 is the one replaced.
            if (BatsmanAtCrease[0] == playerIndexOut) {
               BatsmanAtCrease[0] = newBatsmanIndex;
            }
            else {
               BatsmanAtCrease[1] = newBatsmanIndex;
            }

            if (PlayerIndexFacingBatsman == playerIndexOut) {
               PlayerIndexFacingBatsman = newBatsmanIndex;
            }

            if (!inningsComplete) {
               playerData.Batted = true;
            }

            NewestBatsmansPlayerIndex = newBatsmanIndex;

            return false;
         }
      }

      return true;
   }

   /// <summary>
   /// Uses the same search as GetNextBatsman, but eligibility rests on OutInSuperOver, so
   /// dismissals in the main innings do not matter here.
   /// </summary>
   public bool GetNextBatsmanForSuperOver(int playerIndexOut)
   {
      for (int playerIndex = 0; playerIndex < 11; playerIndex++) {
         var playerData = Players[playerIndex];
         if (                             !playerData.OutInSuperOver &&
             playerData.PlayerIndex != BatsmanAtCrease[0] &&
             playerData.PlayerIndex != BatsmanAtCrease[1]) {
            var newBatsmanIndex = playerIndex;

            if (BatsmanAtCrease[0] == playerIndexOut) {
               BatsmanAtCrease[0] = newBatsmanIndex;
            }
            else {
               BatsmanAtCrease[1] = newBatsmanIndex;
            }

            if (PlayerIndexFacingBatsman == playerIndexOut) {
               PlayerIndexFacingBatsman = newBatsmanIndex;
            }

            NewestBatsmansPlayerIndex = newBatsmanIndex;

            return false;
         }
      }

      return true;
   }

   public string GetPlayerName(int playerIndex)
   {
      var player = GetDatabasePlayer(playerIndex);
      return $"{player.Name} {player.Surname}";
   }

   public string[] GetPlayerFirstAndLastName(int playerIndex)
   {
      var player = GetDatabasePlayer(playerIndex);
      return new string[] { player.Name, player.Surname };
   }

   public string GetShortPlayerName(int playerIndex)
   {
      var player = GetDatabasePlayer(playerIndex);
      // Formats the name as the first name's first character, a dot, a space and the surname.
      return $"{player.Name[0]}. {player.Surname}";
   }

   public Hand GetBattingHand(int playerIndex)
   {
      var player = GetDatabasePlayer(playerIndex);
      return player.BattingHand;
   }

   public Hand GetBowlingHand(int playerIndex)
   {
      var player = GetDatabasePlayer(playerIndex);
      return player.BowlingHand;
   }

   public int GetPlayerNumber(int playerIndex)
   {
      var player = GetDatabasePlayer(playerIndex);
      return player.Number;
   }

   /// <summary>
   /// Maps a team-local index from 0 to 10 to its database record through TeamIndex, the player's
   /// database index and Gender.
   /// </summary>
   public PlayerDatabase.Team.Player GetDatabasePlayer(int playerIndex)
   {
      var playerDatabase = PlayerDatabase.Instance;
      return playerDatabase.GetPlayer(TeamIndex, Players[playerIndex].PlayerDatabasePlayerIndex, Gender);
   }

   /// <summary>
   /// Returns the list itself, so MatchData adding to it records the delivery directly.
   /// </summary>
   public List<DeliveryData> GetDeliveryData(bool superOver)
   {
      if (superOver) {
         return SuperOver.DeliveryData;
      }

      return DeliveryData;
   }

#endregion
}
