/*
 * Records one delivery as a type and a run count, says whether it was a dismissal, and turns it
 * into a short scorecard token that depends on both fields together.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class DeliveryData
{
   [JsonProperty] public DeliveryType Type;
   [JsonProperty] public int Score;

   /// <summary>
   /// Only Bowled, Caught and LBW are checked as dismissals.
   /// </summary>
   public bool IsWicket()
   {
      return Type == DeliveryType.Bowled || Type == DeliveryType.Caught || Type == DeliveryType.LBW;
   }

   public override string ToString()
   {
      var formattedString = string.Empty;
      // Any type not matched below, including each dismissal type, prints as W. For example, a
      // Wide with Score 2 prints 2wd, and a Normal with Score 0 prints a dot.
      switch (Type) {
         case DeliveryType.Normal:
            if (Score > 0) {
               formattedString = Score.ToString();
            }
            else {
               formattedString = "·";
            }

            break;
         case DeliveryType.NoBall:
            if (Score > 0) {
               formattedString = $"{Score}nb";
            }
            else {
               formattedString = "nb";
            }

            break;
         case DeliveryType.Wide:
            if (Score > 0) {
               formattedString = $"{Score}wd";
            }
            else {
               formattedString = "wd";
            }

            break;
         default:
            formattedString = "W";
            break;
      }

      return formattedString;
   }
}
