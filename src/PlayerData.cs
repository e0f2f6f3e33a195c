/*
 * Holds one player's batting, bowling and fielding tallies for a match, with separate super-over
 * fields, serialized to JSON. Dismissal is stored through the bowler index: -1 means not out, and
 * any index of zero or more marks the player out.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class PlayerData
{
   /// <summary>
   /// The two dismissal indices start at -1 because 0 is a valid player index. Fields not set here,
   /// such as Fours and HatTrickCount, keep their default of 0.
   /// </summary>
   public PlayerData()
   {
      Score             = 0;
      ScoreSuperOver    = 0;
      BallsFaced        = 0;
      BallsFacedSuperOver = 0;
      PlayerIndexOutBowledBy   = -1;
      PlayerIndexOutCaughtBy   = -1;
      OutLBW            = false;
      BallsDelivered    = 0;
      RunsScoredOff     = 0;
      Wickets           = 0;
      Maidens           = 0;
      Dots              = 0;
      Catches           = 0;
      OutInSuperOver    = false;
      Batted            = false;
   }

#region Serialized Properties

   [JsonProperty] public int PlayerIndex { get; set; }
   [JsonProperty] public int PlayerDatabasePlayerIndex { get; set; }
   [JsonProperty] public int Score { get; set; }
   [JsonProperty] public int ScoreSuperOver { get; set; }
   [JsonProperty] public int BallsFaced { get; set; }
   [JsonProperty] public int BallsFacedSuperOver { get; set; }
   [JsonProperty] public int PlayerIndexOutBowledBy { get; set; }
   [JsonProperty] public bool OutLBW { get; set; }
   [JsonProperty] public int PlayerIndexOutCaughtBy { get; set; }
   [JsonProperty] public int Fours { get; set; }
   [JsonProperty] public int Sixes { get; set; }
   [JsonProperty] public bool OutInSuperOver { get; set; }
   [JsonProperty] public int FoursInSuperOver { get; set; }
   [JsonProperty] public int SixesInSuperOver { get; set; }

   [JsonProperty] public int BallsDelivered { get; set; }
   [JsonProperty] public int RunsScoredOff { get; set; }
   [JsonProperty] public int Wickets { get; set; }
   [JsonProperty] public int Maidens { get; set; }
   [JsonProperty] public int Dots { get; set; }
   [JsonProperty] public int Catches { get; set; }
   [JsonProperty] public int HatTrickCount { get; set; }
   [JsonProperty] public bool Batted { get; set; }

#endregion

#region Non-Serialized Properties

   /// <summary>
   /// Means out without scoring after exactly one ball faced. The dismissal ball itself is counted
   /// in BallsFaced, and wides and no-balls never add to it.
   /// </summary>
   [JsonIgnore] public bool GoldenDuck => (IsOut() && Score == 0 && BallsFaced == 1);
   [JsonIgnore] public bool GoldenDuckSuperOver => (OutInSuperOver && ScoreSuperOver == 0 && BallsFacedSuperOver == 1);

#endregion

#region Public Methods

   public bool IsOut()
   {
      return PlayerIndexOutBowledBy >= 0;
   }

#endregion
}
