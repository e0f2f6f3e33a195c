/*
 * Runs a cricket match scene. A state machine steps through new batsman, delivery, score update,
 * wicket, innings end, super over and match end states, and SceneUpdate drives it each frame
 * unless Paused. Load builds the states and requests every gameplay screen; SceneInitialise wires
 * ball and screen events and starts the first innings; OnDestroy unhooks, unloads and releases
 * them. Ball_HitEvent works out runs and boundaries from the ball's trajectory and stores them in
 * the profile's current delivery data, which the score and wicket states then read to advance
 * matchData. Most moves between deliveries go through TransitionTo, which plays queued HUD
 * transitions or a screen fade, can save the profile, and then switches state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using UE = UnityEngine;

/// <summary>
/// Overrides the Scene hooks Load, SceneInitialise, SceneUpdate and OnDestroy; all match flow after
/// loading goes through GameStateMachine and the screen and ball callbacks registered in
/// RegisterEvents.
/// </summary>
public class SceneGameplay : Scene
{
    // Event Handlers
    public event Action RunInStartEvent;

    // Enumerations
    public enum BoundaryType { Rope, Fence, FielderStop };
    
    // Static Values
    public static readonly Vector2 StadiumDimensions = new Vector2(116.0f, 140.0f);
    /// <summary>
    /// Rope and fielder-stop sizes are full widths along x and z. BoundaryCheck halves them into
    /// ellipse semi-axes, so the rope ellipse has semi-axes 55 and 65.5.
    /// </summary>
    public static readonly Vector2 RopeDimensions = new Vector2(110.0f, 131.0f);
    public static readonly Vector2 FielderStopDimensions = new Vector2(100f, 121f);

	// Public Properties
    public ScreenHUD ScreenHUD { get; set; }
    /// <summary>
    /// Called from SceneUpdate once per unpaused frame, after the state machine update. Assigning a
    /// different method switches camera behaviour, for example to NewBatsmanCameraUpdate, the
    /// bowler's wicket tracking or EndOfMatchCameraUpdate.
    /// </summary>
    public Action CameraUpdateEvent { get; set; }
    /// <summary>
    /// Created in Load together with the State objects it switches between; it is updated only from
    /// SceneUpdate.
    /// </summary>
    public StateMachine GameStateMachine { get; set; }
    public State StateNewBatsman { get; set; }
    public State StateDelivery { get; set; }
    public State StateWicket { get; set; }
    public State StateUpdateScore { get; set; }
    public State StateNewInnings { get; set; }
    public State StateSuperOver { get; set; }
    public State StateEndOfInnings { get; set; }
    public State StateEndOfMatch { get; set; }
    public ScreenNavBar ScreenNavBar { get; set; }
    
    // Unity Exposed Variables
    public Transform MattsCutSceneCamera;
    public Ball Ball;
    public Batters Batters;
    public Stumps[] Stumps;
    public Transform FieldOrientation;
    public GameCamera GameCamera;
    public Transform FireworksParent;
    public ParticleSystem[] FireworksEffects;
    public ParticleSystem[] FlameJetEffects;
    public Transform Pitch;
    public Fielders Fielders;
    public MeshRenderer FlameJets;
    public CrowdManager CrowdManager;
    public DecalManager DecalManager;
    public ShaderVariantCollection GameplayShaderVariants;
    public GameObject DeliveryLength;
    /// <summary>
    /// Per-renderer material and child texts of DeliveryLength, captured in Load and tinted only by
    /// FadeDeliveryLength.
    /// </summary>
    Material deliveryLengthMaterial;
    Text[] deliveryLengthText;
    /// <summary>
    /// Set as soon as a fade is started, not when it finishes.
    /// </summary>
    public bool deliveryLengthOn;
    
    // Private Fields
    bool paused;
    ScreenPauseMenu screenPauseMenu;
    ScreenOptions screenOptions;
    ScreenScorecard screenScorecard;
    ScreenInningsEnd screenInningsEnd;
    ScreenMatchEnd screenMatchEnd;
    ScreenSuperOver screenSuperOver;
    ScreenTutorial screenTutorial;
    ScreenTournamentComplete screenTournamentComplete;
    /// <summary>
    /// Guard that lets only one fireworks burst start at a time. UpdateMatchProgress and
    /// EndOfMatchFireworks clear it.
    /// </summary>
    bool playingFireworksEffect;
    /// <summary>
    /// Set by Batting_OutCaught before the wicket state starts. UpdateMatchProgress uses it once,
    /// passing its PlayerIndex to matchData.Progress, and then clears it.
    /// </summary>
    Fielder catchingFielder;
    /// <summary>
    /// Looping sounds started by this scene; OnDestroy releases each of them through the
    /// AudioManager.
    /// </summary>
    List<AudioSource> audioToKill = new List<AudioSource>();
    
    // Public Fields
	public MatchData matchData;
    /// <summary>
    /// Captured once in Load. The tutorial coroutines and the quit handler write flags through this
    /// reference.
    /// </summary>
    Profile profile;
    /// <summary>
    /// Set by NewBatsmanCoroutine so the next StateDelivery_Enter skips its fielder reset once;
    /// that method then clears it.
    /// </summary>
    bool fieldAlreadySet = false;

	// Public Properties
    public bool Paused
    {
        get 
        { 
            return paused; 
        }
        set
        {
            // A time scale of 0 freezes scaled time, so WaitForSeconds and Invoke timers stall
            // while paused. Coroutines that yield null still run every frame.
            Time.timeScale = (value) ? 0.0f : 1.0f;
            paused = value;
        }
    }
    
    // Public Properties
    public int BowlingEnd { get { return matchData.BowlingEndIndex; } }
    /// <summary>
    /// Maps bowling end 0 to 1 and 1 to 0, giving the index of the opposite stumps in Stumps.
    /// </summary>
    public int BattingEnd { get { return (matchData.BowlingEndIndex + 1) & 1; } }
    
    /// <summary>
    /// Set by the end-of-match coroutines when the profile reports a tournament result.
    /// ScreenMatchEnd_SelectedContinue checks it to decide whether the tournament screen comes
    /// next.
    /// </summary>
    public TournamentMatchResult tournamentResult;
    
    // Unity Methods
	public void Update()
    {

        // Debug key: while M is held, the game camera is teleported every frame to the cut-scene
        // camera transform's position and facing.
        if (Input.GetKey(KeyCode.M))
            GameCamera.Teleport(MattsCutSceneCamera.position, MattsCutSceneCamera.forward, 20);

        if (Input.GetKeyDown(KeyCode.B))
        {
            // Both bounds are ints, so Unity's integer Range is used and excludes 40: r runs from
            // 15 to 39 and the pitch from 0.75 to 0.99. For example, r = 25 gives 0.75 + 0.10 =
            // 0.85.
            float r = UnityEngine.Random.Range(15, 40);
            Debug.Log(r + " : ");

            float p = (r - 15f) / (100f);

            AudioSource ball_hit = AudioManager.Instance.PlaySound("sfx_ball_bathit_light_01", "SFX");
            ball_hit.volume = 1.0f;
            ball_hit.pitch = 0.75f + p;
        }


        // Same test as the B key, but with the heavy bat-hit sound.
        if (Input.GetKeyDown(KeyCode.V))
        {
            float r = UnityEngine.Random.Range(15, 40);
            Debug.Log(r + " : ");

            float p = (r - 15f) / (100f);
            
            AudioSource ball_hit = AudioManager.Instance.PlaySound("sfx_ball_bathit_heavy_01", "SFX");
            ball_hit.volume = 1.0f;
            ball_hit.pitch = 0.75f + p;
        }

    }
    /// <summary>
    /// Prepares the scene before SceneInitialise runs. It warms shaders, builds every State from
    /// its enter, update and exit callbacks, reads the current match from the profile, loads
    /// fielders, batters and screens, and keeps the camera off.
    /// </summary>
    protected override void Load()
    {
        // Warm-up shaders
        GameplayShaderVariants.WarmUp();
    
        // Events
        StateNewBatsman = new State(StateNewBatsman_Enter, null, null);
        // Only the delivery and wicket states get an exit callback. StateNewBatsman, on the line
        // above, has only an enter callback.
        StateDelivery = new State(StateDelivery_Enter, StateDelivery_Update, StateDelivery_Exit);
        StateUpdateScore = new State(StateUpdateScore_Enter, StateUpdateScore_Update, null);
        StateWicket = new State(StateWicket_Enter, StateWicket_Update, StateWicket_Exit);
        StateNewInnings = new State(StateNewInnings_Enter, StateNewInnings_Update, null);
        StateSuperOver = new State(StateSuperOver_Enter, StateSuperOver_Update, null);
        StateEndOfInnings = new State(StateEndOfInnings_Enter, StateEndOfInnings_Update, null);
        StateEndOfMatch = new State(StateEndOfMatch_Enter, StateEndOfMatch_Update, null);
        GameStateMachine = new StateMachine();
        
        // Get Match Data
        var profileManager = ProfileManager.Instance;
        profile = profileManager.Profile;

        // Every state in the class reads and updates this same MatchData object.
        matchData = profile.GetCurrentMatchData();

        Fielders.Load();
        Batters.Load();
        LoadGameplayScreens();
        // SceneInitialise turns the camera back on after it has started the first innings.
        GameCamera.Camera.enabled = false;

        // Renderer.material gives this renderer its own material copy, so FadeDeliveryLength's
        // tint changes only this object.
        deliveryLengthMaterial = DeliveryLength.GetComponent<Renderer>().material;
        deliveryLengthText = DeliveryLength.GetComponentsInChildren<Text>();

    }
    
    /// <summary>
    /// Requests each gameplay screen from ScreenManager. Each callback stores its screen, and each
    /// LoadJobs entry reports done once the matching field is non-null. RegisterEvents uses these
    /// fields without null checks, so it relies on all ten screens having arrived.
    /// </summary>
    void LoadGameplayScreens()
    {
        var screenManager = ScreenManager.Instance;

        screenManager.LoadScreen(typeof(ScreenHUD), "ScreenHUD", (Screen screen) =>
        {
            ScreenHUD = screen as ScreenHUD;
        });

        LoadJobs.Add(new Job(() => { return ScreenHUD != null; }));
        
        screenManager.LoadScreen(typeof(ScreenInningsEnd), "ScreenInningsEnd", (Screen screen) =>
        {
            screenInningsEnd = screen as ScreenInningsEnd;
        });

        LoadJobs.Add(new Job(() => { return screenInningsEnd != null; }));
        
        screenManager.LoadScreen(typeof(ScreenMatchEnd), "ScreenMatchEnd", (Screen screen) =>
        {
            screenMatchEnd = screen as ScreenMatchEnd;
        });

        LoadJobs.Add(new Job(() => { return screenMatchEnd != null; }));
        
        screenManager.LoadScreen(typeof(ScreenSuperOver), "ScreenSuperOver", (Screen screen) =>
        {
            screenSuperOver = screen as ScreenSuperOver;
        });

        LoadJobs.Add(new Job(() => { return screenSuperOver != null; }));
        
        screenManager.LoadScreen(typeof(ScreenScorecard), "ScreenScorecard", (Screen screen) =>
        {
            screenScorecard = screen as ScreenScorecard;
        });

        LoadJobs.Add(new Job(() => { return screenScorecard != null; }));
        
        screenManager.LoadScreen(typeof(ScreenNavBar), "ScreenNavBar", (Screen screen) =>
        {
            ScreenNavBar = screen as ScreenNavBar;
            // The home button is hidden as soon as the nav bar arrives. ScreenOptions_Enable
            // rewires the back button each time options open.
            ScreenNavBar.HideHomeButton();
        });

        LoadJobs.Add(new Job(() => { return ScreenNavBar != null; }));
        
        screenManager.LoadScreen(typeof(ScreenPauseMenu), "ScreenPauseMenu", (Screen screen) =>
        {
            screenPauseMenu = screen as ScreenPauseMenu;
        });

        LoadJobs.Add(new Job(() => { return screenPauseMenu != null; }));
        
        screenManager.LoadScreen(typeof(ScreenOptions), "ScreenOptions", (Screen screen) =>
        {
            screenOptions = screen as ScreenOptions;
        });

        LoadJobs.Add(new Job(() => { return screenOptions != null; }));
        
        screenManager.LoadScreen(typeof(ScreenTutorial), "ScreenTutorial", (Screen screen) =>
        {
            screenTutorial = screen as ScreenTutorial;
        });

        LoadJobs.Add(new Job(() => { return screenTutorial != null; }));
        
        screenManager.LoadScreen(typeof(ScreenTournamentComplete), "ScreenTournamentComplete", (Screen screen) =>
        {
            screenTournamentComplete = screen as ScreenTournamentComplete;
        });

        LoadJobs.Add(new Job(() => { return screenTournamentComplete != null; }));
    }
    
    /// <summary>
    /// Shows the HUD power bar, then raises RunInStartEvent if anything has subscribed.
    /// </summary>
    public void RunInStart()
    {
        ShowPowerBar();
        if (RunInStartEvent != null)
            RunInStartEvent();
    }
    
    /// <summary>
    /// Called once from SceneInitialise. It routes the ball's fielded event to DeliveryComplete,
    /// ball hits to Ball_HitEvent and the HUD pause button to SelectMenu, and connects every screen
    /// button to its handler. Each subscription has a matching removal in UnregisterEvents.
    /// </summary>
    void RegisterEvents()
    {
        // Ball
        Ball.FieldedEvent += DeliveryComplete;
        Ball.HitEvent += Ball_HitEvent;
        
        // ScreenHUD
        ScreenHUD.SelectPause += SelectMenu;
        
        // ScreenPauseMenu
        screenPauseMenu.SelectResume += PauseMenuSelectedResume;
        screenPauseMenu.SelectOptions += PauseMenuSelectedOptions;
        screenPauseMenu.SelectStats += PauseMenuSelectedStats;
        screenPauseMenu.SelectTutorial += PauseMenuSelectedTutorial;
        screenPauseMenu.SelectQuit += PauseMenuSelectedQuit;

        // ScreenScorecard
        screenScorecard.OnExit += ScreenScorecard_SelectedExit;
        
        // ScreenInningsEnd
        screenInningsEnd.SelectContinue += ScreenInningsEnd_SelectedContinue;
        screenInningsEnd.SelectViewScoreCard += ScreenInningsEnd_SelectedViewScoreCard;
        
        // ScreenMatchEnd
        screenMatchEnd.SelectContinue += ScreenMatchEnd_SelectedContinue;
        screenMatchEnd.SelectViewScoreCard += ScreenMatchEnd_SelectedViewScoreCard;
        
        // ScreenSuperOver
        screenSuperOver.SelectContinue += ScreenSuperOver_SelectedContinue;
        
        // ScreenTutorial Continue
        screenTutorial.SelectContinue += ScreenTutorial_SelectedContinue;

        screenTournamentComplete.SelectedContinue += ScreenTournamentComplete_SelectedContinue;
    }
    
    /// <summary>
    /// Each block is null-checked, so OnDestroy can call this even if some screens never loaded.
    /// </summary>
    void UnregisterEvents()
    {
        // Ball
        if (Ball != null)
        {
            Ball.FieldedEvent -= DeliveryComplete;
            Ball.HitEvent -= Ball_HitEvent;
        }

        // ScreenHUD
        if (ScreenHUD != null)
        {
            ScreenHUD.SelectPause -= SelectMenu;
        }
        
        // ScreenPauseMenu
        if (screenPauseMenu != null)
        {
            screenPauseMenu.SelectResume -= PauseMenuSelectedResume;
            screenPauseMenu.SelectOptions -= PauseMenuSelectedOptions;
            screenPauseMenu.SelectStats -= PauseMenuSelectedStats;
            screenPauseMenu.SelectTutorial -= PauseMenuSelectedTutorial;
            screenPauseMenu.SelectQuit -= PauseMenuSelectedQuit;
        }
        
        // ScreenOptions
        if (screenOptions != null)
        {
        }

        // ScreenNavBar
        if (ScreenNavBar != null)
        {
        }
        
        // ScreenInningsEnd
        if (screenInningsEnd != null)
        {
            screenInningsEnd.SelectContinue -= ScreenInningsEnd_SelectedContinue;
            screenInningsEnd.SelectViewScoreCard -= ScreenInningsEnd_SelectedViewScoreCard;
        }
        
        // ScreenMatchEnd
        if (screenMatchEnd != null)
        {
            screenMatchEnd.SelectContinue -= ScreenMatchEnd_SelectedContinue;
            screenMatchEnd.SelectViewScoreCard -= ScreenMatchEnd_SelectedViewScoreCard;
        }
        
        // ScreenSuperOver
        if (screenSuperOver != null)
        {
            screenSuperOver.SelectContinue -= ScreenSuperOver_SelectedContinue;
        }
        
        // ScreenScorecard
        if (screenScorecard != null)
            screenScorecard.OnExit -= ScreenScorecard_SelectedExit;
        
        // ScreenTutorial 
        if (screenTutorial != null)
        {
            screenTutorial.SelectContinue -= ScreenTutorial_SelectedContinue;
        }

        if (screenTournamentComplete != null)
            screenTournamentComplete.SelectedContinue -= ScreenTournamentComplete_SelectedContinue;
    }
    
    /// <summary>
    /// Shared by the first innings, StateNewInnings and StateSuperOver. It sets up the innings,
    /// resets the HUD for a delivery, and enters the delivery state directly without going through
    /// TransitionTo.
    /// </summary>
    void StartInnings()
    {
        InitialiseInnings();
        
        ScreenHUD.PreDeliveryReset();
        GameStateMachine.ChangeState(StateDelivery, true);
        AudioManager.Instance.AudioAdjustPitchRandom(AudioManager.Instance.PlaySound("sfx_crowd_applause_01","SFX"), UE.Random.Range(0.8f, 1.2f));
    }

    // Scene Methods
    public override void SceneInitialise()
    {
        // Call Base Version
        base.SceneInitialise();
        
        // Screen Background
        ScreenManager.Instance.ScreenBackground.Disable();

        // Register Events
        RegisterEvents();

        // The ambience loops until released. It is added to audioToKill only when a source was
        // returned, so OnDestroy releases it.
        var am = AudioManager.Instance;
        var audio_source = am.PlaySoundLooping("sfx_crowd_ambience_01", "SFX");
        am.AudioAdjustVolume(audio_source,0.1f);
        if(audio_source != null)
            audioToKill.Add(audio_source);
        // Start first innings
        StartInnings();

            
        // Set camera active
        GameCamera.Camera.enabled = true;
    }

    /// <summary>
    /// Called before every delivery and every new batsman, so stumps knocked down by the previous
    /// ball stand again.
    /// </summary>
    void ResetStumps()
    {
        for (int i = 0; i < Stumps.Length; i++)
            Stumps[i].Reset();
    }
    
    /// <summary>
    /// Renders decals and prepares batters and fielders for whichever side is human. It then
    /// decides how the HUD appears: the first time the player bats or bowls, a tutorial coroutine
    /// shows it once the tutorial closes; otherwise it is shown at once.
    /// </summary>
    void InitialiseInnings()
    {
        DecalManager.RenderDecalSheet(matchData);
        
        // Batters.InitialiseInnings takes the AI flag, while Fielders.InitialiseInnings takes the
        // human-batting flag.
        bool aiBatting = !matchData.HumanBatting;
        
        // Batter Init
        Batters.InitialiseInnings(aiBatting);
        
        // Fielders Init
        Fielders.InitialiseInnings(matchData.HumanBatting);
        
        // Crowd Manager
        if (CrowdManager != null) CrowdManager.Init();

        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        if (matchData.HumanBatting && !profile.SeenBattingTutorial)
        {
            StartCoroutine(BattingTutorialCoroutine());
        }            
        else if (!matchData.HumanBatting && !profile.SeenBowlingTutorial)
        {
            StartCoroutine(BowlingTutorialCoroutine());
        }
        else
        {
            ShowHUD();
        }
    }
    
    /// <summary>
    /// Sets Paused, which makes the time scale 0; the wait loop yields null, so it still advances
    /// each frame. When ScreenTutorial_SelectedContinue disables the screen, the seen flag is still
    /// false, so that handler leaves the pause menu closed. This loop then exits, sets the flag,
    /// saves, fades up, shows the HUD and unpauses.
    /// </summary>
    IEnumerator BattingTutorialCoroutine()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        ProfileManager profileManager = ProfileManager.Instance;
        
        Paused = true;
            
        screenTutorial.Enable();
        
        while (screenTutorial.Enabled)
        {
            yield return null;
        }
        
        // Sets the flag on the profile captured in Load, then saves the manager's current profile.
        profile.SeenBattingTutorial = true;
        profileManager.Save(profileManager.Profile);

        yield return null;
        yield return screenManager.FadeUp(0.25f);
        
        ShowHUD();
        
        Paused = false;
    }

    /// <summary>
    /// Same sequence as BattingTutorialCoroutine, except it marks the bowling tutorial as seen.
    /// </summary>
    IEnumerator BowlingTutorialCoroutine()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        ProfileManager profileManager = ProfileManager.Instance;
        
        Paused = true;
        
        screenTutorial.Enable();
        
        while (screenTutorial.Enabled)
        {
            yield return null;
        }
        
        profile.SeenBowlingTutorial = true;
        profileManager.Save(profileManager.Profile);

        yield return null;
        yield return screenManager.FadeUp(0.25f);
        
        ShowHUD();

        Paused = false;
    }
    
    /// <summary>
    /// Runs the base update first, then returns early when paused. The state machine updates before
    /// the camera event and GameCamera.CustomUpdate, so the camera works from positions this
    /// frame's state has just moved.
    /// </summary>
    public override void SceneUpdate()
    {
        // Call Base Version
        base.SceneUpdate();
        
        if (Paused)
            return;
            
        GameStateMachine.Update();
        
        if (CameraUpdateEvent != null)
            CameraUpdateEvent();
            
        GameCamera.CustomUpdate();
        
        // Debug keys: F fades the delivery length marker in and G fades it out. They do nothing
        // while paused because of the early return.
        if(Input.GetKeyDown (KeyCode.F)) {
            FadeDeliveryLength(true);
        }
        
        if(Input.GetKeyDown (KeyCode.G)) {
            FadeDeliveryLength(false);
        }
        
    }
    
    /// <summary>
    /// Unhooks events first so no handler runs on screens that are being unloaded. Each screen is
    /// unloaded and nulled, the recorded looping sounds are released, and CancelInvoke stops
    /// pending delayed calls such as flame jets and the repeating end-of-match fireworks.
    /// </summary>
    protected override void OnDestroy()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        
        UnregisterEvents();
    
        if (ScreenHUD != null)
        {
            screenManager.UnloadScreen(ScreenHUD);
            ScreenHUD = null;
        }
            
        if (screenPauseMenu != null)
        {
            screenManager.UnloadScreen(screenPauseMenu);
            screenPauseMenu = null;
        }
            
        if (screenOptions != null)
        {
            screenManager.UnloadScreen(screenOptions);
            screenOptions = null;
        }
            
        if (screenInningsEnd != null)
        {
            screenManager.UnloadScreen(screenInningsEnd);
            screenInningsEnd = null;
        }
            
        if (screenMatchEnd != null)
        {
            screenManager.UnloadScreen(screenMatchEnd);
            screenMatchEnd = null;
        }
            
        if (screenSuperOver != null)
        {
            screenManager.UnloadScreen(screenSuperOver);
            screenSuperOver = null;
        }
            
        if (screenScorecard != null)
        {
            screenManager.UnloadScreen(screenScorecard);
            screenScorecard = null;
        }
            
        if (ScreenNavBar != null)
        {
            screenManager.UnloadScreen(ScreenNavBar);
            ScreenNavBar = null;
        }
            
        if (screenTutorial != null)
        {
            screenManager.UnloadScreen(screenTutorial);
            screenTutorial = null;
        }
            
        if (screenTournamentComplete != null)
        {
            screenManager.UnloadScreen(screenTournamentComplete);
            screenTournamentComplete = null;
        }
        var am = AudioManager.Instance;

        if(am != null)
        {
            // Releases every looping source this scene recorded; the whole step is skipped if the
            // AudioManager instance is already gone.
            for (int i = 0; i < audioToKill.Count; i++)
            {
                AudioSource aux = audioToKill[i];
                am.ReleaseSound(aux);
            }
            
        }
        CancelInvoke();
        base.OnDestroy();
    }





    #region "New Batsman" State
    
    // Events
    void StateNewBatsman_Enter(StateMachine stateMachine)
    {
        // The state has no update callback, so nothing moves the ball or players until
        // ScoreComplete leaves this state.
        StartCoroutine(NewBatsmanCoroutine());
    }
    
    /// <summary>
    /// Prepares the field and players for the incoming batter, walks the striker on, points the
    /// camera at him and starts the HUD new-batsman display, whose completion leads on to the next
    /// delivery.
    /// </summary>
    IEnumerator NewBatsmanCoroutine()
    {
        UpdateFieldOrientation();

        // Reset
        Batters.PreDeliveryReset();
        Fielders.PreDeliveryReset();

        // Fielders were just reset here, so the next StateDelivery_Enter skips its own fielder
        // reset.
        fieldAlreadySet = true;
        
        // Crowd Manager
        if (CrowdManager != null) CrowdManager.Idle();

        // Reset
        SetFlameJets(false);
        ResetStumps();

        // ScoreBoard
        ScreenHUD.ShowNewBatsman(() =>
        {
            // ScoreComplete handles any end-of-over display and then calls TransitionTo for the
            // next delivery.
            ScoreComplete();
        });

        // Batter
        Batters.Striker.WalkOn();
        
        // Crowd
        AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_crowd_cheer_0",3);
        
        // Instant placement first, then NewBatsmanCameraUpdate keeps re-aiming at the walking
        // striker each frame.
        CameraUpdateEvent = NewBatsmanCameraUpdate;
        NewBatsmanCamera(true);

        HidePowerBar();
        
        yield return null; 
    }

    
    /// <summary>
    /// These HUD wrappers null-check ScreenHUD, so they can be called before the HUD has loaded.
    /// </summary>
    public void ShowPowerBar()
    {
        if (ScreenHUD != null)
            ScreenHUD.ShowPowerBar();
    }
    
    public void HidePowerBar()
    {
        if (ScreenHUD != null)
           ScreenHUD.HidePowerBar();
    }
    
    public void UpdateSwipeSpeed(float normalizedSwipeSpeed)
    {
        if (ScreenHUD != null)
            ScreenHUD.UpdateSwipeSpeed(normalizedSwipeSpeed);
    }
    
    public void ResetSwipeSpeed()
    {
        if (ScreenHUD != null)
            ScreenHUD.ResetSwipeSpeed();
    }
    #endregion
    
    /// <summary>
    /// Reads the match data fresh from the profile. Bowling end 0 gives direction -1 and end 1
    /// gives +1, so the field orientation faces -z or +z.
    /// </summary>
    void UpdateFieldOrientation()
    {
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
        int direction = matchData.BowlingEndIndex * 2 - 1;
        FieldOrientation.forward = Vector3.forward * direction;
    }
    #region "Delivery" State
    
    // Events
    void StateDelivery_Enter(StateMachine stateMachine)
    {
		UpdateFieldOrientation ();

		// Cleared for each delivery. Ball_HitEvent sets it, and StumpsCollisionTest and the
		// dot-ball voice check read it.
		Ball.BallHit = false;            

        // Reset
        Batters.PreDeliveryReset();
        
        // Fielders
        if (!fieldAlreadySet)
        {
            // Skipped once straight after a new batsman, because NewBatsmanCoroutine already reset
            // the fielders.
            Fielders.PreDeliveryReset();
        }

        fieldAlreadySet = false;
        
        // Crowd Manager
        if (CrowdManager != null) CrowdManager.Idle();

        // Reset
        SetFlameJets(false);
        ResetStumps();

        // Start Batting
        Batters.StartBatting();

        // Fielders
        Fielders.StartBowling();
        
        // Puts the wicket-keeper into a ready pose for each ball, after the fielders have started
        // bowling.
        Fielders.KeeperFielder.KeeperIdleReady();
        
        // Match Data
        matchData.ResetCurrentDeliveryData();

		// The new bowler is announced only on the first ball of an over, with no completion
		// callback.
		if (matchData.IsFirstBallOfOver)
			ScreenHUD.ShowNewBowler (null);
    }
    
    /// <summary>
    /// Moves the ball, batters and fielders first, then tests stumps and boundary against the
    /// updated ball. Each test can change state during this frame.
    /// </summary>
    void StateDelivery_Update(StateMachine stateMachine)
    {
        // Ball Update
        Ball.CustomUpdate();
            
        // Batter Update
        Batters.CustomUpdate();
        
        // Fielder Update
        Fielders.CustomUpdate();
        
        // Test is the ball collides with any stumps
        StumpsCollisionTest();
        
        // Test is the ball collides with the boundary
        BoundaryTest();
    }
    
    void StateDelivery_Exit(StateMachine stateMachine)
    {
    }
    #endregion
    
    #region "Update Score" State
    
    // Events
    void StateUpdateScore_Enter(StateMachine stateMachine)
    {
        // Entered through DeliveryComplete or BoundaryTest. It finds any milestone, resets the
        // bowler's hat-trick count, advances the match, then shows a wide, dot-ball or runs
        // display. Each display calls ScoreComplete when it finishes.
        DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
        TeamData bowlingTeam = matchData.BowlingTeam;
        PlayerDatabase.Team.Player playerDatabaseBowler =
        
                bowlingTeam.GetDatabasePlayer(bowlingTeam.BowlerPlayerIndex);
                
        // Check is a batter fifty has been scored
        int milestone = 0;
        // Milestones are not reported during a super over, so the milestone stays 0 there.
        if (!matchData.SuperOver)
        {
            // The striker's stored score is read before UpdateMatchProgress is called and is
            // treated as the total before this ball.
            int scoreBefore = matchData.BattingTeam.StrikerPlayerData.Score;
            int scoreAfter = scoreBefore + deliveryData.Score;
        
            // The loop reports the first milestone the striker's score crosses on this ball. It
            // stops at the first milestone not yet reached, because the list is in ascending
            // order. Example: going from 48 to 54 crosses 50, so milestone is 50. Scores above 300
            // never trigger a milestone.
            int[] fiftyScores = new int[] { 50, 100, 150, 200, 250, 300 };
            
            for (int i = 0; i < fiftyScores.Length; i++)
            {    
                if (scoreAfter >= fiftyScores[i])
                {
                    if (scoreBefore < fiftyScores[i])
                    {
                        milestone = fiftyScores[i];
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        
        // Reset Hat Trick Count
        matchData.BowlingTeam.BowlerPlayerData.HatTrickCount = 0;

        // Update match progress
        UpdateMatchProgress();
            
        // Show next screen
        if (deliveryData.Score == 0)
        {
            // A wide with no runs gets its own display instead of the dot-ball one.
            if (deliveryData.Type == DeliveryType.Wide)
            {
                ScreenHUD.ShowWide(() =>
                {
                    ScoreComplete();
                });
            }
            else
            {
                ScreenHUD.ShowDotBall(() =>
                {
                    ScoreComplete();
                });

                // Only a normal ball the batter did not hit plays a close-call voice line. The
                // line matches the batting team's gender, picked at random from nine variants.
                if (deliveryData.Type == DeliveryType.Normal && !Ball.BallHit)
                {
                    // Batting
                    if (matchData.BattingTeam.Gender == Gender.Female)
                        AudioManager.Instance.PlaySoundRandomRandomPitchVolume("pvoc_f_close_0", 9);
                    else
                    AudioManager.Instance.PlaySoundRandomRandomPitchVolume("pvoc_m_close_0", 9);
                }
            }
        }
        else
        {
            // A non-zero score shows the runs together with any milestone found above, which is 0
            // when none was crossed.
            int runs = deliveryData.Score;
            ScreenHUD.ShowBattingScore(runs, milestone, () =>
            {
                ScoreComplete();
            });
        }
    }
    
    /// <summary>
    /// Keeps the ball and players animating while the score display plays. Stumps and boundary
    /// tests are not run in this state.
    /// </summary>
    void StateUpdateScore_Update(StateMachine stateMachine)
    {
        // Ball Update
        Ball.CustomUpdate();
            
        // Batter Update
        Batters.CustomUpdate();
        
        // Fielder Update
        Fielders.CustomUpdate();
    }
    #endregion
    
    #region "Batting Out" State
    
    // Events
    void StateWicket_Enter(StateMachine stateMachine)
    {
        // The coroutine does the work; the update callback only keeps the ball and players moving.
        StartCoroutine(WicketCoroutine());
    }

    void StateWicket_Update(StateMachine stateMachine)
    {
        // Ball Update
        Ball.CustomUpdate();
            
        // Batter Update
        Batters.CustomUpdate();
        
        // Fielder Update
        Fielders.CustomUpdate();
    }
    
    void StateWicket_Exit(StateMachine stateMachine)
    {
    }
    
    // Command
    public void TrySetWicket(DeliveryType deliveryType)
    {
        // Marks the current delivery as the given dismissal with no runs. If this delivery or the
        // batting team's last recorded delivery is a no-ball, the type and score are left as they
        // are. The super-over delivery list is used during a super over. The data is written back
        // in both cases.
        TeamData battingTeam = matchData.BattingTeam;
        DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
        
        bool lastDeliverNoBall = false;
        
        List<DeliveryData> data = battingTeam.GetDeliveryData(matchData.SuperOver);
        
        // With no recorded deliveries yet, there is no previous no-ball to consider.
        if (data.Count > 0)
        {
            DeliveryData lastDelivery = data[data.Count - 1];
            lastDeliverNoBall = lastDelivery.Type == DeliveryType.NoBall;
        }
        
        // Dont set as wicket if nobal was thrown
        bool currentNoBall = deliveryData.Type == DeliveryType.NoBall;
        if (!currentNoBall && !lastDeliverNoBall)
        {
            deliveryData.Type = deliveryType;
            deliveryData.Score = 0;
        }
            
        Profile.SetCurrentDeliveryData(deliveryData);
    }
    
    /// <summary>
    /// Advances the match, then either runs the dismissal sequence or, if the delivery is not a
    /// wicket (for example one blocked in TrySetWicket), waits two seconds and goes on through
    /// ScoreComplete.
    /// </summary>
    IEnumerator WicketCoroutine()
    {
        // Update Profile
        TeamData battingTeam = matchData.BattingTeam;
        DeliveryData currentDeliveryData = Profile.GetCurrentDeliveryData();
        PlayerData playersOutData = battingTeam.StrikerPlayerData;
        int strikerScore = playersOutData.Score;
        
        // Copied before UpdateMatchProgress, because that call clears catchingFielder; the copy
        // still names the catcher for the celebration.
        Fielder tempCatchingFielder = catchingFielder;

        UpdateMatchProgress();
        
        // Read after the match has progressed, and from the super-over flag during a super over;
        // the striker's score was captured before the progress.
        bool goldenDuck = matchData.SuperOver ? playersOutData.GoldenDuckSuperOver : playersOutData.GoldenDuck;
        // Decide wether to end game etc..
        if (currentDeliveryData.IsWicket())
        {
            // Invoke runs on scaled time, so the flame jets start one second later unless the game
            // is paused.
            Invoke("StartFlameJets", 1.0f);
            Fielders.CelebrateWicket(tempCatchingFielder);
            
            Batters.StopRunning();

            // Bowler Hat-trick Check
            TeamData bowlingTeam = matchData.BowlingTeam;
            PlayerDatabase.Team.Player playerDatabaseBowler =
                    bowlingTeam.GetDatabasePlayer(bowlingTeam.BowlerPlayerIndex);
            
            // Raised on each wicket. StateUpdateScore_Enter resets it to 0 on a scored or dot
            // delivery.
            matchData.BowlingTeam.BowlerPlayerData.HatTrickCount++;
            
            // 2 Second Pause
            yield return new WaitForSeconds(2.0f);
            // The HUD receives the count only after the two-second pause, which uses scaled time
            // and so stalls while paused.
            ScreenHUD.ShowOut(matchData.BowlingTeam.BowlerPlayerData.HatTrickCount);
            
            // Reset Hat Trick Count
            if (matchData.BowlingTeam.BowlerPlayerData.HatTrickCount == 4)
            {
                // Caps the stored count after it has been shown. A fourth wicket in a row shows 4
                // and is stored as 3, so a fifth also shows 4.
                matchData.BowlingTeam.BowlerPlayerData.HatTrickCount = 3;
            }
            
            ScreenHUD.TransitionAnimator.SetTrigger("play");

            // A dismissal on zero queues an extra transition with a single-glyph text in the
            // bowling team's colour. The text colour is the HUD golden-duck colour when goldenDuck
            // is set, otherwise white.
            if (strikerScore == 0)
            {
                ScreenHUD.QueueTransition("¶", 4.0f, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex],
                    goldenDuck ? ScreenHUD.GoldenDuckColor : Color.white);
                ScreenHUD.PlayTransition();
            }

            // If the wicket ended the over, the over transition is queued now so it plays in the
            // same sequence.
            if (matchData.EndOfOver)
            {
                Batters.ResetDeliveryMemory();
                
                ShowOver();
            }
            
            // Wait for transitions to finish playing
            while (ScreenHUD.TransitionQueue.Count > 0)
            {
                // Plays the queued transitions one at a time: wait while one plays, then start the
                // next, until the queue is empty. The loop below then waits for the last one to
                // finish.
                while (ScreenHUD.PlayingTransition)
                    yield return null;
                
                ScreenHUD.PlayTransition();
            }
            
            while (ScreenHUD.PlayingTransition)
                yield return null;

            // After the transitions, the striker walks off and the camera follows him until the
            // batsman-out display finishes.
            Batters.WalkOff();

            CameraUpdateEvent = BatsmanOutCameraUpdate;
            BatsmanOutCamera(true);
            
            HidePowerBar();
            
            ScreenHUD.HideDropDown();

            // New batter
            ScreenHUD.ShowBatsmanOut(() =>
            {
                // Change State
                if (matchData.EndOfInnings)
                {
                    // EndInnings decides between a second innings, a super over and match end.
                    EndInnings();
                    AudioManager.Instance.AudioAdjustPitchRandom(AudioManager.Instance.PlaySound("sfx_crowd_applause_01", "SFX"), UE.Random.Range(0.8f, 1.2f));
                }
                else
                {
                    // TransitionTo ignores the call unless the screen fade is fully up.
                    TransitionTo(StateNewBatsman, true);
                }
            });
            
            ScreenHUD.TransitionAnimator.SetTrigger("out");
        }
        else
        {
            // 2 Second Pause
            yield return new WaitForSeconds(2.0f);
            // The non-wicket path goes straight to ScoreComplete and skips the score-update state.
            ScoreComplete();
        }
    }
    #endregion

    #region "New Innings" State

    /// <summary>
    /// Starting a new innings resets delivery state, HUD and players exactly as for the first
    /// innings.
    /// </summary>
    void StateNewInnings_Enter(StateMachine stateMachine)
    {
        StartInnings();
    }
    
    void StateNewInnings_Update(StateMachine stateMachine)
    {
    }

    void StateNewInnings_Exit(StateMachine stateMachine)
    {
    }
    #endregion
    
    #region "Super Over" State

    /// <summary>
    /// A super over starts like any innings. matchData.SuperOver, set in MatchCompleteSuperOver,
    /// changes how scores and deliveries are recorded.
    /// </summary>
    void StateSuperOver_Enter(StateMachine stateMachine)
    {
        StartInnings();
    }

    void StateSuperOver_Update(StateMachine stateMachine)
    {
    }

    void StateSuperOver_Exit(StateMachine stateMachine)
    {
    }
    #endregion

    #region "End Of Innings" State
    
    /// <summary>
    /// Shows the innings-end screen. ScreenInningsEnd_SelectedContinue later moves to
    /// StateNewInnings through TransitionTo.
    /// </summary>
    void StateEndOfInnings_Enter(StateMachine stateMachine)
    {
        StartCoroutine(EndOfInningsCoroutine());
    }

    /// <summary>
    /// Records bests and hides the HUD under a fade, saves, then shows the innings-end screen. It
    /// waits one frame after enabling it before fading up.
    /// </summary>
    IEnumerator EndOfInningsCoroutine()
    {
        var profileManager = ProfileManager.Instance;
        var screenManager = ScreenManager.Instance;
        
        // BEST
        profileManager.Profile.UpdateBest(profileManager.Profile.GetCurrentMatchData());
        
        yield return screenManager.FadeDown();
        
        // Hide HUD
        HideHUD();

        // Save Game
        profileManager.Save(profileManager.Profile);
        
        // Show End of Innings screen
        screenInningsEnd.Enable();
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    void StateEndOfInnings_Update(StateMachine stateMachine)
    {
    }

    void StateEndOfInnings_Exit(StateMachine stateMachine)
    {
    }
    #endregion
    
    #region "End Of Match" State

    void StateEndOfMatch_Enter(StateMachine stateMachine)
    {
        StartCoroutine(EndOfMatchCoroutine());
    }
    
    /// <summary>
    /// Marks the match finished, counts it, records bests, then under a fade swaps the HUD for the
    /// match-end screen with looping fireworks, music and an orbiting camera. It logs an analytics
    /// event and saves.
    /// </summary>
    IEnumerator EndOfMatchCoroutine()
    {
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        var matchData = profileManager.Profile.GetCurrentMatchData();
        
        // Match is no longer in progress
        matchData.InProgress = false;

        // Total matches played
        profile.MatchesPlayed++;
        // BEST
        profileManager.Profile.UpdateBest(matchData);
        
        ScreenManager screenManager = ScreenManager.Instance;

        yield return screenManager.FadeDown();
        
        HideHUD();
        
        screenMatchEnd.Enable();
        
        // Calls EndOfMatchFireworks after 0.1 s and then every 2 s until CancelInvoke in
        // OnDestroy.
        InvokeRepeating("EndOfMatchFireworks", 0.1f,2f);
        
        AudioManager.Instance.PlaySoundRandom("sfx_loudspeakermusic_0", 6);
        
        CameraUpdateEvent = EndOfMatchCameraUpdate;
        EndOfMatchCamera(true);

        // Analytics
        if (profile.PlayingTournamentMatch)
        {
            // The event name depends on tournament or quick match and on the gender of the first
            // team in matchData.Teams.
            if (matchData.Teams[0].Gender == Gender.Male)
                GameAnalytics.NewDesignEvent("EndMatch:Tournament:BBL");
            else
                GameAnalytics.NewDesignEvent("EndMatch:Tournament:WBBL");
        }
        else
        {
            if (matchData.Teams[0].Gender == Gender.Male)
                GameAnalytics.NewDesignEvent("EndMatch:QuickMatch:BBL");
            else
                GameAnalytics.NewDesignEvent("EndMatch:QuickMatch:WBBL");
        }
        
        
        // A null result leaves any earlier tournamentResult untouched.
        TournamentMatchResult matchResult = profile.MatchComplete();
        if (matchResult != null)
        {
            tournamentResult = matchResult;
        }

        // Save
        profileManager.Save(profileManager.Profile);
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    void StateEndOfMatch_Update(StateMachine stateMachine)
    {
    }

    void StateEndOfMatch_Exit(StateMachine stateMachine)
    {
    }
    #endregion
    
    #region "End Of Match Super Over" State
    
    void StateEndOfMatchSuperOver_Enter(StateMachine stateMachine)
    {
        StartCoroutine(EndOfMatchSuperOverCoroutine());
    }
    
    /// <summary>
    /// Runs the same end-of-match presentation but does not increment MatchesPlayed, update bests,
    /// hide the HUD or send analytics.
    /// </summary>
    IEnumerator EndOfMatchSuperOverCoroutine()
    {
        var profileManager = ProfileManager.Instance;
        var matchData = profileManager.Profile.GetCurrentMatchData();
        
        // Match is no longer in progress
        matchData.InProgress = false;

        ScreenManager screenManager = ScreenManager.Instance;

        yield return screenManager.FadeDown();
        
        screenMatchEnd.Enable();
        InvokeRepeating("EndOfMatchFireworks", 0.1f, 2f);
        
        AudioManager.Instance.PlaySoundRandom("sfx_loudspeakermusic_0", 6);
        
        CameraUpdateEvent = EndOfMatchCameraUpdate;
        EndOfMatchCamera(true);
        
        var profile = profileManager.Profile;
        TournamentMatchResult matchResult = profile.MatchComplete();
        if (matchResult != null)
        {
            tournamentResult = matchResult;
        }
        
        profileManager.Save(profileManager.Profile);
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    #endregion

    /// <summary>
    /// Explodes any stumps the ball touches, but only the batting-end stumps count as bowled. The
    /// bowling-end stumps fall without a wicket.
    /// </summary>
    void StumpsCollisionTest()
    {
        for (int i = 0; i < Stumps.Length; i++)
        {
            // While the striker can still play the ball and it has not been hit, the batting-end
            // stumps are skipped, so contact there is not tested yet.
            if (i == BattingEnd && Batters.Striker.CanHitBall && !Ball.BallHit)
                continue;

            Stumps stumps = Stumps[i];
            bool collides = stumps.TestBallCollision(Ball);
            if (collides)
            {
                stumps.Explode(Ball);
                if (i == BattingEnd)
                {
                    Batting_OutBowled();
                }
            }
        }
    }
    /// <summary>
    /// Ends a delivery once a ball already scored as a four or six crosses the rope. Ball_HitEvent
    /// has set that score earlier.
    /// </summary>
    void BoundaryTest()
    {
        Fielder bowler = Fielders.GetCurrentBowler();
        
        // Nothing is tested while the ball is still on the bowler's delivery trajectory, or when
        // there is no bowler or trajectory.
        if (bowler == null || Ball.CurrentTrajectory == null || Ball.CurrentTrajectory == Fielders.GetCurrentBowler().Trajectory)
            return;
        
        DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
        int score = deliveryData.Score;
        // Only scores of 4 or more, which Ball_HitEvent sets for boundaries, are checked.
        if (score >= 4)
        {
            if (score < 4)
                return;
        
            if (score >= 4)
            {
                Vector3 endPosition = Ball.Position[1];
                Vector3 startPosition = Ball.Position[0];
                
                float startPositionBoundary = BoundaryCheck(startPosition, BoundaryType.Rope);
                float endPositionBoundary = BoundaryCheck(endPosition, BoundaryType.Rope);
                
                // Triggers on the step where the ball crosses the rope. For example, a start at z
                // = 60 gives 60/65.5 ≈ 0.92, and an end at z = 70 gives ≈ 1.07, so it fires once.
                if(startPositionBoundary <= 1f && endPositionBoundary > 1f)
                {
                    Batters.StopRunning();
                    GameStateMachine.ChangeState(StateUpdateScore, true);
                }            
            }
        
        }
        
    }

    /// <summary>
    /// Decides the outcome of a bat hit from the new trajectory. An intercepted ball that is not
    /// caught earns runs from the fielding time. An uncaught ball landing beyond the rope earns 6,
    /// and one crossing it after bouncing inside earns 4. Anything else earns 0. The score is
    /// stored in the current delivery data.
    /// </summary>
    void Ball_HitEvent()
    {
        Ball.BallHit = true; //don't want it to do the wicket animation when dismissed by LBW.

        // BoundaryCheck returns 1 on the rope ellipse and above 1 outside it, so these two ratios
        // decide six or four.
        Vector3 firstBouncePosition = Ball.GetFirstBouncePosition();
        float firstBounceBoundary = BoundaryCheck(firstBouncePosition, BoundaryType.Rope);

        Vector3 endPosition = Ball.CurrentTrajectory.GetPositionAt(Ball.CurrentTrajectory.Duration);
        float endPositionBoundary = BoundaryCheck(endPosition, BoundaryType.Rope);
        
        DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
        
        int score = 0;

        bool safeBoundary;
        Fielders.InterceptType interceptType;
        float fieldTime;
        bool caught;

        MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
        TeamData bowlingTeam = matchData.BowlingTeam;
        // Stops the keeper's interception, because the ball is now on the hit trajectory.
        Fielders.fielders[bowlingTeam.PlayerIndexKeeper].StopIntercepting(); //in case the keeper interecpted the bowl, but then batter plays it.
        
        // A batter who can no longer hit the ball gets no runs from this event. The stumps check
        // at the end handles that case.
        if(Batters.Striker.CanHitBall)
        {
            // If the hit trajectory passes through the batting-end stumps, no fielding or runs are
            // worked out here. StumpsCollisionTest handles the stumps as the ball reaches them.
            bool collides = Stumps[BattingEnd].TestTrajectoryIntersection(Ball.CurrentTrajectory);
            if (!collides) {
            
                Fielder fielder = Fielders.FieldBall (out safeBoundary, out interceptType, out fieldTime, out caught);
                
                // Pitch grows with ball speed: a speed of 35 gives 0.95 + 20/100 = 1.15.
                float hitPitch = 0.95f + ((Ball.Speed - 15f)/(100f));
                
                if (interceptType == Fielders.InterceptType.Intercept)
                {
                    if (!caught)
                    {
                         
                        BallTrajectory trajectory = Ball.CurrentTrajectory;
                        float fieldInterceptTime = fielder.CatchAnimationParameters.trajectoryInterceptTime;
                        Vector3 fieldInterceptPos = trajectory.GetPositionAt(fieldInterceptTime);
                        Vector3 fieldInterceptPos2D = new Vector3(fieldInterceptPos.x, 0f, fieldInterceptPos.z);
                        // Horizontal distance of the intercept point from the origin, divided by
                        // 30, is added to the intercept time.
                        float catchRunTime = Vector3.Distance(fieldInterceptPos2D, Vector3.zero)/(30f); 
                        float totalCatchTime = fieldInterceptTime + catchRunTime;
                        
                        // Truncates to whole runs. For example, intercept time 3.0 at 60 units out
                        // gives 3.0 + 2.0 = 5.0, and 5.0 / 2.476 ≈ 2.02 gives 2 runs; a total of
                        // 2.3 gives 0.
                        int runs = (int)(totalCatchTime / 2.4763372f); // runs they get before ball is delivered to the bowler.
                        
                        if (runs > 0)
                        {
                            Batters.Run(runs);
                            score = runs;
                            
                            // Crowd Manager
                            if (CrowdManager != null) CrowdManager.Runs();
                        }
                    }
                    
                    AudioSource ball_hit = AudioManager.Instance.PlaySound("sfx_ball_bathit_light_01", "SFX");
                    ball_hit.pitch = hitPitch;
                    ball_hit.volume = 1f;
                    
                }
                else
                {
                    // First bounce beyond the rope means six. For example, a bounce at (0, 0, 70)
                    // gives 70/65.5 ≈ 1.07.
                    if (firstBounceBoundary > 1.0f)
                    {
                        Batters.Run(6);
                        score = 6;
                        
                        // Crowd Manager
                        if (CrowdManager != null) CrowdManager.Boundary();
                        
                        AudioSource ball_hit = AudioManager.Instance.PlaySound("sfx_ball_bathit_heavy_01", "SFX");
                        ball_hit.pitch = hitPitch;
                        ball_hit.volume = 1f;

                        
                        Invoke("StartFlameJets", 1.0f);
                        AudioManager.Instance.PlaySoundRandom("sfx_crowd_cheer_0",3);
                        
                        Invoke("DelayedSounds6", 1f);
                   
                        // Fireworks
                        fieldTime -= 0.2f;
                        // Fireworks start 0.2 s before the fielding time returned by FieldBall; a
                        // result below zero is clamped so they start immediately.
                        if (fieldTime < 0 )
                            fieldTime = 0;
                        
                        Invoke("PlayFireworksEffect", fieldTime);

                    }
                    else if (firstBounceBoundary <= 1.0f && endPositionBoundary > 1.0f)
                    {   
                        // Bounced inside the rope but ends outside it: four. For example, a bounce
                        // at z = 40 (≈ 0.61) and an end at z = 80 (≈ 1.22).
                        Batters.Run(4);
                        score = 4;
                        
                        // Crowd Manager
                        if (CrowdManager != null) CrowdManager.Boundary();
                        
                        
                        AudioSource ball_hit = AudioManager.Instance.PlaySound("sfx_ball_bathit_heavy_01", "SFX");
                        ball_hit.pitch = hitPitch;
                        ball_hit.volume = 1f;
                        
                        Invoke("StartFlameJets", 1.0f);
                        AudioManager.Instance.PlaySoundRandom("sfx_crowd_cheer_0",3);
                        Invoke("DelayedSounds4", 1f);


                    }
                }
            }
        }
        
        // Assign score before checking stump to see if it is an out
        if (deliveryData.Type == DeliveryType.Wide)
            deliveryData.Type = DeliveryType.Normal;
        
        // A wide that was hit becomes a normal delivery before the score is stored, so the score
        // display treats it as a played ball.
        deliveryData.Score = score;
        
        Profile.SetCurrentDeliveryData(deliveryData);
        
        
        
        // Stumps
        if (!Batters.Striker.CanHitBall && deliveryData.Type != DeliveryType.LBW)
        {
            // When the striker can no longer hit and the delivery is not LBW, a trajectory that
            // misses the stumps ends the delivery at once. One that hits them is left to
            // StumpsCollisionTest.
            bool collides = Stumps[BattingEnd].TestTrajectoryIntersection(Ball.CurrentTrajectory);
            if (!collides)
            {            
                DeliveryComplete();
            }
        }
    }
    
    /// <summary>
    /// Called by name through Invoke one second after a four.
    /// </summary>
    void DelayedSounds4()
    {
        AudioManager.Instance.AudioAdjustPitchRandom(AudioManager.Instance.PlaySound("sfx_crowd_applause_01", "SFX"), UE.Random.Range(0.8f, 1.2f));
    }
    /// <summary>
    /// Called by name through Invoke one second after a six or a wicket.
    /// </summary>
    void DelayedSounds6()
    {
        AudioManager.Instance.PlaySoundRandom("sfx_loudspeakermusic_0", 6);
    }
    
    /// <summary>
    /// Advances match data, passing -1 when no fielder took a catch. It also clears the per-ball
    /// fireworks guard and catcher, so both must be read before this call.
    /// </summary>
    void UpdateMatchProgress()
    {
        int catchingPlayerIndex = -1;
        if (catchingFielder != null)
            catchingPlayerIndex = catchingFielder.PlayerIndex;
        
        matchData.Progress(catchingPlayerIndex);
        
        playingFireworksEffect = false;
        
        catchingFielder = null;
    }
    
    void BatsmanOutCameraUpdate()
    {
        BatsmanOutCamera();
    }
    
    /// <summary>
    /// Resets the camera's local position so it sits at its parent, then aims at the striker's
    /// spine. The instant flag teleports the camera; otherwise it moves there smoothly.
    /// </summary>
    void BatsmanOutCamera(bool instant = false)
    {
        // Look At Striker
        Vector3 batsmanSpine = Batters.Striker.Spine.position;
        Transform camTransform = GameCamera.transform;
        
        camTransform.localPosition = Vector3.zero;
        Vector3 cameraPosition = camTransform.position;
        
        Vector3 lookForward = (batsmanSpine - cameraPosition).normalized;
        
        if (instant)
        {
            GameCamera.Teleport(cameraPosition, lookForward, 3.5f);
        }
        else
        {
            GameCamera.UpdateTransform(cameraPosition, lookForward, 5.0f, 3.5f);
        }
    }
    
    void NewBatsmanCameraUpdate()
    {
        NewBatsmanCamera();
    }
    
    /// <summary>
    /// Same placement and aim as BatsmanOutCamera, used while the new batter walks on.
    /// </summary>
    void NewBatsmanCamera(bool instant = false)
    {
        // Look At Striker
        Vector3 batsmanSpine = Batters.Striker.Spine.position;
        Transform camTransform = GameCamera.transform;
        
        camTransform.localPosition = Vector3.zero;
        Vector3 cameraPosition = camTransform.position;
        
        Vector3 lookForward = (batsmanSpine - cameraPosition).normalized;
        
        if (instant)
        {
            GameCamera.Teleport(cameraPosition, lookForward, 3.5f);
        }
        else
        {
            GameCamera.UpdateTransform(cameraPosition, lookForward, 5f, 3.5f);
        }
    }
    
    /// <summary>
    /// Goes straight to the end-of-match state without TransitionTo, so no fade check or save
    /// happens here.
    /// </summary>
    void MatchComplete()
    {
            GameStateMachine.ChangeState(StateEndOfMatch, true);
    }
    
    /// <summary>
    /// Decides what follows a completed innings. In normal play, after the first team's innings the
    /// teams swap for the second; after the second, a tie leads to a super over and any other
    /// result ends the match. In a super over the roles are reversed: TeamBattingFirst's innings is
    /// the deciding one, and a tied super-over score swaps teams and starts another super over.
    /// </summary>
    void EndInnings()
    {
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        var matchData = profile.GetCurrentMatchData();
        
        TeamData battingTeam = matchData.BattingTeam;
        
        if (matchData.SuperOver)
        {
            if (battingTeam == matchData.TeamBattingFirst)
            {
                TeamData battingTeamSuperOver = matchData.TeamBattingSecond;
                if (battingTeam.SuperOver.Score == battingTeamSuperOver.SuperOver.Score)
                {
                    matchData.SwapTeams();
                    MatchCompleteSuperOver();
                }
                else
                {
                    MatchComplete();
                }
            }
            else
            {
                matchData.SwapTeams();
                InningsComplete();
            }
        }
        else
        {
            if (battingTeam != matchData.TeamBattingFirst)
            {
                TeamData battingTeamInnings = matchData.TeamBattingFirst;
                if (battingTeam.Score == battingTeamInnings.Score)
                {   
                    MatchCompleteSuperOver();
                }
                else
                {
                    MatchComplete();
                }
            }
            else
            {
                matchData.SwapTeams();
                InningsComplete();
            }
        }
    }
    
    /// <summary>
    /// Flags and resets the match for a super over, then shows the super-over screen under a fade
    /// and saves. Its continue button starts StateSuperOver through TransitionTo.
    /// </summary>
    void MatchCompleteSuperOver()
    {
        matchData.SuperOver = true;
        matchData.ResetForSuperOver();
        
        StartCoroutine(MatchCompleteSuperOverCoroutine());
    }
    
    IEnumerator MatchCompleteSuperOverCoroutine()
    {
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        var matchData = profile.GetCurrentMatchData();
        
        ScreenManager screenManager = ScreenManager.Instance;
        
        yield return screenManager.FadeDown();
        
        HideHUD();
        
        screenSuperOver.Enable();
        
        profileManager.Save(profileManager.Profile);
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    /// <summary>
    /// Enters the end-of-innings state directly, without TransitionTo.
    /// </summary>
    void InningsComplete()
    {
            GameStateMachine.ChangeState(StateEndOfInnings, true);
    }
    
    /// <summary>
    /// Starts a state change only when the screen fade is fully up, so calls made during a fade are
    /// dropped.
    /// </summary>
    void TransitionTo(State state, bool saveGame = false, Action fadeComplete = null)
    {
        // Early out if there is an action in progress
        ScreenManager.FadeState fadeState = ScreenManager.Instance.CurrentFadeState;
        // Any fade state other than Up, such as fading or down, drops the request here.
        if (fadeState != ScreenManager.FadeState.Up)
            return;


        StartCoroutine(TransitionToCoroutine(state, saveGame, fadeComplete));
    }

    /// <summary>
    /// Covers the change either with queued HUD transitions or with a plain fade. It saves once if
    /// asked, switches to the target state unless the innings has ended, and then either reveals
    /// the scene or hands over to EndInnings.
    /// </summary>
    IEnumerator TransitionToCoroutine(State state, bool saveGame, Action fadeComplete)
    {
        ScreenManager screenManager = ScreenManager.Instance;

        bool playedTransition = false;
        // With nothing queued, the change is hidden behind a full fade down.
        if (ScreenHUD.TransitionQueue.Count == 0)
        {
            yield return screenManager.FadeDown();
        }
        else
        {
            playedTransition = true;
            ScreenHUD.TransitionAnimator.SetTrigger("play");

            while (ScreenHUD.TransitionQueue.Count > 0)
            {
                if (!ScreenHUD.PlayingTransition)
                    ScreenHUD.PlayTransition();
                
                // The save runs during the transition's pause moment with the ball animation
                // frozen. Clearing saveGame ensures the save happens only once.
                if (ScreenHUD.TransitionPause && saveGame)
                {
                    ScreenHUD.TransitionBallAnimator.speed = 0.0f;
                    
                    SaveProfile();
                    saveGame = false;

                    yield return null;
                    
                    ScreenHUD.TransitionBallAnimator.speed = 1.0f;
                }
                
                yield return null;
            }
        }

        // Save game
        if (saveGame)
        {
            // Covers a fade with no transition, or a transition that never reached its pause
            // point.
            SaveProfile();
        }
        
        // Set next structure
        ScreenManager.Instance.ScreenBackground.Disable();
        
        // The completion callback, which the innings-end and super-over continue buttons use to
        // hide their screens, runs only on the plain-fade path.
        if ((playedTransition==false) && (fadeComplete != null) ) 
        {
            fadeComplete();
        }
        
        if (playedTransition)
        {
            // Waits until the transition reaches its fade-out point or stops playing before
            // changing state behind it.
            while (ScreenHUD.PlayingTransition && !ScreenHUD.TransitionStartFadeOut)
            {
                yield return null;
            }
        }


        // At the end of an innings the target state is skipped, because EndInnings chooses the
        // next state below.
        if (! matchData.EndOfInnings)
        {
            GameStateMachine.ChangeState(state, true);
            ScreenHUD.PreDeliveryReset();

            yield return null;
        }


        // The plain-fade path fades back up only when play continues. EndInnings starts its own
        // fades through the next state.
        if (! playedTransition)
        {
            if (matchData.EndOfInnings)
            {
                EndInnings();
            }
            else
            {
                yield return screenManager.FadeUp();
            }
        }
        else
        {
            if (matchData.EndOfInnings)
            {
                EndInnings();
            }

            // The "out" trigger plays the transition's exit after the state change.
            ScreenHUD.TransitionAnimator.SetTrigger("out");
        }
    }
    
    /// <summary>
    /// Saves only while the match is not complete, then unloads unused assets and forces a garbage
    /// collection, which can cause a visible hitch.
    /// </summary>
    public void SaveProfile()
    {
        // Save game
        var profileManager = ProfileManager.Instance;
        
        if (!matchData.CheckForMatchComplete())
        {
            profileManager.Save(profileManager.Profile);
        }
        
        //UNITY 5 MEMORY LEAK FIX
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    
    /// <summary>
    /// Only acts in the delivery state, so a second call from the fielded event or Ball_HitEvent
    /// after the state has changed does nothing.
    /// </summary>
    public void DeliveryComplete()
    {
        if (GameStateMachine.CurrentState == StateDelivery)
        {
            GameStateMachine.ChangeState(StateUpdateScore, true);
        }
    }
    
    /// <summary>
    /// matchData.Over() reports whether the over was a maiden. A maiden is always announced. A
    /// plain over is announced only if the innings continues, so the last over of an innings queues
    /// nothing unless it was a maiden.
    /// </summary>
    void ShowOver()
    {
        var maidenOver = matchData.Over();
        
        if (maidenOver)
        {
            ScreenHUD.QueueTransition("MAIDEN\nOVER!", 2.0f, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex],
                Color.white);
        }
        else if (!matchData.EndOfInnings)
        {
            ScreenHUD.QueueTransition("OVER", 2.0f, PlayerDatabase.TeamColors[matchData.BowlingTeam.TeamIndex],
                Color.white);
        }
    }
    
    /// <summary>
    /// Shared by the new-batsman, score and non-wicket paths. Over-end handling happens before the
    /// transition, so the queued over text plays as part of it.
    /// </summary>
    void ScoreComplete()
    {
        if (matchData.EndOfOver)
        {
            Batters.ResetDeliveryMemory();
            
            ShowOver();
        }
        
        TransitionTo(StateDelivery, true);
    }
    
    /// <summary>
    /// The delivery is marked caught before the catcher is stored and the wicket state entered.
    /// WicketCoroutine then reads the catcher before UpdateMatchProgress clears it.
    /// </summary>
    public void Batting_OutCaught(Fielder catchingFielder)
    {
        TrySetWicket(DeliveryType.Caught);
        this.catchingFielder = catchingFielder;
        GameStateMachine.ChangeState(StateWicket, true);
        
        // Crowd Manager
        if (CrowdManager != null) CrowdManager.Wicket();

        AudioManager.Instance.PlaySoundRandom("sfx_crowd_cheer_0", 3);
        AudioManager.Instance.PlaySoundRandom("sfx_loudspeakermusic_0",6);
        
        Invoke("DelayedSounds6", 1f);
    }
    
    /// <summary>
    /// Enters the wicket state without calling TrySetWicket. It plays an appeal sound matching the
    /// batting team's gender, then hands the camera to the bowler's wicket tracking.
    /// </summary>
    public void Batting_OutLBW()
    {
        GameStateMachine.ChangeState(StateWicket, true);

        // Crowd Manager
        if (CrowdManager != null) CrowdManager.Wicket();

        if (matchData.BattingTeam.Gender == Gender.Male)
            AudioManager.Instance.AudioAdjustVolume(AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_appeal_", 3), 1.0f);
        else
            AudioManager.Instance.AudioAdjustVolume(AudioManager.Instance.PlaySoundRandom("sfx_fieldingteam_f_appeal_", 3), 1.0f);
            
        AudioManager.Instance.PlaySoundRandom("sfx_crowd_cheer_0", 3);
        AudioManager.Instance.PlaySoundRandom("sfx_loudspeakermusic_0", 6);
        
        Invoke("DelayedSounds6", 1f);

        
        CameraUpdateEvent = Fielders.BowlerFielder.TrackBatsmanWicketCameraUpdate;
    }
    
    /// <summary>
    /// Called from StumpsCollisionTest when the batting-end stumps are hit. It marks the delivery
    /// bowled and enters the wicket state in the same frame.
    /// </summary>
    void Batting_OutBowled()
    {
        TrySetWicket(DeliveryType.Bowled);
        GameStateMachine.ChangeState(StateWicket, true);

        // Crowd Manager
        if (CrowdManager != null) CrowdManager.Wicket();

        AudioManager.Instance.PlaySoundRandom("sfx_crowd_cheer_0", 3);
        AudioManager.Instance.PlaySoundRandom("sfx_loudspeakermusic_0", 6);
        
        Invoke("DelayedSounds6", 1f);
            

        // Track batsman
        CameraUpdateEvent = Fielders.BowlerFielder.TrackBatsmanWicketCameraUpdate;
    }
    
    /// <summary>
    /// Freezes time through Paused before opening the menu; SceneUpdate stops until resume or quit.
    /// </summary>
    public void SelectMenu()
    {
        Paused = true;
        
        EnablePauseMenu();
    }

    void EnablePauseMenu()
    {
        // Show Pause Menu
        screenPauseMenu.Enable();
        
        // Hide Hud
        HideHUD();
    }
    
    void DisablePauseMenu()
    {
        // Hide Pause Menu
        screenPauseMenu.Disable();
    }

    /// <summary>
    /// Closes the menu, restores the time scale and brings the HUD back.
    /// </summary>
    void PauseMenuSelectedResume()
    {
        DisablePauseMenu();
        
        Paused = false;
        
        // Show Hud
        ShowHUD();
    }

    void PauseMenuSelectedOptions()
    {
        StartCoroutine(PauseMenuSelectedOptionsCoroutine());
    }
    
    /// <summary>
    /// Swaps the pause menu for the options screen under a fade, waiting one frame before fading
    /// back up. The game stays paused throughout.
    /// </summary>
    IEnumerator PauseMenuSelectedOptionsCoroutine()
    {
        var screenManager = ScreenManager.Instance;
            
        yield return screenManager.FadeDown();
        
        DisablePauseMenu();
        
        ScreenOptions_Enable();
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }

    void PauseMenuSelectedStats()
    {
        StartCoroutine(PauseMenuSelectedStatsCoroutine());
    }
    
    /// <summary>
    /// Shows the scorecard with the screen background enabled. Its exit handler returns to the
    /// pause menu, because the state is then neither innings end nor match end.
    /// </summary>
    IEnumerator PauseMenuSelectedStatsCoroutine()
    {
        var screenManager = ScreenManager.Instance;
            
        yield return screenManager.FadeDown();

        EnableStats();
        ScreenManager.Instance.ScreenBackground.Enable();

        yield return null;
        
        yield return screenManager.FadeUp();
    }

    void PauseMenuSelectedTutorial()
    {
        StartCoroutine(PauseMenuSelectedTutorialCoroutine());
    }
    
    /// <summary>
    /// Opening the tutorial here leaves the seen flags true, so its continue handler reopens the
    /// pause menu.
    /// </summary>
    IEnumerator PauseMenuSelectedTutorialCoroutine()
    {
        DisablePauseMenu();
        
        screenTutorial.Enable();
        
        yield return null;
    }
    
    void PauseMenuSelectedQuit()
    {
        // Reset save game
        profile.PlayingTournamentMatch = false;
        
        // Go to Main Menu Structure
        var sceneManager = SceneManager.Instance;
        // The callback resets Paused, restoring the time scale, which would otherwise stay 0 into
        // the loaded scene.
        sceneManager.LoadScene("SceneStructure", 0.25f, () =>
        {
            Paused = false;
        },
        LoadingScreen.Type.Normal);
    }
    
    #region"ScreenOptions" State
    
    /// <summary>
    /// The back button listeners are cleared before adding one, so repeated visits do not stack
    /// handlers on the shared nav bar.
    /// </summary>
    void ScreenOptions_Enable()
    {
        // Show ScreenOptions
        screenOptions.Enable(false);
        
        // Show NavBar
        ScreenNavBar.Enable();
        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonBack.onClick.AddListener(ScreenOptions_OnBackClicked);
    }
    
    void ScreenOptions_Disable()
    {
        // Disable ScreenOptions
        screenOptions.Disable();
        
        // Hide NavBar
        ScreenNavBar.Disable();
        // RemoveAllListeners already removes the back handler; the specific removal after it
        // changes nothing.
        ScreenNavBar.ButtonBack.onClick.RemoveAllListeners();
        ScreenNavBar.ButtonBack.onClick.RemoveListener(ScreenOptions_OnBackClicked);
    }

    /// <summary>
    /// Going back plays a sound, closes options and the nav bar, and returns to the pause menu; the
    /// game remains paused.
    /// </summary>
    void ScreenOptions_OnBackClicked()
    {
        AudioManager.Instance.PlaySound("sfx_frontend_back_01", "SFX");
        
        ScreenOptions_Disable();
        
        EnablePauseMenu();
    }
    #endregion
    
    #region"ScreenStats" State
    
    /// <summary>
    /// Swaps the pause menu for the scorecard; the caller fades around it.
    /// </summary>
    void EnableStats()
    {
        // Disable ScreenPauseMenu
        DisablePauseMenu();
    
        // Show ScreenStats
        screenScorecard.Enable();
    }
    #endregion

    void InitialiseBattingCamera()
    {
        Vector3 s =  Batters.Striker.transform.position;
        Vector3 f =  Batters.Striker.transform.forward;
        // Places the camera 4.25 units behind the striker along his facing and 1.5 units above
        // him, looking the way he faces.
        Vector3 p = s - ((f * 4.25f) - Vector3.up * 1.5f);
        Vector3 d = f;
        
        GameCamera.Teleport(p, d, 50f);
    }
    /// <summary>
    /// Tracks the ball once it is on the striker's trajectory, keeping the camera where it is.
    /// Otherwise it eases back to the position behind the striker.
    /// </summary>
    void UpdateBattingCamera()
    {
        if (Ball.CurrentTrajectory == Batters.Striker.Trajectory)
        {
            CameraTrackBall(GameCamera.transform.position);
        }
        else
        {
            Vector3 s =  Batters.Striker.transform.position;
            Vector3 f =  Batters.Striker.transform.forward;
            Vector3 p = s - ((f * 4.25f) - Vector3.up * 1.5f);
            Vector3 d = f;
            GameCamera.UpdateTransform(p, d, 5f, 30f);
        }
    }
    /// <summary>
    /// Aims from the given position toward the ball. The vertical component is clamped to zero or
    /// above, so the camera never tilts downward, and the forward vector is not normalised again
    /// after the clamp.
    /// </summary>
    public void CameraTrackBall(Vector3 cameraPosition, bool instant = false)
    {
        BallTrajectory trajectory = Ball.CurrentTrajectory;
        Vector3 ballPosition = Ball.transform.position;
        // Passed as the third argument to UpdateTransform. It falls from 11 at the start of the
        // trajectory to 1 at its end; halfway gives 1 + 10 × 0.5 = 6.
        float ballTrajectoryTime =  1f + 10f * (1f - (Ball.CurrentTrajectoryTime / trajectory.Duration)); 
        
        // Modify for trajectories that are short so that the camera looks
        // at the ball from the ground if above line
        if (Ball.CurrentTrajectoryTime > trajectory.Parabolas[0].Duration)
        {
            // Once the ball is past the first parabola, the camera aims at the ground point
            // beneath it.
            ballPosition.y = 0.0f;
        }
        
        // Calculate camera looking direction
        Vector3 cameraForward = (ballPosition - cameraPosition).normalized;
        
        // Bias
        cameraForward.y = Mathf.Max(cameraForward.y, 0f);
        
        // Update Camera
        if (instant)
            GameCamera.Teleport(cameraPosition, cameraForward, 30.0f);
        else
            GameCamera.UpdateTransform(cameraPosition, cameraForward, ballTrajectoryTime, 30.0f);
    }


    
    void ShowHUD()
    {
        ScreenHUD.Enable();
    }

    void HideHUD()
    {
        ScreenHUD.Disable();
    }

    /// <summary>
    /// Parameterless form so it can be called by name through Invoke after a six.
    /// </summary>
    public void PlayFireworksEffect()
    {
        PlayFireworksEffect(false);
    }
    
    /// <summary>
    /// Plays the fireworks and their sounds in the batting team's colour, or in the match winner's
    /// colour at match end.
    /// </summary>
    void PlayFireworksEffect(bool endOfInnings = false)
    {
        Fielder bowler = Fielders.GetCurrentBowler();
        
        // Determine whether to play fireworks effect or not
        if (!endOfInnings)
        {
            // During play, nothing fires while the ball is still on the bowler's delivery
            // trajectory or has no trajectory.
            if (Ball.CurrentTrajectory == null || (bowler != null && Ball.CurrentTrajectory == bowler.Trajectory))
                return;
        }

        // Early our if paying a firework effect right now
        if (playingFireworksEffect)
            return;
            
        // Stays set until UpdateMatchProgress or EndOfMatchFireworks clears it, so at most one
        // burst per ball.
        playingFireworksEffect = true;
        
        // Fireworks direction from batter to ball
        Vector3 batterPositionFlat = Batters.Striker.transform.position;
        batterPositionFlat.y = 0.0f;
        
        Vector3 endPosition = Ball.Position[1];
        Vector3 endPositionFlat = endPosition;
        endPositionFlat.y = 0.0f;
        
        Vector3 direction = (endPositionFlat- batterPositionFlat).normalized;

        // Team Color
        Color teamColor = PlayerDatabase.TeamColors[matchData.BattingTeam.TeamIndex];
        
        if (!endOfInnings)
        {
        }
        else
        {
            // Picks the winner's colour. A main-score tie is settled by super-over score; a tie
            // there too gives the team that bowled first.
            TeamData teamBattingFirst = matchData.TeamBattingFirst;
            TeamData teamBowlingFirst = matchData.GetOtherTeam(teamBattingFirst);
            
            if (teamBattingFirst.Score == teamBowlingFirst.Score)
            {
                if (teamBattingFirst.SuperOver.Score > teamBowlingFirst.SuperOver.Score)
                {
                    teamColor = PlayerDatabase.TeamColors[teamBattingFirst.TeamIndex];
                }
                else
                {
                    teamColor = PlayerDatabase.TeamColors[teamBowlingFirst.TeamIndex];
                }
            }
            else
            {
                if (teamBattingFirst.Score > teamBowlingFirst.Score)
                {
                    teamColor = PlayerDatabase.TeamColors[teamBattingFirst.TeamIndex];
                }
                else
                {
                    teamColor = PlayerDatabase.TeamColors[teamBowlingFirst.TeamIndex];
                }
            }

        }
        
        // Play fireworks effects
        for (int i = 0; i < FireworksEffects.Length; i++)
        {
            ParticleSystem effect = FireworksEffects[i];
            // Only the first two effects are tinted: effect 0 at half the team colour and effect 1
            // at 1.5 times it. The material is shared, so every renderer using it changes.
            if (i < 2)
            {

                // Particle sprite emitter color
                UE.Renderer rend = effect.GetComponent<Renderer>();
                UE.Material material = rend.sharedMaterial;
                material.SetColor("_TintColor", teamColor * (i + 0.5f));
            }
            
            // Clearing first restarts an effect that is still playing from a previous burst.
            effect.Clear(); 
            effect.Play();
        }
        
        StartCoroutine( FireworksAudio () );
    }

    /// <summary>
    /// Three firework sounds: one after 0.6 s, then two more each after a random gap of 0.3 to 0.75
    /// s.
    /// </summary>
    public IEnumerator FireworksAudio() {
        yield return new WaitForSeconds(0.6f);
        AudioManager.Instance.PlaySoundRandom("sfx_fireworks_0", 3);
        yield return new WaitForSeconds(UE.Random.Range(0.3f,0.75f)); 
        AudioManager.Instance.PlaySoundRandom("sfx_fireworks_0", 3);
        yield return new WaitForSeconds(UE.Random.Range(0.3f,0.75f));
        AudioManager.Instance.PlaySoundRandom("sfx_fireworks_0", 3);
    }

    /// <summary>
    /// Ground distance from the striker to the ball's end position, rounded to whole units for the
    /// HUD.
    /// </summary>
    void UpdateBallHitDistance()
    {
        Vector3 batterPositionFlat = Batters.Striker.transform.position;
        batterPositionFlat.y = 0.0f;
        
        Vector3 endPosition = Ball.Position[1];
        Vector3 endPositionFlat = endPosition;
        endPositionFlat.y = 0.0f;
        
        float dist = Vector3.Distance(batterPositionFlat, endPositionFlat);
        ScreenHUD.UpdateCurrentDistance(Mathf.RoundToInt(dist));
    }
    
    
    
    // Public Methods
    public Fielder GetClosestFielder(Vector3 pos)
    {
        // Delegates to Fielders.
        return Fielders.GetClosestFielder(pos);
    }
    
    /// <summary>
    /// Normalised elliptical distance from the origin: 1 on the chosen boundary, below 1 inside,
    /// above 1 outside. For the rope, x = 27.5 on the axis gives 27.5/55 = 0.5.
    /// </summary>
    public float BoundaryCheck(Vector3 pos, BoundaryType type = BoundaryType.Rope)
    {
        if (type == BoundaryType.Rope)
            return Mathf.Sqrt(Mathf.Pow(pos.x, 2.0f) / Mathf.Pow(RopeDimensions.x * 0.5f, 2.0f) + Mathf.Pow(pos.z, 2.0f) / Mathf.Pow(RopeDimensions.y * 0.5f, 2.0f));
        else if (type == BoundaryType.FielderStop)
            return Mathf.Sqrt(Mathf.Pow(pos.x, 2.0f) / Mathf.Pow(FielderStopDimensions.x * 0.5f, 2.0f) + Mathf.Pow(pos.z, 2.0f) / Mathf.Pow(FielderStopDimensions.y * 0.5f, 2.0f));
		else
			return Mathf.Sqrt(Mathf.Pow(pos.x, 2.0f) / Mathf.Pow(StadiumDimensions.x * 0.5f, 2.0f) + Mathf.Pow(pos.z, 2.0f) / Mathf.Pow(StadiumDimensions.y * 0.5f, 2.0f));
    }
    /// <summary>
    /// Parameterless so Invoke can start the jets by name after a delay.
    /// </summary>
    public void StartFlameJets()
    {
        SetFlameJets(true);
    }
    /// <summary>
    /// Starting plays two random fire-burst sounds at volume 0.4 and plays every jet. Stopping
    /// clears existing particles before stopping, so no flames linger into the next ball.
    /// </summary>
    public void SetFlameJets(bool state)
    {
        if (state)
        {
            AudioManager.Instance.AudioAdjustVolume(AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_firebursts_v2_0", 3), 0.4f);
            AudioManager.Instance.AudioAdjustVolume(AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_firebursts_v2_0", 3), 0.4f);
        }
        
        for (int i = 0; i < FlameJetEffects.Length; i++)
        {
            ParticleSystem effect = FlameJetEffects[i];
            
            if (state)
            {
                effect.Play();
            }
            else
            {
                effect.Clear();
                effect.Stop();   
            }
        }
    }
    
    #region "Match Ending Scorecard/MOM" State
    
    /// <summary>
    /// Swaps the innings-end screen for the scorecard under a fade. The scorecard's exit sees
    /// StateEndOfInnings and brings the innings-end screen back.
    /// </summary>
    void ScreenInningsEnd_SelectedViewScoreCard()
    {
        StartCoroutine(ScreenInningsEnd_SelectedViewScoreCardCoroutine());
    }
    
    IEnumerator ScreenInningsEnd_SelectedViewScoreCardCoroutine()
    {
        var screenManager = ScreenManager.Instance;
        
        yield return screenManager.FadeDown();
        
        screenInningsEnd.Disable();
        
        // Show ScreenScorecard
        screenScorecard.Enable();
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    /// <summary>
    /// Same as the innings version, for the match-end screen; the exit sees StateEndOfMatch.
    /// </summary>
    void ScreenMatchEnd_SelectedViewScoreCard()
    {
        StartCoroutine(ScreenMatchEnd_SelectedViewScoreCardCoroutine());
    }
    
    IEnumerator ScreenMatchEnd_SelectedViewScoreCardCoroutine()
    {
        var screenManager = ScreenManager.Instance;
        
        yield return screenManager.FadeDown();
        
        screenMatchEnd.Disable();
        
        // Show ScreenScorecard
        screenScorecard.Enable();
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    /// <summary>
    /// The return screen depends on the current state. Innings end and match end go back to their
    /// own screen; any other state means the scorecard came from the pause menu.
    /// </summary>
    void ScreenScorecard_SelectedExit()
    {
        if (GameStateMachine.CurrentState == StateEndOfInnings)
            StartCoroutine(ScreenScorecard_SelectedExit_EndOfInningsCoroutine());
        else if (GameStateMachine.CurrentState == StateEndOfMatch)
            StartCoroutine(ScreenScorecard_SelectedExit_EndOfMatchCoroutine());
        else
            StartCoroutine(ScreenScorecard_SelectedDone());
    }

    IEnumerator ScreenScorecard_SelectedDone()
    {
        ScreenManager screenManager = ScreenManager.Instance;

        yield return screenManager.FadeDown();

        screenScorecard.Disable();
        EnablePauseMenu();

        yield return null;

        yield return screenManager.FadeUp();
    }
    
    IEnumerator ScreenScorecard_SelectedExit_EndOfInningsCoroutine()
    {
        ScreenManager screenManager = ScreenManager.Instance;

        yield return screenManager.FadeDown();

        screenScorecard.Disable();
        screenInningsEnd.Enable();

        yield return null;

        yield return screenManager.FadeUp();
    }
    
    IEnumerator ScreenScorecard_SelectedExit_EndOfMatchCoroutine()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        
        yield return screenManager.FadeDown();
        
        screenScorecard.Disable();
        screenMatchEnd.Enable();
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    /// <summary>
    /// The callback hides the innings-end screen only if TransitionTo takes the plain-fade path.
    /// </summary>
    void ScreenInningsEnd_SelectedContinue()
    {
        TransitionTo(StateNewInnings, true, () =>
        {
            screenInningsEnd.Disable();
        });
    }
    
    /// <summary>
    /// Fades down and shows a native rate dialog. OnRatePopUpClose loads the menu scene whichever
    /// button is pressed.
    /// </summary>
    IEnumerator ShowRatePopUpCoroutine()
    {
        yield return ScreenManager.Instance.FadeDown();
        

        var ratePopUp = new MobileNativeRateUs( "Like this game?","Please rate to support the Super Slam 2016 game!");
        ratePopUp.SetAppleId("YOUR_APPLE_APP_ID");
        ratePopUp.SetAndroidAppUrl("market://details?id=YOUR_ANDROID_APP_ID");
        ratePopUp.OnComplete += OnRatePopUpClose;
        ratePopUp.Start();
    }

    /// <summary>
    /// Offers the rate dialog only when the profile allows rating and the human won; otherwise it
    /// loads the menu scene straight away.
    /// </summary>
    void TransitionToStructureWithRatePopUp()
    {
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        
        // Check rating
        if (profile.CanRate() && matchData.HumanWon)
        {
            StartCoroutine(ShowRatePopUpCoroutine());
        }
        else
        {
            var sceneManager = SceneManager.Instance;
            sceneManager.LoadScene("SceneStructure", 0.25f, null, LoadingScreen.Type.Normal);
        }
    }

    /// <summary>
    /// A stored tournament result shows the tournament-complete screen first; its continue button
    /// then takes the same route to the menu.
    /// </summary>
    void ScreenMatchEnd_SelectedContinue()
    {
        if (tournamentResult != null)
        {
            StartCoroutine(TournamentResultsCoroutine());
        }
        else
        {
            TransitionToStructureWithRatePopUp();
        }
    }
    
    /// <summary>
    /// Rating or declining turns the prompt off for good. Reminding sets the reminder to three days
    /// from now. Any other result changes nothing. The menu scene loads in every case.
    /// </summary>
    void OnRatePopUpClose(MNDialogResult result)
    {
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        
        // parse the result
        switch(result)
        {
            //Rate button pressed
            case MNDialogResult.RATED:
                profile.RateEnabled = false;
                break;
            //Remind button pressed
            case MNDialogResult.REMIND:
                DateTime remindDate = DateTime.Now;
                profile.RateReminder = remindDate + new TimeSpan(3,0,0,0); //remind after 3 days
                break;
            //Declined button pressed
            case MNDialogResult.DECLINED:
                //no thanks on rate us
                profile.RateEnabled = false;
                break;
        }
        
        var sceneManager = SceneManager.Instance;
        sceneManager.LoadScene("SceneStructure", 0.25f, null, LoadingScreen.Type.Normal);
    }
    
    /// <summary>
    /// Swaps the match-end screen for the tournament-complete screen under a fade.
    /// </summary>
    IEnumerator TournamentResultsCoroutine()
    {
        var profileManager = ProfileManager.Instance;
        var screenManager = ScreenManager.Instance;
        
        yield return screenManager.FadeDown();
        
        screenMatchEnd.Disable();
        screenTournamentComplete.Enable();
        
        yield return null;
        
        yield return screenManager.FadeUp();
    }
    
    void ScreenTournamentComplete_SelectedContinue()
    {
        StartCoroutine(ScreenTournamentComplete_SelectedContinueCoroutine());
    }
    
    /// <summary>
    /// Fades down before leaving. If the rate dialog opens, ShowRatePopUpCoroutine fades down
    /// again.
    /// </summary>
    IEnumerator ScreenTournamentComplete_SelectedContinueCoroutine()
    {
        ScreenManager screenManager = ScreenManager.Instance;
        yield return screenManager.FadeDown();
        
        screenTournamentComplete.Disable();
        
        TransitionToStructureWithRatePopUp();
    }
    
    /// <summary>
    /// Starts the super-over innings through TransitionTo. The callback hides the super-over screen
    /// on the plain-fade path.
    /// </summary>
    void ScreenSuperOver_SelectedContinue()
    {
        TransitionTo(StateSuperOver, true, () =>
        {            
            screenSuperOver.Disable();
        });
    }
    
    #endregion
    
    #region "ScreenTutorial" State

    void ScreenTutorial_SelectedContinue()
    {
        StartCoroutine(ScreenTutorial_SelectedContinueCoroutine());
    }
    
    /// <summary>
    /// Closes the tutorial. If the seen flag for the current side is still false, a first-time
    /// tutorial coroutine is waiting and resumes play itself, so nothing else happens. Otherwise
    /// the tutorial was opened from the pause menu, which is shown again.
    /// </summary>
    IEnumerator ScreenTutorial_SelectedContinueCoroutine()
    {
        var screenManager = ScreenManager.Instance;
        
        // Disable
        screenTutorial.Disable();
        
        var profileManager = ProfileManager.Instance;
        var profile = profileManager.Profile;
        var matchData = profile.GetCurrentMatchData();
        
        // Was the batting tutorial
        if (matchData.HumanBatting && !profile.SeenBattingTutorial)
        {
        }
        // Was the bowling tutorial
        else if (!matchData.HumanBatting && !profile.SeenBowlingTutorial)
        {
        }
        // Show Pause Menu
        else
        {
            EnablePauseMenu();
        }

        yield return null;
    }
    #endregion
    
    /// <summary>
    /// Fades the delivery length marker. It does nothing when no TransitionManager instance exists.
    /// </summary>
    public void FadeDeliveryLength(bool up) {
        
        var transitionManager = TransitionManager.Instance;
        if (transitionManager == null)
            return;
        if(up) {
            // The callback sets the material alpha to the value it receives and the text alpha to
            // four times that, so at the larger listed value of 0.25 the text reaches full 1.0
            // opacity.
            TransitionManager.StartTransition(delegate(object alpha) {
                 float fAlpha = (float)alpha;
                 deliveryLengthMaterial.SetColor("_TintColor",new Color(1f, 1f, 1f, fAlpha));
                 for(int aux = 0; aux < deliveryLengthText.Length ; aux++) 
                    deliveryLengthText[aux].color = new Color(1f,1f,1f,4f * fAlpha);
            }, new object[]{ 0f, 0.25f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, null);
            deliveryLengthOn=true;
        }
        else {
            TransitionManager.StartTransition(delegate(object alpha) {
                 float fAlpha = (float)alpha;
                 deliveryLengthMaterial.SetColor("_TintColor",new Color(1f, 1f, 1f, fAlpha));
                  for(int aux = 0; aux < deliveryLengthText.Length ; aux++) 
                    deliveryLengthText[aux].color = new Color(1f,1f,1f,4f * fAlpha);
            }, new object[]{ 0.25f, 0.0f }, 0.25f, TransitionManager.TransitionSmooth, 1, 0f, null);
            deliveryLengthOn=false;
        }
        

    }
    
    #region "End Of Match State Camera"
    
    /// <summary>
    /// Assigned to CameraUpdateEvent at match end, so the camera keeps easing toward the same
    /// framing each frame.
    /// </summary>
    void EndOfMatchCameraUpdate()
    {
        EndOfMatchCamera();
    }
    
    /// <summary>
    /// Positions the camera 7 units along its parent's local z axis and aims it at the world point
    /// 20 units above the origin.
    /// </summary>
    void EndOfMatchCamera(bool instant = false)
    {
        Vector3 local = new Vector3(0f, 0f, 7f);
        
        Vector3 cameraPosition = GameCamera.transform.parent.localToWorldMatrix.MultiplyPoint(local);
        
        
        Vector3 cameraForward = new Vector3(0f, 20f, 0f) - cameraPosition;
        
        // Update Camera
        if (instant)
            GameCamera.Teleport(cameraPosition, cameraForward, 30.0f);
        else{
            GameCamera.UpdateTransform(cameraPosition, cameraForward, 30f, 30.0f);
        }
    }
    
    #endregion
    /// <summary>
    /// Called repeatedly by InvokeRepeating. Clearing the guard lets every call fire again, using
    /// the winner's colour, together with the flame jets.
    /// </summary>
    public void EndOfMatchFireworks() {
        playingFireworksEffect = false;
        PlayFireworksEffect(true);
        StartFlameJets();
    }
    
    
    
}
