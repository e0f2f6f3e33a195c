/*
 * Holds everything saved between sessions: settings, registration state, a single match, a
 * tournament, best figures and requests not yet sent. Json.NET writes the members marked
 * JsonProperty. PlayingTournamentMatch is ignored, so after loading it is false until set again.
 * GetCurrentMatchData uses that flag to pick the tournament match or the single match, and the
 * delivery helpers go through it. Registration and unlock requests stay queued here until the
 * server reports success; TrySendMessages sends them, registration first.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Profile
{
    [JsonPropertyAttribute]
    public int UserID;
    [JsonPropertyAttribute]
    public int FavouriteTeamIndex;

    [JsonPropertyAttribute]
    public Codes Codes { get; set; }

    [JsonPropertyAttribute]
    public bool SeenBattingTutorial { get; set; }

    [JsonPropertyAttribute]
    public bool SeenBowlingTutorial { get; set; }

    [JsonPropertyAttribute]
    public bool MusicEnabled { get; set; }

    [JsonPropertyAttribute]
    public bool SFXEnabled { get; set; }
    
    [JsonPropertyAttribute]
    public MatchData MatchData;

    [JsonPropertyAttribute]
    public TournamentData TournamentData;

    [JsonPropertyAttribute]
    public MatchOptions MatchOptions;

    /// <summary>
    /// Indexed as [difficulty, overs slot]: 3 difficulties by 5 over counts, all filled in the
    /// constructor.
    /// </summary>
    [JsonPropertyAttribute]
    public BestFigures[,] BestFigures;

    [JsonPropertyAttribute]
    public bool RateEnabled { get; set; }

    [JsonPropertyAttribute]
    public DateTime RateReminder { get; set; }

    [JsonPropertyAttribute]
    public int MatchesPlayed { get; set; }
    
    [JsonPropertyAttribute]
    public bool Registered { get; set; }

    /// <summary>
    /// Not saved, so a loaded profile resumes with the single match as current.
    /// </summary>
    [JsonIgnore]
    public bool PlayingTournamentMatch { get; set; }

    [JsonPropertyAttribute]
    public RegisterMessage UnsentRegisterMessage;

    /// <summary>
    /// Keyed by an int hash. An entry stays until the server answers its request with success.
    /// </summary>
    [JsonPropertyAttribute]
    public Dictionary<int, CodeMessage> UnsentCodeMessages;

    public Profile()
    {
        // -1 means there is no server id yet; TrySendCodeMessages waits until it changes.
        UserID = -1;
        FavouriteTeamIndex = -1;

        Registered = false;

        MatchOptions = new MatchOptions();

        TournamentData = new TournamentData();
        UnsentCodeMessages = new Dictionary<int, CodeMessage>();

        MusicEnabled = true;
        SFXEnabled = true;

        Codes = new Codes();

        RateEnabled = true;
        // Setting the reminder to now lets rating be offered as soon as more than one match has
        // been played.
        RateReminder = DateTime.Now;
        MatchesPlayed = 0;

        BestFigures = new BestFigures[3, 5];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                BestFigures[i, j] = new BestFigures();
            }
        }
    }

    public bool CanRate()
    {
        return RateEnabled &&
            DateTime.Now >= RateReminder &&
            MatchesPlayed > 1;
    }

    public int UnlockCode(string code)
    {
        return Codes.UnlockCode(code);
    }

    public MatchData GetCurrentMatchData()
    {
        if (PlayingTournamentMatch == true)
        {
            return TournamentData.MatchData;
        }

        return MatchData;
    }

    public TournamentMatchResult MatchComplete()
    {
        // if playing a tournament match
        if (PlayingTournamentMatch == true)
        {
            // get the manager stuff
            ProfileManager profileManager = ProfileManager.Instance;
            Profile profile = profileManager.Profile;
            TournamentData tournamentData = profile.TournamentData;

            // figure out if this is the final
            bool bFinal = tournamentData.CurrentMatch >= TournamentDatabase.GetMaxMatches(tournamentData.Gender);

            // add the result
            TournamentData.AddResult(TournamentData.MatchData, bFinal);

            // clear the current match
            TournamentData.MatchData = null;

            // check if tournament is over
            if (tournamentData.IsTournamentComplete() == true)
            {
                // Only a finished tournament returns a result; every other path returns null.
                return profile.TournamentComplete();
            }
        }
        else
        {
            // just a normal match - clear for next time
            MatchData = null;
        }

        return null;
    }

    public TournamentMatchResult TournamentComplete()
    {
        // The last result is read before Reset clears the tournament data. With no results, null
        // is returned.
        TournamentMatchResult result = null;

        // clear that
        PlayingTournamentMatch = false;

        // get the last result
        if (TournamentData.Results.Count > 0)
        {
            result = TournamentData.Results[TournamentData.Results.Count - 1];
        }

        // reset DBs
        TournamentData.Reset();

        return result;
    }

    /// <summary>
    /// Each link in the chain is checked, so callers get null instead of an exception when no match
    /// is set up.
    /// </summary>
    public static DeliveryData GetCurrentDeliveryData()
    {
        // get the manager
        ProfileManager profileManager = ProfileManager.Instance;
        if (profileManager == null)
        {
            return null;
        }

        // get the profile
        Profile profile = profileManager.Profile;
        if (profile == null)
        {
            return null;
        }

        // get the match data
        MatchData matchData = profile.GetCurrentMatchData();
        if (matchData == null)
        {
            return null;
        }

        // get the delivery data
        return matchData.CurrentDeliveryData;
    }

    /// <summary>
    /// No null checks here: a manager, a profile and a current match must all exist.
    /// </summary>
    public static void SetCurrentDeliveryData(DeliveryData deliveryData)
    {
        // get the manager
        ProfileManager profileManager = ProfileManager.Instance;

        // get the profile
        Profile profile = profileManager.Profile;

        // get the match data
        MatchData matchData = profile.GetCurrentMatchData();

        // set the delivery data
        matchData.CurrentDeliveryData = deliveryData;
    }

    public bool IsValid()
    {
        // make sure the arrays are set, so we can upgrade anyone
        if (TournamentData == null || TournamentData.Results == null || TournamentData.Ladder == null || BestFigures == null)
        {
            return false;
        }

        return true;
    }

    public void UpdateBest(MatchData matchData)
    {
        bool humanBattedFirst = matchData.HumanTeamIndex == matchData.TeamBattingFirstIndex;        
        TeamData teamBattingFirst = matchData.TeamBattingFirst;
        TeamData teamBattingSecond = matchData.GetOtherTeam(teamBattingFirst);

        // The difficulty's integer value picks the row, so it must be 0, 1 or 2.
        Difficulty difficulty = MatchOptions.Difficulty;
        int oversIndex = 0;
        // Example: a 10-over match uses slot 2. Any over count not listed falls back to slot 0,
        // the same slot as 2 overs.
        switch (matchData.MaxOversChosen)
        {
            case 2: { oversIndex = 0; break; }
            case 5: { oversIndex = 1; break; }
            case 10: { oversIndex = 2; break; }
            case 15: { oversIndex = 3; break; }
            case 20: { oversIndex = 4; break; }
        }
        
        // The human side's innings goes in as batting and the opponent's as bowling. An innings
        // counts only if it faced at least one valid ball.
        if(humanBattedFirst == true)
        {
            BestFigures[(int)difficulty, oversIndex].UpdateBest(teamBattingFirst.Score, teamBattingFirst.Wickets, teamBattingFirst.ValidBallsFaced != 0, teamBattingSecond.Score, teamBattingSecond.Wickets, teamBattingSecond.ValidBallsFaced != 0);
        }
        else
        {
            BestFigures[(int)difficulty, oversIndex].UpdateBest(teamBattingSecond.Score, teamBattingSecond.Wickets, teamBattingSecond.ValidBallsFaced != 0, teamBattingFirst.Score, teamBattingFirst.Wickets, teamBattingFirst.ValidBallsFaced != 0);
        }
    }
    
    public void SetUserID(int userID)
    {
        UserID = userID;
        // Having a server id means registration is done, so the queued register request is
        // dropped.
        UnsentRegisterMessage = null;
    }

    public void TrySendMessages()
    {
        // Codes wait for registration: while a register request is queued, codes are sent only
        // from its success callback.
        if (UnsentRegisterMessage != null)
        {
            TrySendRegisterMessage();
        }
        else
        {
            TrySendCodeMessages();
        }
    }
    
    private void TrySendRegisterMessage()
    {
        NetworkManager networkManager = NetworkManager.Instance;

        // register + code messages
        string requestString = JsonConvert.SerializeObject(UnsentRegisterMessage);
        networkManager.SendMessage("https://api.studio.example/game/user/create", requestString, delegate (string response)
        {
            // create the response object
            JObject responseObj = JObject.Parse(response);

            // get registration state
            bool success = responseObj["success"].Value<bool>();
            // On failure nothing changes, and the request stays queued for the next call.
            if (success == true)
            {
                // get the new UserID
                int newUserID = responseObj["id"].Value<int>();
                SetUserID(newUserID);

                // send any saved codes
                TrySendCodeMessages();
            }
        });
    }

    private void TrySendCodeMessages()
    {
        // make sure the dictionary has been initialised
        if (UnsentCodeMessages == null) return;

        // can't do this without a valid userID either
        if (UserID == -1) return;
        
        NetworkManager networkManager = NetworkManager.Instance;

        // saved codes
        foreach (KeyValuePair<int, CodeMessage> kvp in UnsentCodeMessages)
        {
            // The key is captured so the callback later removes exactly this entry.
            int hash = kvp.Key;
            CodeMessage codeMessage = kvp.Value;
            // A code unlocked before registration was stored with userid -1; it goes with the id the server gave.
            codeMessage.userid = UserID;

            // send the thing
            string requestString = JsonConvert.SerializeObject(codeMessage);
            networkManager.SendMessage("https://api.studio.example/game/unlock/create", requestString, delegate (string response)
            {
                // create the response object
                JObject responseObj = JObject.Parse(response);

                // get unlock state
                bool success = responseObj["success"].Value<bool>();
                if (success == true)
                {
                    // remove the unsent so we don't resend multiple times after success
                    UnsentCodeMessages.Remove(hash);
                }
            });
        }
    }
}
