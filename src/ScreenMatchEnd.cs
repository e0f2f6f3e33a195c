/*
 * Final result screen. On enable it fills both teams' score panels from the gameplay scene's match
 * data, decides the winner and result wording, copies them to a hidden share panel, and starts
 * music and crowd cheers. Update pulses the play-cricket button colour every frame. The continue,
 * scorecard, play-cricket and share actions, and destruction of the screen, each call StopCheering
 * so the looping crowd sounds and the pending second cheer are released. Sharing swaps panel alpha
 * to show the share layout, and the share callback swaps it back.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class ScreenMatchEnd : Screen
{
    public Image     TeamABackground;
    public Text      TeamAText;
    public Text      TeamAOvers;
    public Text      TeamAScore;
    public Image     TeamBBackground;
    public Text      TeamBText;
    public Text      TeamBOvers;
    public Text      TeamBScore;
    public Image     WinnerLogo;
    public  Image WinnerLogoShareScreen;
    public Text WinnerTextShareScreen;
    public Image     PlayCricketButton;
    /// <summary>
    /// Holds the two looping cheer sources. Slot 0 starts on enable and slot 1 two seconds later;
    /// StopCheering releases and clears both together.
    /// </summary>
    AudioSource[] cheerAudio = new AudioSource[2];
    public CanvasGroup MainPanel, SharePanel;
    public Text TitleText;
    /// <summary>
    /// Result line kept for the share caption.
    /// </summary>
    string shareText;

    public event Action SelectContinue;
    public event Action SelectViewScoreCard;

    public void ChangeButtonColour()
    {
        // PingPong over Time.time moves the blend factor from 0 to 1 and back every two seconds,
        // so the colour fades between dark and brighter green at roughly half alpha.
        PlayCricketButton.color = Color32.Lerp(new Color32(16, 64, 0, 127), new Color32(35, 140, 0, 127), Mathf.PingPong(Time.time, 1.0f));
    }

    public void Update() {
        ChangeButtonColour();
    }
    public override void Enable()
    {
        base.Enable();
        
        ScreenManager.Instance.ScreenBackground.Disable();
        
        AtlasManager atlasManager = AtlasManager.Instance;
        // Team logos are sprites in an atlas looked up by hashed name.
        Atlas atlasTeamLogos      = atlasManager.Atlases["AtlasTeamLogos".ToHash()];

        // Match data is read from the gameplay scene rather than the profile, so this screen
        // expects SceneGameplay to be the current scene.
        SceneGameplay sceneGameplay = SceneManager.Instance.CurrentScene as SceneGameplay;
        MatchData     matchData     = sceneGameplay.matchData;
        TeamData      firstTeam     = matchData.TeamBattingFirst;
        TeamData      secondTeam    = matchData.GetOtherTeam(firstTeam);
        int           firstTeamIndex= firstTeam.TeamIndex;
        int           secondTeamIndex=secondTeam.TeamIndex;
        string        firstTeamName = (PlayerDatabase.TeamNames[firstTeamIndex]).ToUpper();
        string        secondTeamName= (PlayerDatabase.TeamNames[secondTeamIndex]).ToUpper();

        this.TeamABackground.color = PlayerDatabase.TeamColors[firstTeamIndex];
        this.TeamAText.text     = firstTeamName;
        this.TeamAOvers.text    = ScreenInningsEnd.GetOversText(firstTeam.ValidBallsFaced);
        // An all-out side shows runs only; any other side shows wickets/runs, the same format as
        // the innings-end screen.
        if (firstTeam.Wickets == 10)
        {
            this.TeamAScore.text= firstTeam.Score.ToString();
        }
        else
        {
            this.TeamAScore.text= string.Format("{0}/{1}", firstTeam.Wickets, firstTeam.Score);
        }

        this.TeamBBackground.color = PlayerDatabase.TeamColors[secondTeamIndex];
        this.TeamBText.text     = secondTeamName;
        this.TeamBOvers.text    = ScreenInningsEnd.GetOversText(secondTeam.ValidBallsFaced);
        if (secondTeam.Wickets == 10)
        {
            this.TeamBScore.text= secondTeam.Score.ToString();
        }
        else
        {
            this.TeamBScore.text= string.Format("{0}/{1}", secondTeam.Wickets, secondTeam.Score);
        }

        // Equal main scores are decided on super over runs. If the super over is also tied, the
        // title is left empty and the logo sprite is not changed.
        if (firstTeam.Score == secondTeam.Score)
        {
            // BOTH THE SAME - DRAW
            if (secondTeam.Score == firstTeam.Score)
            {
                if (firstTeam.SuperOver.Score > secondTeam.SuperOver.Score)
                {
                    this.WinnerLogo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFull[firstTeam.TeamIndex]);
                    // The margin is in runs; for example, super over scores of 15 and 9 give WIN
                    // SUPER OVER BY 6 RUNS.
                    int runsWon            = firstTeam.SuperOver.Score - secondTeam.SuperOver.Score;
                    if (runsWon == 1)
                    {
                        this.TitleText.text = string.Format("{0} WIN SUPER OVER BY {1} RUN", firstTeamName, runsWon);
                    }
                    else
                    {
                        this.TitleText.text = string.Format("{0} WIN SUPER OVER BY {1} RUNS", firstTeamName, runsWon);
                    }
                }
                else if (secondTeam.SuperOver.Score > firstTeam.SuperOver.Score)
                {
                    this.WinnerLogo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFull[secondTeam.TeamIndex]);
                    int runsWon = secondTeam.SuperOver.Score - firstTeam.SuperOver.Score;
                    if (runsWon == 1)
                    {
                        this.TitleText.text = string.Format("{0} WIN SUPER OVER BY {1} RUN", secondTeamName, runsWon);
                    }
                    else
                    {
                        this.TitleText.text = string.Format("{0} WIN SUPER OVER BY {1} RUNS", secondTeamName, runsWon);
                    }
                }
                else
                {
                    this.TitleText.text = string.Empty;
                }
            }
        }
        else
        {
            // When the side batting first wins, the chase fell short, so the margin is in runs:
            // 160 against 145 gives BY 15 RUNS.
            if (firstTeam.Score > secondTeam.Score)
            {
                this.WinnerLogo.sprite  = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFull[firstTeam.TeamIndex]);
                int runsWon             = firstTeam.Score - secondTeam.Score;
                if (runsWon == 1)
                {
                    this.TitleText.text = string.Format("{0} WIN BY {1} RUN", firstTeamName, runsWon);
                }
                else
                {
                    this.TitleText.text = string.Format("{0} WIN BY {1} RUNS", firstTeamName, runsWon);
                }
            }
            else if (secondTeam.Score > firstTeam.Score)
            {
                this.WinnerLogo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashesFull[secondTeam.TeamIndex]);
                // The chasing side's margin is wickets in hand, 10 minus wickets lost, so 3 down
                // gives BY 7 WICKETS.
                int wicketsRemaining   = 10 - secondTeam.Wickets;
                if (wicketsRemaining == 1)
                {
                    this.TitleText.text = string.Format("{0} WIN BY {1} WICKET", secondTeamName, wicketsRemaining);
                }
                else
                {
                    this.TitleText.text = string.Format("{0} WIN BY {1} WICKETS", secondTeamName, wicketsRemaining);
                }
            }
            else
            {
                this.TitleText.text = string.Empty;
            }
        }


        // The share panel copies the logo and title so the shared view shows the result. The main
        // panel starts visible and the share panel hidden.
        WinnerLogoShareScreen.sprite = WinnerLogo.sprite;
        WinnerTextShareScreen.text  = TitleText.text;
        MainPanel.alpha = 1;
        SharePanel.alpha = 0;
        shareText = TitleText.text;

    // Music starts only when no track is already playing. Its handle is stored on GameManager, and
    // StopCheering does not release it.
    if(GameManager.Instance.musicTrack == null)
GameManager.Instance.musicTrack = AudioManager.Instance.PlaySoundLooping("mus_angie_edit", "Music"); 
cheerAudio[0] = AudioManager.Instance.PlaySoundLooping("sfx_crowd_cheer_01", "SFX"); 
// The second cheer is delayed two seconds through Invoke. StopCheering cancels it if it has not
// yet fired.
Invoke("PlayCheer", 2);
	}

	public void PlayCheer(){
		cheerAudio[1] = AudioManager.Instance.PlaySoundLooping("sfx_crowd_cheer_03", "SFX");	
	}
	/// <summary>
	/// Releases both cheer sources if an AudioManager still exists, then clears the slots and
	/// cancels any pending PlayCheer so a new loop cannot start afterwards.
	/// </summary>
	public void StopCheering(){
		AudioManager audioManager = AudioManager.Instance;

		if (audioManager != null) {
			
			audioManager.ReleaseSound (cheerAudio[0]);
			audioManager.ReleaseSound (cheerAudio[1]);
		}
		cheerAudio[0] = null;
		cheerAudio[1] = null;
	CancelInvoke("PlayCheer");
	}
/// <summary>
/// Stops the cheers when the screen object is destroyed, before the base cleanup runs.
/// </summary>
protected override void OnDestroy(){
		StopCheering();
		base.OnDestroy();
}
    public void ButtonContinue_OnClick()
    {
    StopCheering();
        if (this.SelectContinue != null)
        {
            this.SelectContinue();
        }
    }

    public void ButtonViewScoreCard_OnClick()
    {
    StopCheering();
        if (this.SelectViewScoreCard != null)
        {
            this.SelectViewScoreCard();
        }
    }
    public void ButtonSelectPlayCricket_OnClick()
    {
    StopCheering();
    Application.OpenURL("http://clubs.example/club-finder");
        // Records a design analytics event for the button press.
        GameAnalytics.NewDesignEvent("ClickPlayCricketButton");
    }
    public void ShareScreenshot()
    {
        StopCheering();
        NativeShare nativeShare = GetComponent<NativeShare>();
        // The caption is the result line followed by fixed hashtags.
        string text = shareText + " #BigBash2016 #BBL06 #WBBL02 #ZaldeVex";
        // The panels are swapped before sharing so the captured screen shows the share layout.
        // RevertPanels is passed as the callback to restore the main view.
        MainPanel.alpha = 0;
        SharePanel.alpha = 1;
        nativeShare.ShareScreenshotWithText(text, RevertPanels);
        GameAnalytics.NewDesignEvent("Share:MatchComplete");
    }
    public void RevertPanels()
    {
        MainPanel.alpha = 1;
        SharePanel.alpha = 0;
    }
}
