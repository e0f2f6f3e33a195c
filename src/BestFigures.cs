/*
 * Keeps a player's best batting and bowling results for one setting and folds each finished match
 * into them. UpdateBest counts the innings. It then replaces the batting best when the new score
 * is higher, or equal with fewer wickets lost. It replaces the bowling best when fewer runs are
 * conceded, or equally many with more wickets taken.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BestFigures
{
    public int BattingScore;
    public int BattingWickets;
    
    public int BowlingScore;
    public int BowlingWickets;    
    
    public int InningsCompleted;

    /// <summary>
    /// The start values lose to nearly any real result: 0 runs for 11 wickets as batting, and 1000
    /// runs conceded for no wickets as bowling. A first innings of, say, 85/6 therefore replaces
    /// the batting default.
    /// </summary>
    public BestFigures() 
    {
        BattingScore = 0;
        BattingWickets = 11;
        BowlingScore = 1000;
        BowlingWickets = 0;
        InningsCompleted = 0;
    }

    public void UpdateBest(int battingScore, int battingWickets, bool batted, int bowlingScore, int bowlingWickets, bool bowled)
    {
        // The count rises on every call, even when neither batted nor bowled is true.
        InningsCompleted++;

        if (batted == true)
        {
            // Example: with 120/5 stored, a new 120/3 keeps the score and lowers the wickets to 3.
            // A new 131/9 replaces both values, and 119/0 changes nothing.
            if (battingScore >= BattingScore)
            {
                // update wickets first
                if (battingScore == BattingScore)
                {
                    if (battingWickets < BattingWickets)
                    {
                        BattingWickets = battingWickets;
                    }
                }
                else
                {
                    BattingWickets = battingWickets;
                }

                BattingScore = battingScore;
            }
        }

        if(bowled == true)
        {
            if (bowlingScore <= BowlingScore)
            {
                // update wickets first
                if(bowlingScore == BowlingScore)
                {
                    if (bowlingWickets > BowlingWickets)
                    {
                        BowlingWickets = bowlingWickets;
                    }
                }
                else
                {
                    BowlingWickets = bowlingWickets;
                }

                BowlingScore = bowlingScore;
            }
        }        
    }
}
