/*
 * Keeps fixture tables for two competitions, one per Gender value, each holding league matches
 * followed by two semi-finals and a final. A CSV text asset loaded from Resources fills these
 * pre-made Match objects. The static Instance, kept across scene loads, serves lookups:
 * GetCurrentMatch returns league fixtures directly and asks the profile's TournamentData to build
 * the finals, while GetNextMatch finds an upcoming fixture for a team.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections;
using UnityEngine.SceneManagement;

public class TournamentDatabase : MonoBehaviour
{
    public Match[][] TournamentBase;

    public TournamentDatabase()
    {
        // Index 0 is the IXVITO table and 1 the WBBL table, each max + 3 long: 35 and 59 slots.
        TournamentBase = new Match[2][];
        TournamentBase[0] = new Match[MaxMatchesIXVITO + 2 + 1];
        TournamentBase[1] = new Match[MaxMatchesWBBL + 2 + 1]; 

        // Together the four loops fill every slot of both arrays as long as the IXVITO count is no
        // larger than the WBBL count: 0–31 in both, 32–55 in WBBL, 32–34 in IXVITO and 56–58 in
        // WBBL. ReadCSV writes into these objects rather than creating new ones.
        for (int i = 0; i < MaxMatchesIXVITO; i++)
        {
            TournamentBase[0][i] = new Match();
            TournamentBase[1][i] = new Match();
        }

        for (int i = MaxMatchesIXVITO; i < MaxMatchesWBBL; i++)
        {
            TournamentBase[1][i] = new Match();
        }

        for (int i = MaxMatchesIXVITO; i < MaxMatchesIXVITO + 2 + 1; i++)
        {
            TournamentBase[0][i] = new Match();
        }

        for (int i = MaxMatchesWBBL; i < MaxMatchesWBBL + 2 + 1; i++)
        {
            TournamentBase[1][i] = new Match();
        }
    }

    /// <summary>
    /// Column positions in each CSV row, used directly as field indices.
    /// </summary>
    public enum Column
    {
        League,
        Match,
        Home,
        Away,
        Venue,
        Date,
        Time,
        Tickets
    }

    static public readonly string[] TournamentNames = new string[] { "IXVITO 06", "WBBL 02" };
    /// <summary>
    /// These counts are read when the constructor sizes the tables.
    /// </summary>
    static public int MaxMatchesIXVITO = 32;
    static public int MaxMatchesWBBL = 56;

    static public TournamentDatabase Instance { get; set; }

    /// <summary>
    /// Male selects the IXVITO count, and every other value selects WBBL.
    /// </summary>
    static public int GetMaxMatches(Gender gender)
    {
        return gender == Gender.Male ? MaxMatchesIXVITO : MaxMatchesWBBL;
    }

    static public Match GetCurrentMatch(Gender gender, int matchIndex)
    {

        var tournamentDatabase = TournamentDatabase.Instance;
        var Base = tournamentDatabase.TournamentBase[(int)gender];

        Match match;

        var maxMatches = GetMaxMatches(gender);
        // League indices come straight from the table, and later ones are finals built by the
        // profile's TournamentData: with 32 league fixtures, index 33 asks for finalIndex 1, and
        // the result may be null.
        if (matchIndex < maxMatches)
        {
            match = Base[matchIndex];
        }
        else
        {
            var profileManager = ProfileManager.Instance;
            var profile = profileManager.Profile;
            var tournamentData = profile.TournamentData;

            match = tournamentData.GetFinalsMatch(matchIndex - maxMatches);
        }

        return match;
    }

    void Awake()
    {
        // The latest Awake takes Instance, and this object survives scene loads.
        Instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
    }

    public void LoadTable(string table)
    {
        // The coroutine runs on Instance, which is not necessarily this object.
        Instance.StartCoroutine(Instance.InitialiseCoroutine(table));
    }

    public IEnumerator InitialiseCoroutine(string table)
    {
        ResourceRequest request = Resources.LoadAsync<TextAsset>("Datatables/" + table);
        // Yielding the request resumes the coroutine once loading finishes; the asset must exist
        // as a TextAsset under Resources/Datatables.
        yield return request;
        var textFile = request.asset as TextAsset;
        ReadCSV(textFile.text);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    static private string[] SplitCSVLine(string line)
    {
        // Each match yields one field: an empty one where a comma follows, a quoted one without
        // its outer quotes and with doubled inner quotes left as they are, or an unquoted run up
        // to a comma or line break. ExplicitCapture numbers only named groups, so Groups[1] is x.
        return (from System.Text.RegularExpressions.Match m in Regex.Matches(line, @"(((?<x>(?=[,]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
            RegexOptions.ExplicitCapture)
                select m.Groups[1].Value).ToArray();
    }

    private void ReadCSV(string csvText)
    {
        // Split only on \n, because the regex drops \r. Every line after the header that has fields
        // must be a full row, since the fields are indexed without a length check.
        string[] lines = csvText.Split('\n');

        int length = lines.Length;
        // skip the header row
        for (int i = 1; i < length; ++i)
        {
            string[] values = SplitCSVLine(lines[i]);

            // A line with no fields, such as the empty one after a final newline, holds no fixture.
            if (values.Length == 0)
            {
                continue;
            }

            // Any league name other than "IXVITO" goes to the second table.
            var genderNum = values[(int)Column.League] == "IXVITO" ? 0 : 1;

            var matchNumStr = values[(int)Column.Match];
            var homeTeamName = values[(int)Column.Home];
            var awayTeamName = values[(int)Column.Away];

            // Both team names must be keys of PlayerDatabase.Instance.TeamNameToTeamIndex.
            var homeTeamIndex = PlayerDatabase.Instance.TeamNameToTeamIndex[values[(int)Column.Home]];
            var awayTeamIndex = PlayerDatabase.Instance.TeamNameToTeamIndex[values[(int)Column.Away]];

            var venue = values[(int)Column.Venue];
            var date = values[(int)Column.Date];
            var time = values[(int)Column.Time];

            var ticketInfo = values[(int)Column.Tickets];

            Match match;

            // finals handling
            if (matchNumStr == "Semi Final 1")
            {
                // The finals take the last three slots: with 32 league fixtures, Semi Final 1 goes
                // to 32, Semi Final 2 to 33 and Final to 34.
                match = TournamentBase[genderNum][TournamentBase[genderNum].Length - 3];
            }
            else if (matchNumStr == "Semi Final 2")
            {
                match = TournamentBase[genderNum][TournamentBase[genderNum].Length - 2];
            }
            else if (matchNumStr == "Final")
            {
                match = TournamentBase[genderNum][TournamentBase[genderNum].Length - 1];
            }
            else
            {
                // League numbers in the file start at 1, so "5" lands in slot 4 and is named "GAME
                // 5".
                var matchNum = int.Parse(matchNumStr) - 1;
                match = TournamentBase[genderNum][matchNum];
                matchNumStr = "GAME " + matchNumStr;
            }
            

            // Each row overwrites the pre-made Match in place; slots that no row names keep their
            // default fields, such as DateTime.MinValue.
            match.Name = matchNumStr;
            match.HomeTeamName = homeTeamName;
            match.AwayTeamName = awayTeamName;
            match.HomeTeamIndex = homeTeamIndex;
            match.AwayTeamIndex = awayTeamIndex;
            match.Venue = venue;
            match.Date = date;
            // DateShort drops the first five characters of the date, so every date must be at
            // least five characters long.
            match.DateShort = date.Substring(5, date.Length - 5);
            match.Time = time;

            if (ticketInfo == "TBD" || ticketInfo == "Free Tickets")
            {
                // Both placeholders mean no ticket link is stored.
                match.BuyTicketsURL = string.Empty;
            }
            else
            {
                match.BuyTicketsURL = ticketInfo;
            }

            if (time != "TBD")
            {
                // DateTime.Parse uses the current culture; with a time of "TBD" only the date is
                // parsed, which gives midnight.
                match.DateTime = DateTime.Parse(date + " " + time);
            }
            else
            {
                match.DateTime = DateTime.Parse(date);
            }
            

            match.Gender = (Gender)genderNum;
        }
    }

    public Match GetNextMatch(DateTime localDate, int teamIndex, Gender gender, out bool doubleHeader)
    {
        Match men = null;
        Match women = null;
        doubleHeader = false;

        // The time of day is dropped, so fixtures earlier on the same day still count as upcoming.
        var dateOnly = new DateTime(localDate.Year, localDate.Month, localDate.Day);

        if (gender == Gender.Male)
        {
            for (int i = 0; i < MaxMatchesIXVITO + 2 + 1; i++)
            {
                // The scan runs in table order and stops at the first fixture on or after that day
                // that involves teamIndex or has an away index of -1; if it never stops, it keeps
                // the last fixture it saw on or after that day.
                if (TournamentBase[(int)Gender.Male][i].DateTime >= dateOnly)
                {
                    men = TournamentBase[(int)Gender.Male][i];
                    if (men.AwayTeamIndex == -1 || men.AwayTeamIndex == teamIndex || men.HomeTeamIndex == teamIndex)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < MaxMatchesWBBL + 2 + 1; i++)
            {
                if (TournamentBase[(int)Gender.Female][i].DateTime >= dateOnly)
                {
                    women = TournamentBase[(int)Gender.Female][i];
                    if (women.AwayTeamIndex == -1 || women.AwayTeamIndex == teamIndex || women.HomeTeamIndex == teamIndex)
                    {
                        break;
                    }
                }
            }
        }

        if (men != null && women != null)
        {
            var menYMD = new DateTime(men.DateTime.Year, men.DateTime.Month, men.DateTime.Day);
            var womenYMD = new DateTime(women.DateTime.Year, women.DateTime.Month, women.DateTime.Day);

            if (menYMD == womenYMD)
            {
                doubleHeader = true;
                return women;
            }
            else if (menYMD < womenYMD)
            {
                return men;
            }
            else
            {
                return women;
            }
        }

        if (men != null)
        {
            return men;
        }
        if (women != null)
        {
            return women;
        }

        return null;
    }

    /// <summary>
    /// Plain fixture record, filled in place by ReadCSV or built fresh by
    /// TournamentData.GetFinalsMatch.
    /// </summary>
    public class Match
    {
        public string Name;
        public int HomeTeamIndex;
        public int AwayTeamIndex;
        public string HomeTeamName;
        public string AwayTeamName;
        public string Venue;
        public string Date;
        public string DateShort;
        public string Time;
        public string BuyTicketsURL;
        public DateTime DateTime;
        public Gender Gender;
    }
}
