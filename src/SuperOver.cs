/*
 * Tallies one team's super over (extras, legal balls, wickets, runs and the delivery list), all
 * starting empty; TeamData swaps in a new instance when a super over begins.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

[Serializable]
public class SuperOver
{
   public SuperOver()
   {
      Extras              = 0;
      ValidBallsDeliveredThisOver = 0;
      Wickets             = 0;
      Score               = 0;
      DeliveryData        = new List<DeliveryData>();
   }

#region Serialized Properties

   [JsonProperty] public int Extras { get; set; }
   [JsonProperty] public int ValidBallsDeliveredThisOver { get; set; }
   [JsonProperty] public int Wickets { get; set; }
   [JsonProperty] public int Score { get; set; }
   [JsonProperty] public List<DeliveryData> DeliveryData;
#endregion
}
