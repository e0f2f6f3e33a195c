// Stand-in for the GameAnalytics SDK (not here): prints each event instead of sending it.
using System;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// The analytics calls the scripts make; each prints what would be sent.
    /// </summary>
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine("GameAnalytics design event: " + eventName);
        }

        public static void SetCustomDimension01(string dimension)
        {
            Console.WriteLine("GameAnalytics custom dimension 01: " + dimension);
        }
    }
}
