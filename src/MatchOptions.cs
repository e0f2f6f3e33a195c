/*
 * Holds one match's setup: team indexes, over limit, gender, difficulty and batting order,
 * defaulting to two overs, normal difficulty and batting first.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

[System.Serializable]
public class MatchOptions
{
    public int HomeTeamIndex;
    public int AwayTeamIndex;
    public int MaxOvers;
    public Gender Gender;
    public Difficulty Difficulty;
    public bool BatFirst;
    public int HumanTeamIndex;

    /// <summary>
    /// Fields not set here keep C# defaults: team indexes start at 0 and Gender takes its zero
    /// value.
    /// </summary>
    public MatchOptions()
    {
        MaxOvers = 2;
        Difficulty = Difficulty.Normal;
        BatFirst = true;
    }
}
