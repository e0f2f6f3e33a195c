/*
 * Holds the static team tables and loads a player roster from a CSV text asset. Every per-team
 * array is in TeamName order, so one team index works across all of them. The constructor creates
 * an empty Team with two gender lists for each name, and Awake publishes the object as Instance
 * and keeps it across scene loads. LoadTable starts InitialiseCoroutine, which loads the asset and
 * passes its text to ReadCSV; that fills those lists and the static team ratings. GenerateTeam
 * then matches database players to a match team by batting order, and GetPlayer looks one up by
 * team, index and gender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class PlayerDatabase : MonoBehaviour 
{
	/// <summary>
	/// Count is not a team. It equals the number of teams, 8, and sizes the rating arrays and
	/// loops.
	/// </summary>
	public enum TeamName { Strikers, Heat, Hurricanes, Renegades, Stars, Scorchers, Sixers, Thunder, Count }
	/// <summary>
	/// Each name array has one entry per team in enum order. TeamNames also keys
	/// TeamNameToTeamIndex, so a CSV team cell must match one of these strings exactly.
	/// </summary>
	public static readonly string[] TeamNames         = new string[] { "Adelaide Strikers", "Brisbane Heat", "Hobart Hurricanes", "Melbourne Renegades", "Melbourne Stars", "Perth Scorchers", "Sydney Sixers", "Sydney Thunder" };
	public static readonly string[] TeamNamesAllCaps  = new string[] { "ADELAIDE STRIKERS", "BRISBANE HEAT", "HOBART HURRICANES", "MELBOURNE RENEGADES", "MELBOURNE STARS", "PERTH SCORCHERS", "SYDNEY SIXERS", "SYDNEY THUNDER" };
	public static readonly string[] TeamNames2Lines   = new string[] { "ADELAIDE\nSTRIKERS", "BRISBANE\nHEAT", "HOBART\nHURRICANES", "MELBOURNE\nRENEGADES", "MELBOURNE\nSTARS", "PERTH\nSCORCHERS", "SYDNEY\nSIXERS", "SYDNEY\nTHUNDER" };
	public static readonly string[] TeamNamesShort    = new string[] { "STR", "HEA", "HUR", "REN", "STA", "SCO", "SIX", "THU" };
	public static readonly string[] TeamNamesNoLoc    = new string[] { "Strikers", "Heat", "Hurricanes", "Renegades", "Stars", "Scorchers", "Sixers", "Thunder" };
	public static readonly string[] TeamNamesNoLocCaps= new string[] { "STRIKERS", "HEAT", "HURRICANES", "RENEGADES", "STARS", "SCORCHERS", "SIXERS", "THUNDER" };

	/// <summary>
	/// Indexed [gender, team]. ReadCSV zeroes, sums and averages both arrays, and because they are
	/// static every instance shares them.
	/// </summary>
	public static float[,] TeamBattingRating = new float[2, (int)TeamName.Count];
	public static float[,] TeamBowlingRating = new float[2, (int)TeamName.Count];

	public static readonly Color[] TeamColors = new Color[]
	{ 
        new Color(  0f/255f, 133f/255f, 202f/255f),
        new Color(  0f/255f, 163f/255f, 173f/255f),
        new Color( 95f/255f,  37f/255f, 159f/255f),
		new Color(228f/255f,   0f/255f,  43f/255f),
		new Color(  0f/255f, 177f/255f,  64f/255f),
		new Color(210f/255f,  75f/255f,   0f/255f),
		new Color(212f/255f,  15f/255f, 125f/255f),
		new Color(151f/255f, 215f/255f,   0f/255f),
	};

	/// <summary>
	/// Primary and secondary colours are read by Player.SetUniformColour, indexed by team.
	/// </summary>
	public static readonly Color[] TeamPrimaryColors = new Color[]
	{ 
        new Color(  8f/255f, 147f/255f, 184f/255f),
        new Color( 24f/255f, 151f/255f, 161f/255f),
        new Color( 84f/255f,  35f/255f, 137f/255f),
        new Color(163f/255f,   5f/255f,  26f/255f),
        new Color( 19f/255f, 104f/255f,  48f/255f),
        new Color(221f/255f,  89f/255f,  20f/255f),
        new Color(159f/255f,  12f/255f,  86f/255f),
        new Color( 88f/255f, 128f/255f,  37f/255f),
    };

    public static readonly Color[] TeamSecondaryColors = new Color[]
	{ 
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
        new Color( 25f/255f,  25f/255f,  25f/255f),
    };

	public static readonly int[] LeagueLogoHashes = new int[] { "BBLLogo".ToHash(), "WBBLLogo".ToHash() };
	public static readonly int[] TeamLogoHashes   = new int[] { "AdelaideStrikers-HUDLogo".ToHash(),
																"BrisbaneHeat-HUDLogo".ToHash(),
																"HobartHurricanes-HUDLogo".ToHash(),
																"MelbourneRenegades-HUDLogo".ToHash(),
																"MelbourneStars-HUDLogo".ToHash(),
																"PerthScorchers-HUDLogo".ToHash(),
																"SydneySixers-HUDLogo".ToHash(),
																"SydneyThunder-HUDLogo".ToHash() };

	/// <summary>
	/// Matches TeamLogoHashes except for the keys of three teams: Renegades, Sixers and Thunder.
	/// </summary>
	public static readonly int[] TeamLogoHashesFixture = new int[] { "AdelaideStrikers-HUDLogo".ToHash(),
																	 "BrisbaneHeat-HUDLogo".ToHash(),
																	 "HobartHurricanes-HUDLogo".ToHash(),
																	 "MelbourneRenegades-HUDLogo-Red".ToHash(),
																	 "MelbourneStars-HUDLogo".ToHash(),
																	 "PerthScorchers-HUDLogo".ToHash(),
																	 "SydneySixers-LargeLogo".ToHash(),
																	 "SydneyThunder-WideLogo".ToHash() };

	public static readonly int[] TeamLogoHashesFull   = new int[] { "AdelaideStrikers-WideLogo".ToHash(),
																	"BrisbaneHeat-WideLogo".ToHash(),
																	"HobartHurricanes-LargeLogo".ToHash(),
																	"MelbourneRenegades-WideLogo".ToHash(),
																	"MelbourneStars-LargeLogo".ToHash(),
																	"PerthScorchers-WideLogo".ToHash(),
																	"SydneySixers-LargeLogo".ToHash(),
																	"SydneyThunder-WideLogo".ToHash() };
	public static readonly int[] TeamSmallLogoHashes  = new int[] { "ui-SmallLogo-Strikers".ToHash(),
																	"ui-SmallLogo-Heat".ToHash(),
																	"ui-SmallLogo-Hurricanes".ToHash(),
																	"ui-SmallLogo-Renegades".ToHash(),
																	"ui-SmallLogo-Stars".ToHash(),
																	"ui-SmallLogo-Scorchers".ToHash(),
																	"ui-SmallLogo-Sixers".ToHash(),
																  "ui-SmallLogo-Thunder".ToHash() };


	/// <summary>
	/// Set in Awake and cleared in OnDestroy; LoadTable and Player.SetUniformColour both go through
	/// it.
	/// </summary>
	public static PlayerDatabase Instance { get; set; }

	public static readonly string[] StadiumNames = new string[] { "Adelaide Oval", "The Gabba", "Blundstone Arena", "Etihad Stadium", "Melbourne Cricket Ground", "WACA Ground", "Sydney Cricket Ground", "Spotless Stadium" };
	public static readonly int[] Overs           = new int[] { 2, 5, 10, 20 };

	// **************************************************

	void Awake()
	{
		// The last object to wake becomes Instance, and DontDestroyOnLoad keeps it, with its
		// loaded teams, alive across scene changes.
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// **************************************************

	public class Team
	{
		/// <summary>
		/// One CSV row. PlayerIndex is its zero-based position in its team's list for its gender,
		/// which is the index GetPlayer expects.
		/// </summary>
		public class Player
		{
			public string Name;
			public string Surname;
			public Role Role;
			public int Number;
			public int BattingOrder;
			public int BowlingOrder;
			public int BattingRating;
			public int BowlingRating;
			public bool Captain;
			public Hand BattingHand;
			public Hand BowlingHand;
			public BowlingType BowlingType;
			public BowlingStyle BowlingStyle;
			public Color SkinColour;
			public Color HairColour;
			public int Height;
			public string Profile;
			public int PlayerIndex;
		}

		public string Name;
		/// <summary>
		/// Two lists, indexed by gender cast to int, created in the constructor so ReadCSV can add
		/// to them without checks.
		/// </summary>
		public List<Player>[] Players;

		public Team(string name)
		{
			Players = new List<Player>[2];
			Name = name;

			for (int i = 0; i < 2; i++)
			{
				Players[i] = new List<Player>();
			}
		}

		/// <summary>
		/// Returns the first player flagged Captain, or null when there is none; if several are
		/// flagged, list order decides.
		/// </summary>
		public Player GetCaptain(List<Player> players)
		{
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].Captain)
					return players[i];
			}

			return null;
		}

		/// <summary>
		/// Random.Range with int bounds excludes the upper bound, so the index falls in 0 to
		/// Count-1. Returns null when no player has the WicketKeeper role.
		/// </summary>
		public Player GetRandomKeeper(List<Player> players)
		{
			var eligible = new List<Player>();

			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].Role == Role.WicketKeeper)
					eligible.Add(players[i]);
			}

			if (eligible.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, eligible.Count);
				return eligible[index];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Adds up to amountToAdd distinct players of the given role, never the captain. The count
		/// is clamped to the number eligible, so 3 eligible with amountToAdd 5 adds all 3. Removing
		/// each pick from eligible keeps it from being drawn twice.
		/// </summary>
		public void AddRandomRole(List<Player> players, List<Player> playersToAddTo, Player captain, int amountToAdd, Role role)
		{
			var eligible = new List<Player>();

			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].Role == role && players[i] != captain)
					eligible.Add(players[i]);
			}

			amountToAdd = Mathf.Min(amountToAdd, eligible.Count);

			for (int i = 0; i < amountToAdd; i++)
			{
				int index = UnityEngine.Random.Range(0, eligible.Count);
				var player = eligible[index];
				playersToAddTo.Add(player);
				eligible.Remove(player);
			}
		}
	}

	/// <summary>
	/// Indexed by team index in Player.SetUniformColour, so it needs one texture per team in
	/// TeamName order.
	/// </summary>
	public Texture2D[] TeamUniforms;
	public Team[] Teams;

	/// <summary>
	/// Each value is the field index ReadCSV reads, so the file's columns must appear in this
	/// order. Profile is index 18, so a row needs at least 19 fields.
	/// </summary>
	public enum Column { Gender, Team, Name, Surname, Role, Number, BattingOrder, BowlingOrder, BattingRating, BowlingRating, Captain, BattingHand, BowlingHand, BowlingType, BowlingStyle, SkinColour, HairColour, Height, Profile }
	public Dictionary<string, int> TeamNameToTeamIndex;

	// **************************************************

	public void LoadTable(string table)
	{
		// Runs on Instance rather than this, so Awake must already have run on the live database.
		Instance.StartCoroutine( Instance.InitialiseCoroutine(table) );
	}

	// **************************************************

	public PlayerDatabase()
	{
		// Builds one empty Team per name and the name-to-index map before any CSV is read.
		int numTeams = TeamNames.Length;
		TeamNameToTeamIndex = new Dictionary<string,int>();

		Teams = new Team[ numTeams ];

		for (int i = 0; i < numTeams; i++)
		{
			string teamName = TeamNames[i];
			Teams[i] = new Team( teamName );
			TeamNameToTeamIndex.Add(teamName, i);
		}

		// TBD maps to -1, so the lookup succeeds for an undecided team, and ReadCSV then skips
		// that row.
		TeamNameToTeamIndex.Add("TBD", -1);
	}

	// **************************************************

	public IEnumerator InitialiseCoroutine(string table)
	{
		// The path is Datatables/ plus the table name inside a Resources folder. If nothing is
		// found there, textFile is null and reading its text throws.
		var request = Resources.LoadAsync<TextAsset>("Datatables/" + table);
		// Yielding the request pauses the coroutine until the asynchronous load finishes.
		yield return request;

		var textFile = request.asset as TextAsset;
		ReadCSV(textFile.text);
	}

	// **************************************************

	void OnDestroy()
	{
		Instance = null;
	}

	// **************************************************

	static string[] SplitCSVLine(string line)
	{      
		// Each field is tried in three forms. First, an empty field followed by a comma. Second, a
		// quoted field, whose doubled quotes stay doubled in the value. Third, an unquoted run
		// that stops at a comma or line break, which also drops the \r left by splitting on \n.
		// With ExplicitCapture only the named group captures, so Groups[1] is x. For example, a,,b
		// yields a, an empty string and b; an empty field at the very end of a line yields
		// nothing.
		return (from Match m in Regex.Matches(line, @"(((?<x>(?=[,]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)", RegexOptions.ExplicitCapture) select m.Groups[1].Value).ToArray(); 
	}

	void ReadCSV(string csvText)
	{
		string[] lines = csvText.Split('\n');

		int numLines = lines.Length;

		{
			// The ratings are reset here but the team player lists are not, so loading a second
			// table adds its rows to the players already held.
			for (int gender = 0; gender < 2; gender++)
			{
				for (int team = 0; team < (int)TeamName.Count; team++)
				{
					TeamBattingRating[gender,team] = 0.0f;
					TeamBowlingRating[gender,team] = 0.0f;
				}
			}
		}

		// Starts at 1 to skip the header row.
		for (int i = 1; i < numLines; i++)
		{
			string[] properties = SplitCSVLine(lines[i]);
		
			// A line with no fields, such as the empty one after a final newline, holds no player.
			if (properties.Length == 0)
				continue;

			int teamIndex;

			if (TeamNameToTeamIndex.ContainsKey(properties[(int)Column.Team]))
				teamIndex = TeamNameToTeamIndex[ properties[(int)Column.Team] ];
			else
				teamIndex = -1;

			// An unknown team, or "TBD" (-1), has no slot in the teams or ratings, so the row is skipped.
			if (teamIndex < 0)
				continue;

			var player = new Team.Player();

			// Any gender text other than exactly Male counts as Female.
			Gender gender = properties[(int)Column.Gender] == "Male" ? Gender.Male : Gender.Female;
			int genderIndex = (int)gender;

			player.Name = properties[(int)Column.Name];
			player.Surname = properties[(int)Column.Surname];

			string roleStr = properties[(int)Column.Role];
			// Role text that matches none of these falls back to Bowler.
			if (roleStr == "All Rounder")
				player.Role = Role.AllRounder;
			else if (roleStr == "Batsman")
				player.Role = Role.Batsman;
			else if (roleStr == "Bowler")
				player.Role = Role.Bowler;
			else if (roleStr == "Wicket Keeper")
				player.Role = Role.WicketKeeper;
			else
				player.Role = Role.Bowler;

			player.BattingOrder = int.Parse(properties[(int)Column.BattingOrder]);
			player.BowlingOrder = int.Parse(properties[(int)Column.BowlingOrder]);
			player.BattingRating = int.Parse(properties[(int)Column.BattingRating]);
			// Adds a tenth of each rating, so a rating of 75 adds 7.5; the total is divided by 11
			// after the loop.
			TeamBattingRating[genderIndex, teamIndex] += player.BattingRating / 10.0f;

			player.BowlingRating = int.Parse(properties[(int)Column.BowlingRating]);
			TeamBowlingRating[genderIndex, teamIndex] += player.BowlingRating / 10.0f;

			player.Number = int.Parse(properties[(int)Column.Number]);
			// Only the value 1 marks a captain. A non-numeric cell throws, as with every int.Parse
			// here, and the exception stops the coroutine, so later rows and the final averaging
			// are skipped.
			player.Captain = int.Parse(properties[(int)Column.Captain]) == 1;

			string battingHandStr = properties[(int)Column.BattingHand];
			// Only LH means left; anything else, blank included, is right-handed.
			if (battingHandStr == "LH")
				player.BattingHand = Hand.Left;
			else
				player.BattingHand = Hand.Right;

			string bowlingHandStr = properties[(int)Column.BowlingHand];
			if (bowlingHandStr == "LH")
				player.BowlingHand = Hand.Left;
			else
				player.BowlingHand = Hand.Right;

			string bowlingTypeStr = properties[(int)Column.BowlingType];
			// Text other than Pace or Spin gives BowlingType.None; BowlingStyle below falls back
			// to None in the same way.
			if (bowlingTypeStr == "Pace")
				player.BowlingType = BowlingType.Pace;
			else if (bowlingTypeStr == "Spin")
				player.BowlingType = BowlingType.Spin;
			else
				player.BowlingType = BowlingType.None;

			string bowlingStyleStr = properties[(int)Column.BowlingStyle];
			if (bowlingStyleStr == "Off Spin")
				player.BowlingStyle = BowlingStyle.OffSpin;
			else if (bowlingStyleStr == "Orthodox")
				player.BowlingStyle = BowlingStyle.Orthodox;
			else if (bowlingStyleStr == "Medium")
				player.BowlingStyle = BowlingStyle.Medium;
			else if (bowlingStyleStr == "Medium Fast")
				player.BowlingStyle = BowlingStyle.MediumFast;
			else if (bowlingStyleStr == "Fast Medium")
				player.BowlingStyle = BowlingStyle.FastMedium;
			else if (bowlingStyleStr == "Leg Spin")
				player.BowlingStyle = BowlingStyle.LegSpin;
			else if (bowlingStyleStr == "Fast")
				player.BowlingStyle = BowlingStyle.Fast;
			else if (bowlingStyleStr == "Unorthodox")
				player.BowlingStyle = BowlingStyle.Unorthodox;
			else
				player.BowlingStyle = BowlingStyle.None;

			string skinColour = properties[(int)Column.SkinColour];
			player.SkinColour.a = 1.0f;
			// Colours are six hex digits, RRGGBB, with no leading #: FF8000 gives r 1.0, g about
			// 0.502 and b 0. Shorter text throws from Substring.
			player.SkinColour.r = Byte.Parse(skinColour.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			player.SkinColour.g = Byte.Parse(skinColour.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			player.SkinColour.b = Byte.Parse(skinColour.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;

			string hairColour = properties[(int)Column.HairColour];
			player.HairColour.a = 1.0f;
			player.HairColour.r = Byte.Parse(hairColour.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			player.HairColour.g = Byte.Parse(hairColour.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			player.HairColour.b = Byte.Parse(hairColour.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;

			player.Height = int.Parse(properties[(int)Column.Height]);
			player.Profile = properties[(int)Column.Profile];

			// Taken before Add, so the first player of a team and gender gets 0; it equals the
			// list position that GetPlayer and GenerateTeam use.
			player.PlayerIndex = Teams[teamIndex].Players[genderIndex].Count;

			Teams[teamIndex].Players[genderIndex].Add(player);
		}

		{
			for (int gender = 0; gender < 2; gender++)
			{
				for (int team = 0; team < (int)TeamName.Count; team++)
				{
					// Divides by 11 whatever the team's row count. Eleven players rated 80 each
					// add 8, giving a sum of 88 and an average of 8. A team with more rows gets a
					// larger value, and an empty team stays at 0.
					TeamBattingRating[gender,team] /= 11.0f;
					TeamBowlingRating[gender,team] /= 11.0f;
				}
			}
		}
	}

	// **************************************************

	public void GenerateTeam(TeamData team)
	{
		// Fills batting slots 1 to 11 of the match team from players whose BattingOrder matches.
		// For each slot the first such player in list order wins, and a slot with no match is left
		// as it was.
		var databaseTeam = Teams[team.TeamIndex];
		var gender = team.Gender;
		var players = databaseTeam.Players[(int)gender];

		// Add batsmen

		{
			for (int i = 0; i < 11; i++)
			{
				for (int k = 0; k < players.Count; k++)
				{
					if (players[k].BattingOrder == i + 1)
					{
						var playerData = team.Players[i];
						// Stores the database index, not the player; it equals k because
						// PlayerIndex was set to the list position when the player was added.
						playerData.PlayerDatabasePlayerIndex = players[k].PlayerIndex;
					
						if (players[k].Role == Role.WicketKeeper)
						{
							// Records k, the database list position, not the batting slot i. If
							// several keepers are in the order, the one batting latest wins; with
							// none, the field is left untouched.
							team.PlayerIndexKeeper = k;
						}
		
						break;
					}
				}
			}
		}
	}

	// **************************************************

	public void GenerateTeams(MatchData matchData)
	{
		// Exactly two teams are filled, at indices 0 and 1.
		GenerateTeam(matchData.Teams[0]);
		GenerateTeam(matchData.Teams[1]);
	}

	// **************************************************

	public Team.Player GetPlayer(int teamIndex, int playerIndex, Gender gender)
	{
		var team = Teams[teamIndex];
		int genderIndex = (int)gender;

		// No range check: an index outside the team's list for that gender throws.
		return team.Players[genderIndex][playerIndex];
	}
}
