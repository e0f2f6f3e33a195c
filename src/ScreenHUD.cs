/*
 * Drives the in-match cricket HUD: the score strip, the two batsmen at the crease, the bowler's
 * figures, the over count, the target or run rate, the last six deliveries, a field radar, a swipe
 * power bar, slide-in sidebars and queued full-screen text wipes. Load builds the fourteen radar
 * dots once, and Enable recolours them and sets which banners show for the current match.
 * ScreenUpdate then moves the dots and resizes the power bar every frame. PreDeliveryReset
 * refreshes every panel before a ball. Each public Show method starts a coroutine that animates
 * and then invokes the caller's completion callback, and QueueTransition only stores text wipes
 * that PlayTransition later plays one per call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Overrides Load, Enable and ScreenUpdate, and each override calls the base version before its own
/// work.
/// </summary>
public class ScreenHUD : Screen
{
	/// <summary>
	/// One queued full-screen wipe: the background colour (darkened to 60% when played), the text,
	/// the text colour and the uniform text scale.
	/// </summary>
	public class Transition
	{
		public Color color;
		public string text;
		public Color textColor;
		public float scale;

		public Transition(Color c, string t, Color tc, float s)
		{
			color = c;
			text = t;
			textColor = tc;
			scale = s;
		}
	}

	/// <summary>
	/// Raised by ButtonPause_OnClick; with no subscribers a click does nothing.
	/// </summary>
	public event System.Action SelectPause;
	/// <summary>
	/// PlayTransition sets this to true and resets TransitionStartFadeOut to false; this class
	/// never sets either back, and never reads or writes TransitionPause.
	/// </summary>
	public bool PlayingTransition { get; set; }
	public bool TransitionStartFadeOut { get; set; }
	public bool TransitionPause { get; set; }

	public Text BattingTeamScore;
	public Image BattingTeamLogo;
	/// <summary>
	/// Entries 0 and 1 line up with BatsmanAtCrease[0] and [1] in UpdateScore, and StrikerIndicator
	/// is aligned to one of these rows.
	/// </summary>
	public Text[] BatsmanNames;
	public Text[] BatsmanScores;
	public Text Overs;
	public Text Runs;
	public Animator AnimatorRuns;
	/// <summary>
	/// Six slots, one per legal ball of an over, filled by UpdateDeliveryData.
	/// </summary>
	public Text[] Deliveries;
	public Image TeamBackground;
	public CanvasGroup BattingIcon;
	public CanvasGroup BowlingIcon;
	public CanvasGroup DropDownCanvasGroup;
	public CanvasGroup SideBarCanvasGroup;
	public CanvasGroup FreeHitCanvasGroup;
	public CanvasGroup PowerplayCanvasGroup;
	public CanvasGroup SuperOverCanvasGroup;
	public CanvasGroup SideBarInContentCanvasGroup;
	public CanvasGroup SideBarOutContentCanvasGroup;
	public CanvasGroup TargetCanvasGroup;
	public CanvasGroup BowlerHudCanvasGroup;
	/// <summary>
	/// InContentLabels is indexed by the InContent enum and OutContentLabels by OutContent, so the
	/// array order in the scene must match the enum order.
	/// </summary>
	public Text[] InContentLabels;
	public Text[] OutContentLabels;

	public Transform StrikerIndicator;

	public Image FieldRadar;
	public GameObject FieldRadarDotPrefab;
	public CanvasGroup PowerBarCanvasGroup;
	public Text Target;
	public Text PowerplayText;

	/// <summary>
	/// Foreground height at a swipe value of 1 (240 + 62 = 302); PowerBarCodeHeight is the extra
	/// background height per unit of code bonus in ShowPowerBar.
	/// </summary>
	public const float PowerBarHeight = 240.0f + 62.0f;
	public const float PowerBarCodeHeight = 240.0f;
	public RectTransform PowerBarParent;
	public RectTransform PowerBarBackground;
	public RectTransform PowerBarForeground;

	/// <summary>
	/// Tint for the out-sidebar score when the dismissed batsman has a golden duck.
	/// </summary>
	public static readonly Color GoldenDuckColor = new Color(1.0f, 0.9f, 0.0f);

	public Text BowlerDataName;
	public Text BowlerDataStats;

	public Animator TransitionAnimator;
	public Animator TransitionBallAnimator;
	public Image TransitionWipe1;
	public Text TransitionText;

	/// <summary>
	/// FIFO of pending wipes; QueueTransition adds to it and PlayTransition removes one per call.
	/// </summary>
	public Queue<Transition> TransitionQueue = new Queue<Transition>();

	private enum InContent
	{
		InLabel,
		FirstName,
		LastName,
		TypeLabel
	}

	private enum OutContent
	{
		BatsmanName,
		Score,
		Caught,
		Bowled,
		Fours,
		Sixes,
		BallsFaced
	}

	/// <summary>
	/// HideCurrentDistance moves currentDistance into bestDistance when it is larger, then zeroes
	/// it.
	/// </summary>
	int currentDistance = 0;
	int bestDistance = 0;

	Coroutine bowlingHUDTransitionCoroutine = null;

	Atlas atlasTeamLogos;
	/// <summary>
	/// Fourteen dots: indices 0–10 are fielders, 11–12 the two batsmen and 13 the ball, a split
	/// that Enable and UpdateFieldRadar both rely on.
	/// </summary>
	private Image[] fieldRadarDots;

	/// <summary>
	/// UpdatePowerBar reads only desiredPowerBarLerp; ResetSwipeSpeed zeroes all three.
	/// </summary>
	private float currentPowerBarLerp;
	private float desiredPowerBarLerp;
	private float powerBarLerpVelocity;

	/// <summary>
	/// Cached in Load and re-read in Enable, so the HUD follows whichever match is current when the
	/// screen is enabled.
	/// </summary>
	MatchData matchData;

	ProfileManager profileManager;
	Profile profile;
	
	/// <summary>
	/// Must run before Enable, ScreenUpdate or PreDeliveryReset, because they use profile,
	/// matchData, atlasTeamLogos and fieldRadarDots, which are all set here.
	/// </summary>
	protected override void Load()
	{
		base.Load();

		SetBestDistance(0);

		profileManager = ProfileManager.Instance;
		profile = profileManager.Profile;
		matchData = profile.GetCurrentMatchData();

		currentDistance = 0;

		// Sidebars, bowler panel and drop-down start hidden; the Show methods and PreDeliveryReset
		// make them visible later.
		SideBarCanvasGroup.alpha = 0;
		SideBarInContentCanvasGroup.alpha = 0;
		SideBarOutContentCanvasGroup.alpha = 0;
		BowlerHudCanvasGroup.alpha = 0;
		DropDownCanvasGroup.alpha = 0;

		atlasTeamLogos = AtlasManager.Instance.Atlases[StringExtensions.ToHash("AtlasTeamLogos", true)];

		fieldRadarDots = new Image[14];

		for (int i = 0; i < 14; i++)
		{
			GameObject dotObj = GameObject.Instantiate(FieldRadarDotPrefab);
			RectTransform rect = dotObj.transform as RectTransform;
			// worldPositionStays is false, so each dot keeps its prefab local layout relative to
			// the radar image.
			rect.SetParent(FieldRadar.transform, false);
			// The last dot is the ball, drawn at half size.
			if (i == 13)
			{
				rect.localScale = Vector3.one * 0.5f;
			}
			Image image = dotObj.GetComponent<Image>();
			fieldRadarDots[i] = image;
		}
	}

	/// <summary>
	/// Runs on each enable to pick up the current match and reset banner visibility and dot
	/// colours.
	/// </summary>
	public override void Enable()
	{
		base.Enable();

		matchData = profile.GetCurrentMatchData();

		// Outside a super over the target line always shows; in a super over it shows only while
		// the batting team is the one that batted first.
		TargetCanvasGroup.alpha = 0;
		if(matchData.SuperOver)
		{
			SuperOverCanvasGroup.alpha = 1;
			if(matchData.BattingTeamIndex == matchData.TeamBattingFirstIndex)
			{
				TargetCanvasGroup.alpha = 1;
			}
			else
			{
				TargetCanvasGroup.alpha = 0;
			}
		}
		else
		{
			TargetCanvasGroup.alpha = 1;
			SuperOverCanvasGroup.alpha = 0;
		}

		// Update dot colours
		for (int d = 0; d < fieldRadarDots.Length; d++)
		{
			Image dotImage = fieldRadarDots[d];
			if (d < 11)
			{
				dotImage.color = PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex];
			}
			else if (d < 13)
			{
				dotImage.color = PlayerDatabase.TeamColors[matchData.BattingTeam.TeamIndex];
			}
			else
			{
				dotImage.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Per-frame refresh of dot positions and power bar height.
	/// </summary>
	public override void ScreenUpdate()
	{
		base.ScreenUpdate();

		UpdateFieldRadar();
		UpdatePowerBar();
	}

	/// <summary>
	/// Height tracks the latest swipe value directly; for example 0.5 gives 302 × 0.5 = 151, and
	/// the width is left unchanged.
	/// </summary>
	private void UpdatePowerBar()
	{
		var barSizeDelta = PowerBarForeground.sizeDelta;
		float height = PowerBarHeight * desiredPowerBarLerp;
		PowerBarForeground.sizeDelta = new Vector2(barSizeDelta.x, height);
	}
	
	private void UpdateFieldRadar()
	{
		// Returns early outside the gameplay scene, so the radar is only updated when fielders,
		// batters and a ball exist.
		SceneGameplay sceneGameplay = SceneManager.Instance.CurrentScene as SceneGameplay;
		if (sceneGameplay == null)
		{
			return;
		}

		Fielders fielders = sceneGameplay.Fielders;
		Batters batters = sceneGameplay.Batters;

		for (int d = 0; d < fieldRadarDots.Length; d++)
		{
			Vector3 worldPosition;
			if (d < 11)
			{
				Fielder f = fielders.fielders[d];
				//Note: using animator position, but could use MillionthVector and multiply by VerticalScale
				worldPosition = f.Animator.transform.position;	
			}
			else if (d < 13)
			{
				int batsmanIndex = d - 11;
				Batsman b = batters.Batsmen[batsmanIndex];
				//Note: using animator position, but could use MillionthVector and multiply by VerticalScale
				worldPosition = b.Animator.transform.position;
			}
			else
			{
				// The ball dot uses the ball's Position[1] rather than a transform.
				worldPosition = sceneGameplay.Ball.Position[1];
			}

			fieldRadarDots[d].transform.localPosition = WorldToRadarPosition(worldPosition);
		}
	}

	/// <summary>
	/// Maps a world point into field-orientation space, divides x and z by StadiumDimensions,
	/// negates both and scales by the radar size. For example, a local x of StadiumDimensions.x / 2
	/// gives -0.5, then -0.5 × radar width. It assumes the current scene is SceneGameplay, which
	/// UpdateFieldRadar checks before calling it.
	/// </summary>
	private Vector3 WorldToRadarPosition(Vector3 worldPosition)
	{
		SceneManager sceneManager = SceneManager.Instance;
		SceneGameplay sceneGameplay = sceneManager.CurrentScene as SceneGameplay;

		Transform fieldTransform = sceneGameplay.FieldOrientation.transform;
		Vector3 localPosition = fieldTransform.worldToLocalMatrix.MultiplyPoint(worldPosition);

		Vector2 radarLocalPos = new Vector2(-localPosition.x / SceneGameplay.StadiumDimensions.x, -localPosition.z / SceneGameplay.StadiumDimensions.y);

		RectTransform radarTransform = FieldRadar.transform as RectTransform;
		Vector2 radarSize = radarTransform.sizeDelta;
		Vector2 radarPosition = Vector2.Scale(radarLocalPos, radarSize);

		return radarPosition;
	}

	public void ButtonPause_OnClick()
	{
		if (SelectPause != null)
		{
			SelectPause();
		}
	}

	public void UpdateCurrentDistance(int distance)
	{
		currentDistance = distance;
	}
	
	/// <summary>
	/// Sizes the background from the batting or bowling code bonus total. 0.05 × 20 is 1, so height
	/// = 302 + 240 × multiplier; a multiplier of 0.5 gives 422 and a parent height of 80 + 422 + 20
	/// = 522. It then fades the bar in from 0 to 1 over 0.25 seconds.
	/// </summary>
	public void ShowPowerBar()
	{
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
		MatchData matchData = profile.GetCurrentMatchData();

		var barSizeDelta = PowerBarBackground.sizeDelta;
		float codeMultiplier = profile.Codes.GetBonusTypeTotal(matchData.HumanBatting ? Codes.CodeType.Batting : Codes.CodeType.Bowling, false);
		float height = PowerBarHeight + (PowerBarCodeHeight * 0.05f * codeMultiplier * 20.0f);
		PowerBarBackground.sizeDelta = new Vector2(barSizeDelta.x, height);
		PowerBarParent.sizeDelta = new Vector2(barSizeDelta.x, 80.0f + height + 20.0f);

		TransitionManager.StartTransition((alpha) =>
		{
			PowerBarCanvasGroup.alpha = (float)alpha;
		},
		new object[] {0.0f, 1.0f},
		0.25f,
		TransitionManager.TransitionSmooth);
	}

	/// <summary>
	/// Hides at once, with no fade.
	/// </summary>
	public void HidePowerBar()
	{
		PowerBarCanvasGroup.alpha = 0;
	}

	/// <summary>
	/// Called by PreDeliveryReset before UpdatePowerBar, so each delivery starts with an empty
	/// foreground.
	/// </summary>
	public void ResetSwipeSpeed()
	{
		desiredPowerBarLerp = 0.0f;
		currentPowerBarLerp = 0.0f;
		powerBarLerpVelocity = 0.0f;
	}

	/// <summary>
	/// A value of 1 fills PowerBarHeight; nothing here clamps it, so larger values draw past that
	/// height.
	/// </summary>
	public void UpdateSwipeSpeed(float normalizedSwipeSpeed)
	{
		desiredPowerBarLerp = normalizedSwipeSpeed;
	}

	/// <summary>
	/// Fills the bowler, batsmen, team score, over and target text, using super-over figures when
	/// matchData.SuperOver is set. When PlayerIndexFacingBatsman is negative, only the bowler panel
	/// is updated and the rest keeps its previous text.
	/// </summary>
	public void UpdateScore()
	{
		TeamData battingTeam = matchData.BattingTeam;
		TeamData bowlingTeam = matchData.BowlingTeam;
		PlayerData bowlerData = bowlingTeam.Players[bowlingTeam.PlayerIndexBowler];

		BowlerDataName.text = bowlingTeam.GetShortPlayerName(bowlingTeam.PlayerIndexBowler).ToUpper();
		
		if (matchData.SuperOver)
		{
			BowlerDataStats.text = " ";
		}		
		else
		{
			// Bowler figures are shown as wickets/runs conceded.
			BowlerDataStats.text = string.Format("{0}/{1}", bowlerData.Wickets, bowlerData.RunsScoredOff);
		}
		
		if (battingTeam.PlayerIndexFacingBatsman >= 0)
		{
			PlayerData[] batsmanPair = new PlayerData[] { battingTeam.Players[battingTeam.BatsmanAtCrease[0]], battingTeam.Players[battingTeam.BatsmanAtCrease[1]] };

			for (int i = 0; i < batsmanPair.Length; ++i)
			{
				PlayerData batsman = batsmanPair[i];
				
				BatsmanNames[i].text = battingTeam.GetShortPlayerName(batsman.PlayerIndex).ToUpper();
				
				if (matchData.SuperOver)
				{
					BatsmanScores[i].text = string.Format("{0}", batsman.ScoreSuperOver);
				}
				else
				{
					BatsmanScores[i].text = string.Format("{0}", batsman.Score);
				}
			}

			int score;
			int wickets;
			int ballsBowled;

			if (matchData.SuperOver)
			{
				score = battingTeam.SuperOver.Score;
				wickets = battingTeam.SuperOver.Wickets;
				ballsBowled = bowlingTeam.SuperOver.ValidBallsDeliveredThisOver;
			}
			else
			{
				score = battingTeam.Score;
				wickets = battingTeam.Wickets;
				ballsBowled = bowlingTeam.ValidBallsDelivered;
			}

			BattingTeamLogo.sprite = atlasTeamLogos.GetSprite(PlayerDatabase.TeamLogoHashes[battingTeam.TeamIndex]);
			TeamBackground.color = PlayerDatabase.TeamColors[battingTeam.TeamIndex];
			// Wickets come first, for example "2/45".
			BattingTeamScore.text = string.Format("{0}/{1}", wickets, score);

			if(matchData.SuperOver)
			{
				// In a super over this shows the next ball number, so 0 balls bowled shows "BALL
				// 1".
				Overs.text = string.Format("BALL {0}", ballsBowled + 1);
			}
			else
			{
				// Whole overs and leftover balls; 45 balls gives "OVER 7.3".
				Overs.text = string.Format("OVER {0}.{1}", ballsBowled / 6, ballsBowled % 6);
			}

		

			BattingIcon.alpha = matchData.HumanBatting ? 1 : 0;
			BowlingIcon.alpha = matchData.HumanBatting ? 0 : 1;

			if (matchData.SuperOver)
			{
				if (matchData.BattingTeamIndex == matchData.TeamBattingFirstIndex)
				{
					// For example, if TeamBattingSecond has 2 super-over balls, ballsRemaining is
					// 4. The required figure is TeamBattingSecond score minus TeamBattingFirst
					// score plus 1, so 10 and 4 give "REQ 7 FROM 4 BALLS".
					int ballsRemaining=  6 - matchData.TeamBattingSecond.SuperOver.ValidBallsDeliveredThisOver;

					// "BALLS" is used only when more than one ball remains; 1 or fewer gets the
					// singular.
					if(ballsRemaining > 1)
					{
						Target.text = string.Format("REQ {0} FROM {1} BALLS", matchData.TeamBattingSecond.SuperOver.Score - matchData.TeamBattingFirst.SuperOver.Score + 1, ballsRemaining);

					}
					else
					{
						Target.text = string.Format("REQ {0} FROM {1} BALL", matchData.TeamBattingSecond.SuperOver.Score - matchData.TeamBattingFirst.SuperOver.Score + 1, ballsRemaining);
					}
				}
				else
				{
					// Runs per six balls: 30 runs off 20 balls gives 6 × 1.5 = "9.00". With no
					// balls the rate stays 0.00 and no division happens.
					float runRate = 0.0f;
					if (matchData.BowlingTeam.ValidBallsDelivered > 0)
					{
						runRate = 6.0f * ((float)matchData.BattingTeam.Score / matchData.BowlingTeam.ValidBallsDelivered);
					}
					
					Target.text = string.Format("RUN RATE: \t{0}", runRate.ToString("F2"));
				}
			}
			else
			{
				if (matchData.BattingTeamIndex != matchData.TeamBattingFirstIndex)	//Batting second, show required runs
				{
					// For example, 5 overs chosen and 17 balls to TeamBattingFirst leaves 30 − 17
					// = 13. The required figure is first score minus second score plus 1, so 50
					// and 38 give "REQ 13 FROM 13 BALLS".
					int ballsRemaining = ((matchData.MaxOversChosen * 6) - matchData.TeamBattingFirst.ValidBallsDelivered);

					if(ballsRemaining > 1)
					{
						Target.text = string.Format("REQ {0} FROM {1} BALLS", matchData.TeamBattingFirst.Score - matchData.TeamBattingSecond.Score + 1, ballsRemaining);
					}
					else
					{
						Target.text = string.Format("REQ {0} FROM {1} BALL", matchData.TeamBattingFirst.Score - matchData.TeamBattingSecond.Score + 1, ballsRemaining);
					}
				}
				else//Batting first
				{
					float runRate = 0.0f;
					if (matchData.BowlingTeam.ValidBallsDelivered > 0)
					{
						runRate = 6.0f * ((float)matchData.BattingTeam.Score / matchData.BowlingTeam.ValidBallsDelivered);
					}
					
					Target.text = string.Format("RUN RATE: \t{0}", runRate.ToString("F2"));
				}
			}
		}
	}

	public void ShowWide(System.Action showScoreComplete = null)
	{
		StartCoroutine(ShowWideCoroutine(showScoreComplete));
	}

	/// <summary>
	/// Queues a "WIDE!" wipe in the batting team's colour at scale 2, then waits one second before
	/// the callback. The wipe only appears once PlayTransition is called.
	/// </summary>
	private IEnumerator ShowWideCoroutine(System.Action showScoreComplete)
	{
		QueueTransition("WIDE!", 2.0f, PlayerDatabase.TeamColors[matchData.BattingTeam.TeamIndex], Color.white);
		yield return new WaitForSeconds(1.0f);

		if (showScoreComplete != null)
		{
			showScoreComplete();
		}
	}
	
	public void ShowDotBall(System.Action showScoreComplete = null)
	{
		StartCoroutine(ShowDotBallCoroutine(showScoreComplete));
	}
	
	/// <summary>
	/// A dot ball only delays the callback by one second.
	/// </summary>
	private IEnumerator ShowDotBallCoroutine(System.Action showScoreComplete)
	{
		yield return new WaitForSeconds(1.0f);
		if (showScoreComplete != null)
		{
			showScoreComplete();
		}
	}
	
	public void ShowNoBall(System.Action showScoreComplete = null)
	{
		StartCoroutine(ShowNoBallCoroutine(showScoreComplete));
	}
	
	/// <summary>
	/// A no ball delays the callback by a single frame.
	/// </summary>
	private IEnumerator ShowNoBallCoroutine(System.Action showScoreComplete)
	{
		yield return null;
		if (showScoreComplete != null)
		{
			showScoreComplete();
		}

		yield break;
	}
	
	public void ShowBattingScore(int amount, int majorScore, System.Action showScoreComplete = null)
	{
		StartCoroutine(ShowBattingScoreCoroutine(amount, majorScore, showScoreComplete));
	}

	/// <summary>
	/// Scores under 4 appear after 0.5 seconds on the Runs label with the "Show" animation and
	/// applause at half volume, then hold for 2 seconds; 0 is shown this way too. Scores of 4 or
	/// more wait 1 second and queue a scale-3 wipe. A positive majorScore queues a second wipe
	/// behind it, and the callback runs on every path.
	/// </summary>
	private IEnumerator ShowBattingScoreCoroutine(int amount, int majorScore, System.Action showScoreComplete)
	{
		if (amount < 4)
		{
			yield return new WaitForSeconds(0.5f);
			Runs.text = amount.ToString();
			AnimatorRuns.Play("Show");
			AudioManager.Instance.AudioAdjustVolume(AudioManager.Instance.PlaySound("sfx_crowd_applause_01", "SFX"), 0.5f);
			yield return new WaitForSeconds(2.0f);
		}

		if (amount > 3)
		{
			yield return new WaitForSeconds(1.0f);
			QueueTransition(amount.ToString(), 3.0f, PlayerDatabase.TeamColors[matchData.BattingTeam.TeamIndex], Color.white);
		}

		if (majorScore > 0)
		{
			QueueTransition(majorScore.ToString(), 3.0f, PlayerDatabase.TeamColors[matchData.BattingTeam.TeamIndex], Color.white);
		}

		if (showScoreComplete != null)
		{
			showScoreComplete();
		}

		yield return null;
	}

	/// <summary>
	/// Slides the sidebar's anchored x from 0 to its own width over 0.2 seconds. It returns the
	/// Coroutine so callers can yield until the slide ends.
	/// </summary>
	private Coroutine ShowSidebar()
	{
		SideBarCanvasGroup.alpha = 1.0f;
		RectTransform sideBarTransform = SideBarCanvasGroup.transform as RectTransform;
		var sideBarPosition = sideBarTransform.anchoredPosition;

		return TransitionManager.StartTransition((anchoredPosition) =>
		{
			sideBarTransform.anchoredPosition = (Vector2)anchoredPosition;
		},
		new object[] {
			new Vector2(0, sideBarPosition.y),
			new Vector2(sideBarTransform.sizeDelta.x, sideBarPosition.y) },
			// Width
		0.2f,
		TransitionManager.TransitionSmooth);
	}

	/// <summary>
	/// Slides back from the sidebar's width to 0. The completion delegate hides the group and then
	/// calls hideComplete. The this == null test uses Unity's overloaded equality, so it is true
	/// once the HUD object is destroyed, and the delegate then does nothing.
	/// </summary>
	private Coroutine HideSidebar(System.Action hideComplete = null)
	{
		RectTransform sideBarTransform = SideBarCanvasGroup.transform as RectTransform;
		var sideBarPosition = sideBarTransform.anchoredPosition;

		return TransitionManager.StartTransition((anchoredPosition) =>
		{
			sideBarTransform.anchoredPosition = (Vector2)anchoredPosition;
		},
		new object[] {
			new Vector2(sideBarTransform.sizeDelta.x, sideBarPosition.y),
			new Vector2(0, sideBarPosition.y) },
			// Width
		0.2f,
		TransitionManager.TransitionSmooth, 1, 0f,
		delegate()
		{
			if(this == null)
			{
				return;
			}

			SideBarCanvasGroup.alpha = 0.0f;

			if (hideComplete != null)
			{
				hideComplete();
			}
		});
	}

	/// <summary>
	/// Fills the in-sidebar labels as "NEW BATSMAN", the upper-cased first and last name, and
	/// "&lt;hand&gt; HAND BAT".
	/// </summary>
	private void UpdateNewBatsmanData()
	{
		TeamData battingTeam = matchData.BattingTeam;
		int newBatsmanIndex = matchData.BattingTeam.NewestBatsmansPlayerIndex;
		string[] data = battingTeam.GetPlayerFirstAndLastName(newBatsmanIndex);

		InContentLabels[(int)InContent.InLabel].text = "NEW BATSMAN";
		InContentLabels[(int)InContent.FirstName].text = data[0].ToUpper();
		InContentLabels[(int)InContent.LastName].text = data[1].ToUpper();
		InContentLabels[(int)InContent.TypeLabel].text = string.Format("{0} HAND BAT", battingTeam.GetBattingHand(newBatsmanIndex).ToString().ToUpper());
	}

	private void UpdateNewBowlerData()
	{
		TeamData teamData = matchData.BowlingTeam;
		PlayerData playerData = teamData.BowlerPlayerData;
		PlayerDatabase.Team.Player playerDBData = teamData.GetDatabasePlayer(playerData.PlayerIndex);
		string[] data = teamData.GetPlayerFirstAndLastName(playerData.PlayerIndex);

		// Any bowling type other than Spin is labelled PACE.
		string bowlType = playerDBData.BowlingType == BowlingType.Spin ? "SPIN" : "PACE";

		InContentLabels[(int)InContent.InLabel].text = "BOWLER";
		InContentLabels[(int)InContent.FirstName].text = data[0].ToUpper();
		InContentLabels[(int)InContent.LastName].text = data[1].ToUpper();
		InContentLabels[(int)InContent.TypeLabel].text = string.Format("{0} HAND {1}", teamData.GetBowlingHand(playerData.PlayerIndex).ToString().ToUpper(), bowlType);
	}

	/// <summary>
	/// Fills the out sidebar for the last wicket, using super-over figures when matchData.SuperOver
	/// is set.
	/// </summary>
	private void UpdateBatsmanOutData()
	{
		TeamData battingTeam = matchData.BattingTeam;
		TeamData bowlingTeam = matchData.BowlingTeam;
		PlayerData outBatsmanPlayerData = battingTeam.Players[battingTeam.LastWicketPlayerIndex];
		int caughtByPlayerIndex = battingTeam.LastWicketCaughtBy;

		if (matchData.SuperOver)
		{
			if (outBatsmanPlayerData.GoldenDuckSuperOver)
			{
				OutContentLabels[(int)OutContent.Score].color = GoldenDuckColor;
			}
			else
			{
				OutContentLabels[(int)OutContent.Score].color = Color.white;
			}

			// A score of zero is shown as the literal character instead of "0".
			OutContentLabels[(int)OutContent.Score].text = outBatsmanPlayerData.ScoreSuperOver != 0 ? outBatsmanPlayerData.ScoreSuperOver.ToString() : "¶";
		}
		else
		{
			if (outBatsmanPlayerData.GoldenDuck)
			{
				OutContentLabels[(int)OutContent.Score].color = GoldenDuckColor;
			}
			else
			{
				OutContentLabels[(int)OutContent.Score].color = Color.white;
			}

			OutContentLabels[(int)OutContent.Score].text = outBatsmanPlayerData.Score != 0 ? outBatsmanPlayerData.Score.ToString() : "¶";
		}


		// The catcher line appears only when a catcher is recorded (index 0 or more) and differs
		// from the bowler; a catch by the bowler is shown on the next line as c&b.
		OutContentLabels[(int)OutContent.Caught].text = ((caughtByPlayerIndex >= 0) && (caughtByPlayerIndex != battingTeam.LastWicketBowledBy)) ? "c. " + bowlingTeam.GetShortPlayerName(caughtByPlayerIndex).ToUpper() : string.Empty;
		// Order of precedence: LBW first, then caught and bowled, otherwise "b.".
		if (outBatsmanPlayerData.OutLBW)
		{
			OutContentLabels[(int)OutContent.Bowled].text = "lbw. " + bowlingTeam.GetShortPlayerName(battingTeam.LastWicketBowledBy).ToUpper();
		}
		else if (caughtByPlayerIndex == battingTeam.LastWicketBowledBy)
		{
			OutContentLabels[(int)OutContent.Bowled].text = "c&b. " + bowlingTeam.GetShortPlayerName(battingTeam.LastWicketBowledBy).ToUpper();
		}
		else
		{
			OutContentLabels[(int)OutContent.Bowled].text = "b. " + bowlingTeam.GetShortPlayerName(battingTeam.LastWicketBowledBy).ToUpper();
		}

		OutContentLabels[(int)OutContent.BatsmanName].text = battingTeam.GetShortPlayerName(outBatsmanPlayerData.PlayerIndex).ToUpper();

		OutContentLabels[(int)OutContent.Fours].text = matchData.SuperOver ? outBatsmanPlayerData.FoursInSuperOver.ToString() : outBatsmanPlayerData.Fours.ToString();
		OutContentLabels[(int)OutContent.Sixes].text = matchData.SuperOver ? outBatsmanPlayerData.SixesInSuperOver.ToString() : outBatsmanPlayerData.Sixes.ToString();
		// Balls faced are wrapped in parentheses, for example "(12)".
		OutContentLabels[(int)OutContent.BallsFaced].text = matchData.SuperOver ? '(' + outBatsmanPlayerData.BallsFacedSuperOver.ToString() + ')' : '(' + outBatsmanPlayerData.BallsFaced.ToString() + ')' ;
	}

	public void ShowNewBowler(System.Action showBowlerComplete = null)
	{
		StartCoroutine(ShowNewBowlerCoroutine(showBowlerComplete));
	}
	
	/// <summary>
	/// Refreshes the score and bowler details, slides the sidebar in, holds for 2 seconds and calls
	/// the callback. The slide-out starts after the callback, and its completion hides the
	/// in-content group.
	/// </summary>
	private IEnumerator ShowNewBowlerCoroutine(System.Action showBowlerComplete)
	{
		UpdateScore();
		UpdateNewBowlerData();
		
		SideBarInContentCanvasGroup.alpha = 1.0f;

		yield return ShowSidebar();
		
		yield return new WaitForSeconds(2.0f);
		
		if (showBowlerComplete != null)
		{
			showBowlerComplete();
		}

		HideSidebar(() => 
		{
			SideBarInContentCanvasGroup.alpha = 0.0f;
		});
	}

	public void ShowNewBatsman(System.Action showBatsmanComplete = null)
	{
		StartCoroutine(ShowNewBatsmanCoroutine(showBatsmanComplete));
	}
	
	private IEnumerator ShowNewBatsmanCoroutine(System.Action showBatsmanComplete)
	{
		ScreenManager screenManager = ScreenManager.Instance;
		
		UpdateScore();
		UpdateNewBatsmanData();
		
		SideBarInContentCanvasGroup.alpha = 1.0f;

		yield return ShowSidebar();

		// The 3-second hold ends early on the first frame the pointer is pressed.
		float timer = 3.0f;
		while (timer > 0.0f)
		{
			if (screenManager.PointerPressed)
			{
				break;
			}

			timer -= Time.deltaTime;
			yield return null;
		}

		if (showBatsmanComplete != null)
		{
			showBatsmanComplete();
		}

		HideSidebar(() => 
		{
			SideBarInContentCanvasGroup.alpha = 0.0f;
		});
	}
	
	/// <summary>
	/// UpdateScore runs first so the panels after it read current data. UpdateDeliveryData already
	/// calls ShowDropDown, and the last line sets the drop-down visible again regardless.
	/// </summary>
	public void PreDeliveryReset()
	{
		UpdateScore();
		UpdateFreeHit();
		UpdatePowerplay();
		UpdateDeliveryData();
		UpdateStrikerIndicator();
		UpdateFieldRadar();
		ResetSwipeSpeed();
		UpdatePowerBar();
		DropDownCanvasGroup.alpha = 1.0f;
	}
	
	/// <summary>
	/// Moves the indicator vertically only, to the name row at BatsmanAtCreaseIndex, keeping its x
	/// and z.
	/// </summary>
	private void UpdateStrikerIndicator()
	{
		TeamData battingTeam = matchData.BattingTeam;
		
		Vector3 strikerIndicatorPos = StrikerIndicator.transform.position;
		StrikerIndicator.transform.position = new Vector3(strikerIndicatorPos.x, BatsmanNames[battingTeam.BatsmanAtCreaseIndex].transform.position.y, strikerIndicatorPos.z);
	}
	
	/// <summary>
	/// The current over is ValidBallsDelivered / 6, or the MaxOvers slot in a super over. The last
	/// min(ballsDeliveredInCurrentOver, 6) entries of the delivery list fill the slots from the
	/// left. For example, 20 entries and 3 balls this over put entries 17–19 into slots 0–2 and
	/// blank the rest; an over with more than six balls shows only its last six.
	/// </summary>
	private void UpdateDeliveryData()
	{
		TeamData battingTeam = matchData.BattingTeam;
		TeamData bowlingTeam = matchData.BowlingTeam;
		
		int currentOver = matchData.SuperOver ? MatchData.MaxOvers : bowlingTeam.ValidBallsDelivered / 6;
		
		int ballsDeliveredInCurrentOver = bowlingTeam.BallsDeliveredInEachOver[currentOver];
		
		List<DeliveryData> deliveryResults = battingTeam.GetDeliveryData(matchData.SuperOver);
		
		int ballsResultsStart = Mathf.Min(ballsDeliveredInCurrentOver, 6);
		int deliverDataIndex = deliveryResults.Count - ballsResultsStart;
		
		for (int i = 0; i < 6; ++i)
		{
			if (i < ballsResultsStart)
			{
				Deliveries[i].text = deliveryResults[deliverDataIndex].ToString();
				deliverDataIndex++;
			}
			else
			{
				Deliveries[i].text = string.Empty;
			}
		}
		
		ShowDropDown();
	}
	
	private void UpdatePowerplay()
	{
		PowerplayCanvasGroup.alpha = matchData.PowerPlay ? 1 : 0;
	}
	
	/// <summary>
	/// The free-hit banner shows only when the most recent delivery was a no ball; an empty list
	/// leaves it hidden.
	/// </summary>
	private void UpdateFreeHit()
	{
		TeamData battingTeam = matchData.BattingTeam;
		
		bool freeHit = false;

		List<DeliveryData> deliveryDatas = battingTeam.GetDeliveryData(matchData.SuperOver);
		if (deliveryDatas.Count > 0)
		{
			DeliveryData deliveryData = deliveryDatas[deliveryDatas.Count - 1];
			freeHit = deliveryData.Type == DeliveryType.NoBall;
		}

		FreeHitCanvasGroup.alpha = freeHit ? 1 : 0;
	}
	
	public void HideTopBar()
	{
	}
	
	/// <summary>
	/// Blanks the Runs label set by ShowBattingScoreCoroutine.
	/// </summary>
	public void HideBoundary()
	{
		Runs.text = string.Empty;
	}
	
	/// <summary>
	/// The argument order differs from the Transition constructor (colour, text, text colour,
	/// scale), and this method passes them in the constructor's order.
	/// </summary>
	public void QueueTransition(string text, float scale, Color color, Color textColour)
	{
		Transition transition = new Transition(color, text, textColour, scale);
		
		TransitionQueue.Enqueue(transition);
	}
	
	/// <summary>
	/// Does nothing when the queue is empty; otherwise plays exactly one wipe per call. The wipe
	/// colour is the transition colour times 0.6 on RGB with alpha kept. It then triggers "play" on
	/// the ball animator and plays a random wipe sound.
	/// </summary>
	public void PlayTransition()
	{
		if (TransitionQueue.Count == 0)
		{
			return;
		}
		TransitionStartFadeOut = false;
		Transition transition = TransitionQueue.Dequeue();
		
		TransitionWipe1.color = transition.color * new Color(0.6f, 0.6f, 0.6f, 1.0f);
		TransitionText.transform.localScale = transition.scale * Vector3.one;
		TransitionText.text = transition.text;
		TransitionText.color = transition.textColor;
		
		TransitionBallAnimator.SetTrigger("play");
		
		PlayingTransition = true;

		AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_hud_wipe_0", 1);
	}

	/// <summary>
	/// Queues the dismissal wipe in the bowling team's colour; any delivery type other than Bowled
	/// or Caught is shown as "LBW!". Bowled and caught also play a crowd cue chosen by the batting
	/// team's gender: 4 variants for male, 3 for female.
	/// </summary>
	public void ShowOut(int hatTrickCount)
	{
		DeliveryData deliveryData = matchData.CurrentDeliveryData;

		if (deliveryData.Type == DeliveryType.Bowled)
		{
			if (matchData.BattingTeam.Gender == Gender.Male)
			{
				AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_triumph_", 4);
			}
			else
			{
				AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_f_triumph_", 3);
			}

			QueueTransition("BOWLED!", 2, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);
		}
		else if (deliveryData.Type == DeliveryType.Caught)
		{
			if (matchData.BattingTeam.Gender == Gender.Male)
			{
				AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_triumph_", 4);
			}
			else
			{
				AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_f_triumph_", 3);
			}

			QueueTransition("CAUGHT!", 2, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);

		}
		else
		{
			QueueTransition("LBW!", 2, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);
		}

		// Hat trick check
		if (hatTrickCount >= 3)
		{
			if (matchData.BattingTeam.Gender == Gender.Male)
			{
				AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_triumph_", 4);
			}
			else
			{
				AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_f_triumph_", 3);
			}

			if (hatTrickCount == 3)
			{
				QueueTransition("HAT-TRICK!", 2, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);
			}
			else
			{
				QueueTransition("DOUBLE\nHAT-TRICK!", 1.5f, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);
			}
		}

		// Wicket haul check
		if (matchData.BowlingTeam.BowlerPlayerData.Wickets == 5)
		{
			QueueTransition("5 WICKETS!", 2, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);
		}

		if (matchData.BowlingTeam.BowlerPlayerData.Wickets == 10)
		{
			QueueTransition("10 WICKETS!", 2, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex], Color.white);
		}
	}

	/// <summary>
	/// The drop-down and bowler panel are always hidden or shown together.
	/// </summary>
	public void HideDropDown()
	{
		DropDownCanvasGroup.alpha = 0;
		BowlerHudCanvasGroup.alpha = 0;
	}
	
	public void ShowDropDown()
	{
		DropDownCanvasGroup.alpha = 1;
		BowlerHudCanvasGroup.alpha = 1;
	}
	
	public void ShowBatsmanOut(System.Action showBatsmanOutComplete = null)
	{
		StartCoroutine(ShowBatsmanOutCoroutine(showBatsmanOutComplete));
	}
	
	/// <summary>
	/// Fills the out sidebar and slides it in, then holds for up to 3 seconds, ending early on a
	/// pointer press. It calls the callback and then slides out, hiding the out-content group when
	/// done.
	/// </summary>
	private IEnumerator ShowBatsmanOutCoroutine(System.Action showBatsmanOutComplete)
	{
		ScreenManager screenManager = ScreenManager.Instance;
		
		UpdateBatsmanOutData();
		
		SideBarOutContentCanvasGroup.alpha = 1;

		yield return ShowSidebar();

		float timer = 3.0f;
		while (timer > 0.0f)
		{
			if (screenManager.PointerPressed)
			{
				break;
			}

			timer -= Time.deltaTime;
			yield return null;
		}
		
		if (showBatsmanOutComplete != null)
		{
			showBatsmanOutComplete();
		}

		HideSidebar(() => 
		{
			SideBarOutContentCanvasGroup.alpha = 0.0f;
		});
	}
	
	public Coroutine HideCurrentDistance()
	{
		return StartCoroutine(HideCurrentDistanceCoroutine());
	}
	
	/// <summary>
	/// Promotes the current distance to best only when it is strictly larger, zeroes it, then waits
	/// one second. The returned Coroutine lets callers yield on that delay.
	/// </summary>
	private IEnumerator HideCurrentDistanceCoroutine()
	{
		if (currentDistance > bestDistance)
		{
			SetBestDistance(currentDistance);
		}
		
		currentDistance = 0;
		
		yield return new WaitForSeconds(1.0f);
	}
	
	private void SetBestDistance(int distance)
	{
		bestDistance = distance;
	}
}
