/*
 * Fills one home-screen tile with a saved game's state: which side the human controls, team
 * colours and logos, scores, overs and super-over progress. Configure is its only method. With
 * show false it just hides the tile. Otherwise it reads the MatchData when one is given, or falls
 * back to a TournamentDatabase.Match, which shows both sides as yet to bat. Team indices from
 * either source index PlayerDatabase.TeamColors and TeamLogoHashes, and TeamBackgrounds needs at
 * least two entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeScreenOption : MonoBehaviour
{
	//--------------------------------------------------------------------------------------------------------------
	
	public Image[] ColoredImages;

	public Image[] TeamBackgrounds;
	public Image ImageLogoTeamA;
	public Image ImageLogoTeamB;
	
	public Text CurrentTeamAScore;
	public Text CurrentTeamAOvers;
	public Text CurrentTeamBScore;
	public Text CurrentTeamBOvers;
	
	public Text GameName;
	public Text YetToBat1;
	public Text YetToBat2;

	public CanvasGroup ControlTeamA;
	public CanvasGroup ControlTeamB;

	public CanvasGroup CanvasGroup;

	//--------------------------------------------------------------------------------------------------------------
	// CONFIGURE
	
	public void Configure( bool show, MatchData matchData, Atlas atlasTeamLogos, TournamentDatabase.Match match, bool inTournament )
	{
		// hide?
		if( show == false )
		{
			// Hiding also turns off interactable and raycast blocking so the invisible tile cannot
			// take clicks. Nothing else is touched, so the labels keep their old text.
			this.CanvasGroup.alpha = 0f;
			this.CanvasGroup.interactable = false;
			this.CanvasGroup.blocksRaycasts = false;
			return;
		}

		// Both control markers start hidden and stay hidden if neither matchData nor match is
		// supplied.
		this.ControlTeamA.alpha = 0f;
		this.ControlTeamB.alpha = 0f;

		this.CanvasGroup.alpha = 1f;
		this.CanvasGroup.interactable = true;
		this.CanvasGroup.blocksRaycasts = true;
		
		this.CurrentTeamAOvers.text = string.Empty;
		this.CurrentTeamBOvers.text = string.Empty;
		
		// A MatchData means the game has started and real scores exist; otherwise only the
		// scheduled tournament match can be shown.
		if( matchData != null )
		{
			
			// The match name written here is replaced by the mode heading chosen just below.
			if( this.GameName != null && match != null )
			{
				this.GameName.text = match.Name;
			}
			
			// game name
			
			if( inTournament )
			{
				// In a tournament the heading follows the scheduled match's gender, while a quick
				// match follows the MatchData's own gender.
				if( match.Gender == Gender.Male )
				{
					this.GameName.text = "BBL TOURNAMENT";
				}
				else
				{
					this.GameName.text = "WBBL TOURNAMENT";
				}
				

			}
			else
			{
				if( matchData.Gender == Gender.Male )
				{
					this.GameName.text = "BBL QUICK MATCH";
				}
				else
				{
					this.GameName.text = "WBBL QUICK MATCH";
				}
			}

			// Slot A is the side that batted first and slot B the other side, so positions follow
			// batting order rather than home and away.
			TeamData team1 = matchData.TeamBattingFirst;
			TeamData team2 = matchData.GetOtherTeam( team1 );
			int teamIndex1 = team1.TeamIndex;
			int teamIndex2 = team2.TeamIndex;
			
			int team1ValidBalls = team1.ValidBallsDelivered;
			int team2ValidBalls = team2.ValidBallsDelivered;
			
			// The control marker goes on whichever slot holds the human team's index.
			int selectedTeamIndex = matchData.HumanTeamIndex;
			if( matchData.TeamBattingFirstIndex == selectedTeamIndex )
			{
				this.ControlTeamA.alpha = 1f;
				this.ControlTeamB.alpha = 0f;
			}
			else
			{
				this.ControlTeamA.alpha = 0f;
				this.ControlTeamB.alpha = 1f;
			}
			
			// backgrounds
			this.TeamBackgrounds[ 0 ].color = PlayerDatabase.TeamColors[ teamIndex1 ];
			this.TeamBackgrounds[ 1 ].color = PlayerDatabase.TeamColors[ teamIndex2 ];
			
			// logos
			this.ImageLogoTeamA.sprite = atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ teamIndex1 ] );
			
			// scores and overs
			if( team1.GetDeliveryData( false ).Count == 0 && team1.Extras == 0 )
			{
				this.YetToBat1.text =  "YET TO BAT";
				this.CurrentTeamAScore.text = string.Empty;
				this.CurrentTeamAOvers.text = string.Empty;
			}
			else
			{
				this.YetToBat1.text = string.Empty;
				// Shown as wickets/score, e.g. 3 wickets and 120 runs gives "3/120".
				this.CurrentTeamAScore.text = string.Format( "{0}/{1}", team1.Wickets, team1.Score );
				// Overs come from the other team's ValidBallsDelivered: 20 valid balls gives 20 /
				// 6 = 3 and 20 % 6 = 2, so "3.2 OVERS".
				this.CurrentTeamAOvers.text = string.Format( "{0}.{1} OVERS", team2ValidBalls / 6, team2ValidBalls % 6 );
			}
			
			// In a super over the main-innings score and overs are cleared, and the super-over
			// totals go in the yet-to-bat labels instead.
			if( matchData.SuperOver )
			{
				this.CurrentTeamAScore.text = string.Empty;
				this.CurrentTeamAOvers.text = string.Empty;
				
				// Below 6 valid balls the over is still running, so the other label shows the next
				// ball, e.g. 2 balls bowled gives "BALL 3".
				if( team2.SuperOver.ValidBallsDeliveredThisOver < 6 )
				{
					this.YetToBat1.text = string.Format( "SO: {0}/{1}", team1.SuperOver.Wickets, team1.SuperOver.Score );
					this.YetToBat2.text = string.Format( "BALL {0}", team2.SuperOver.ValidBallsDeliveredThisOver + 1 );
				}
				else
				{
					this.YetToBat1.text = string.Format( "SO: {0}/{1}", team1.SuperOver.Wickets, team1.SuperOver.Score );
					this.YetToBat2.text = string.Empty;
				}
			}

			this.ImageLogoTeamB.sprite = atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ teamIndex2 ] );
			
			// Team B follows the same yet-to-bat rule, with its overs taken from team A's
			// delivered balls.
			if( team2.GetDeliveryData( false ).Count == 0 && team2.Extras == 0 )
			{
				this.YetToBat2.text =  "YET TO BAT";
				this.CurrentTeamBScore.text = string.Empty;
				this.CurrentTeamBOvers.text = string.Empty;
			}
			else
			{
				this.YetToBat2.text = string.Empty;
				this.CurrentTeamBScore.text = string.Format( "{0}/{1}", team2.Wickets, team2.Score );
				this.CurrentTeamBOvers.text = string.Format( "{0}.{1} OVERS", team1ValidBalls / 6, team1ValidBalls % 6 );
			}
			
			// This block runs last, so in a super over the YetToBat1 and YetToBat2 text it writes
			// is what stays on screen.
			if( matchData.SuperOver )
			{
				this.CurrentTeamBScore.text = string.Empty;
				this.CurrentTeamBOvers.text = string.Empty;
				
				if( team1.SuperOver.ValidBallsDeliveredThisOver < 6 )
				{
					this.YetToBat2.text = string.Format( "SO: {0}/{1}", team2.SuperOver.Wickets, team2.SuperOver.Score );
					this.YetToBat1.text = string.Format( "BALL {0}", team1.SuperOver.ValidBallsDeliveredThisOver + 1 );
				}
				else
				{
					this.YetToBat2.text = string.Format( "SO: {0}/{1}", team2.SuperOver.Wickets, team2.SuperOver.Score );
					this.YetToBat1.text = string.Empty;
				}
			}
		}
		else if( match != null )
		{
			// Without MatchData, the human side is found by comparing the profile's selected
			// tournament team with the scheduled home team.
			ProfileManager profileManager = ProfileManager.Instance;
			Profile profile = profileManager.Profile;
			
			TournamentData tournamentData = profile.TournamentData;
			
			// determine team controlled by human player
			if( tournamentData.SelectedTeamIndex == match.HomeTeamIndex )
			{
				this.ControlTeamA.alpha = 1f;
				this.ControlTeamB.alpha = 0f;
			}
			else
			{
				this.ControlTeamA.alpha = 0f;
				this.ControlTeamB.alpha = 1f;
			}

			// game name
			if( this.GameName != null )
			{
				this.GameName.text = match.Name;
			}
			
			if( inTournament )
			{
				if( match.Gender == Gender.Male )
				{
					this.GameName.text = "BBL TOURNAMENT";
				}
				else
				{
					this.GameName.text = "WBBL TOURNAMENT";
				}
			}
			else
			{
				if( match.Gender == Gender.Male )
				{
					this.GameName.text = "BBL MATCH";
				}
				else
				{
					this.GameName.text = "WBBL MATCH";
				}
			}
			
			// logos
			this.ImageLogoTeamA.sprite = atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ match.HomeTeamIndex ] );
			// With no batting order yet, slot A is the home side and slot B the away side.
			this.ImageLogoTeamB.sprite = atlasTeamLogos.GetSprite( PlayerDatabase.TeamLogoHashes[ match.AwayTeamIndex ] );
			
			// backgrounds
			this.TeamBackgrounds[ 0 ].color = PlayerDatabase.TeamColors[ match.HomeTeamIndex ];
			this.TeamBackgrounds[ 1 ].color = PlayerDatabase.TeamColors[ match.AwayTeamIndex ];
			
			// Nothing has been bowled, so both sides show yet to bat with empty score and overs.
			this.YetToBat1.text = "YET TO BAT";
			this.YetToBat2.text = "YET TO BAT";
			this.CurrentTeamAScore.text = string.Empty;
			this.CurrentTeamAOvers.text = string.Empty;
			this.CurrentTeamBScore.text = string.Empty;
			this.CurrentTeamBOvers.text = string.Empty;
		}
		

	}
	
	//--------------------------------------------------------------------------------------------------------------
}
