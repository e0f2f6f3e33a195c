/*
 * Drives one player of the fielding side through a delivery: bowling the ball, keeping wicket or
 * fielding it. A StateMachine holds the bowler's states. In waiting to bowl, a human or AI
 * coroutine picks the target on the pitch and hands over to running in. The swipe states turn
 * pointer speed into a normalized power and pointer drag into a bowling direction. Bowl complete
 * follows once the animation's release event has run BowlBall, which builds the trajectory, alerts
 * keeper and striker and flags no-balls. Fielding runs separately in an intercept coroutine timed
 * against the ball's trajectory, and each stage installs a camera method on the scene's
 * CameraUpdateEvent. CustomUpdate must be called every frame: it samples input, advances the state
 * machine, then stores this frame's input as the previous frame's.
 */
using UnityEngine;
using System.Collections;

public class Fielder : MonoBehaviour
{
	/// <summary>
	/// Used as the natural speed of the strafe animations: the animator plays at runSpeed /
	/// KeeperStrafeSpeed. The same value is passed as the keeper's movement speed when catch
	/// parameters are computed.
	/// </summary>
	public const float KeeperStrafeSpeed = 2.7252f;
	/// <summary>
	/// The run animation plays at runSpeed / FielderRunSpeed, so a 7.3 m/s run plays at 1.0 and a
	/// 3.65 m/s run plays at 0.5.
	/// </summary>
	public const float FielderRunSpeed = 7.3f;
	public const float ReactionTime = 0.0f;

	// Catching
	public const float MaxCatchAnimationTime = 0.4f;

	// Bowling
	public const float MinBowlingSpeed = 13.0f; // m/s
	/// <summary>
	/// A human's normalized swipe speed of 0 to 1 maps linearly onto MinBowlingSpeed to
	/// MaxBowlingSpeed. For example, 0.5 gives 13 + 0.5 × 27 = 26.5 m/s before the pace multiplier.
	/// </summary>
	public const float MaxBowlingSpeed = 40.0f; // m/s
	public const float SuperBowlingSpeed = 70.0f; // m/s
	/// <summary>
	/// These limits clamp the bounce angle in BowlBall, spin using the first and pace the second.
	/// For AI bowlers they are scaled by 1.25 on Pro and 1.5 on Legend, so a Legend spinner can
	/// reach ±15 degrees.
	/// </summary>
	public const float MaxSpinAngle = 10.0f; // degrees
	public const float MaxSwingAngle = 5.0f; // degrees

	private const float physicalMaxSwipeDistance = 0.3f;

	#region Animation Constants
	private const float catchHighTimeIntoAnimWhenBallCaught = 0.275f;

	private const float keeperCatchTime = 0.5f;
	private const float keeperCatchAnimationEndTime = 1.7333333f;

	private const float fielderCatchWalkTime = 0.21666667f;
	private const float fielderCatchWalkAnimationEndTime = 1.6666666f;

	private const float fielderCatchHighTime = 0.16666667f;
	private const float fielderCatchHighAnimationEndTime = 1.5f;

	private const float fielderPickupTime = 0.64166665f;
	private const float fielderPickupAnimationEndTime = 1.6666666f;

	private const float fielderPickupRunningTime = 1.0666667f;
	private const float fielderPickupRunningAnimationEndTime = 3.5416667f;

	private const float fielderPickupCloseAndQuickTime = 0.15f;
	private const float fielderPickupCloseAndQuickAnimationEndTime = 1.175f;

	private const float minFieldCatchWalkHeight = 0.3f;
	private const float maxFieldCatchWalkHeight = 0.84f;
	private const float maxFieldCatchHigh = 1.8f;
	#endregion

	private const float BowlingPower = 0.0f;
	
	public Player Player;
	public Animator Animator;
	/// <summary>
	/// Start subscribes to this ball's HitEvent, so it has to be assigned before Start runs.
	/// OnDestroy checks it for null before unsubscribing.
	/// </summary>
	public Ball Ball { get; set; }
	/// <summary>
	/// Read by CustomiseAppearance, by Ball_HitEvent and by the human-input check in CustomUpdate,
	/// so it must be set before those run.
	/// </summary>
	public bool Bowler { get; set; }
	/// <summary>
	/// Set only through SetFieldingPosition. Keeper takes priority over Bowler when the appearance
	/// is chosen.
	/// </summary>
	public bool Keeper { get; private set; }
	public int PlayerIndex { get; set; }
	/// <summary>
	/// This single BallTrajectory is refilled for every delivery and for every fielder's toss.
	/// BowlCompleteCoroutine compares Ball.CurrentTrajectory with it by reference to tell whether
	/// the bowled ball is still on its delivery path.
	/// </summary>
	public BallTrajectory Trajectory;
	/// <summary>
	/// The ball is parented to the bowling hand. For the heels, BowlBall tests the heel on the side
	/// opposite the bowling hand for a no-ball.
	/// </summary>
	public Transform RightHand;
	public Transform LeftHand;
	public Transform RightHeel;
	public Transform LeftHeel;
	public Animator ArrowAnimator;
	/// <summary>
	/// Source of the animation events: the release event triggers BowlBall, the throw event
	/// releases a fielded ball, and footstep events play sounds.
	/// </summary>
	public BowlerAnimationEvents BowlerAnimationEvents;
	/// <summary>
	/// A visual rectangle positioned and scaled to match the area the arrow may be placed in.
	/// </summary>
	public Transform TargetArea;
	public TextMesh Label;
	public GameObject PlayerRing;
	public Transform BlobShadow;
	public Transform RootBone;

	// Fielding
	public float BowlingPowerMultiplier { get; set; }
	/// <summary>
	/// Must be filled in before Intercept is called. The intercept coroutine reads it at the start
	/// and again at several later points, so replacing it mid-intercept changes the run.
	/// </summary>
	public CatchAnimationParameters CatchAnimationParameters { get; set; }

	// State
	private StateMachine stateMachine;
	/// <summary>
	/// Pointer position in pixels at the start of the current swipe. CalculateBowlDirection
	/// measures the drag from here.
	/// </summary>
	private Vector2 initialMousePosition;
	private float initialMousePositionTime;
	private Vector2 initialPhysicalMousePosition;
	/// <summary>
	/// Pointer position in inches from the previous frame. CalculateBowlDistance measures per-frame
	/// swipe distance against it.
	/// </summary>
	private Vector2 previousPhysicalMousePosition;
	/// <summary>
	/// Swipe direction in the bowler's local ground plane, with x sideways and y forward. BowlBall
	/// turns it into the bounce angle.
	/// </summary>
	private Vector2 localBowlDirection;

	// States
	State stateBowlComplete;
	State stateWaitingToBowl;
	State stateRunningIn;
	State stateBowlSwipe;
	State statePostBowlSwipe;
	State stateFielding;

	/// <summary>
	/// Screen dots per inch, used to turn pixel positions into inches so swipe speed does not
	/// depend on the screen's resolution.
	/// </summary>
	float dpi;
	/// <summary>
	/// Horizontal plane at height zero with an upward normal. Pointer rays are intersected with it
	/// to find points on the pitch.
	/// </summary>
	Plane groundPlane;
	Vector2 mousePositionOffset;
	/// <summary>
	/// Distance in inches the pointer moved during the last sampled frame.
	/// </summary>
	float physicalSwipeDistance;

	/// <summary>
	/// World point on the pitch the delivery aims at. Human bowlers set it by dragging the arrow;
	/// AI bowlers get it from RandomizeTargetPosition.
	/// </summary>
	public Vector3 targetPosition;
	bool controlWithAI;
	/// <summary>
	/// mouseDown and previousMouseDown form a one-frame history. mouseDown true with
	/// previousMouseDown false marks a fresh press.
	/// </summary>
	bool previousMouseDown;
	bool mouseDown = false;
	Vector2 previousMousePosition;
	Vector2 mousePosition;

	/// <summary>
	/// Half-size of the human target area: 1.14375 m sideways (x) and 5 m along the pitch (z). The
	/// visual area is scaled to twice this.
	/// </summary>
	Vector3 targetAreaExtent;
	Vector3 targetAreaCenter;
	float difficultyLerp;
	
	public float NormalizedSwipeSpeedOfDelivery { get; private set; }

	SceneGameplay sceneGameplay;

	/// <summary>
	/// Becomes true once a human swipe actually moves. While it is false, BowlBall keeps the bounce
	/// angle at 0.
	/// </summary>
	bool validHumanBowlDirection;
	bool leftHanded;
#pragma warning disable 414
	/// <summary>
	/// Once set, the arrow keeps its last position between deliveries instead of jumping back to
	/// the area's centre.
	/// </summary>
	bool validArrowPosition = false;
#pragma warning restore 414
	/// <summary>
	/// Velocity state carried between frames by Vector3.SmoothDamp while the arrow is dragged. It
	/// is zeroed at each new press.
	/// </summary>
	Vector3 arrowAnimatorVelocity;

	/// <summary>
	/// Handle of the running intercept. It is non-null only while an intercept is in progress, and
	/// it is cleared when the intercept is stopped or finishes.
	/// </summary>
	Coroutine interceptCoroutine;

	BowlingType bowlingType;

	void Start()
	{
		// Pointer positions are divided by this value to measure swipes in inches.
		dpi = UnityEngine.Screen.dpi;

		sceneGameplay = SceneManager.Instance.CurrentScene as SceneGameplay;
		// Normal up, distance 0: the ground the arrow and swipe rays are projected onto.
		groundPlane = new Plane(Vector3.up, 0.0f);

		// FSM
		stateBowlComplete = new State(StateBowlComplete_Enter, StateBowlComplete_Update, StateBowlComplete_Exit);

		// Waiting to bowl only needs an enter callback, because the coroutine it starts moves on
		// to running in by itself.
		stateWaitingToBowl = new State(StateWaitingToBowl_Enter, null, null);
		stateRunningIn = new State(StateRunningIn_Enter, StateRunningIn_Update, null);
		stateBowlSwipe = new State(StateBowlSwipe_Enter, StateBowlSwipe_Update, null);
		// Post-swipe only has an update, which keeps decaying the power bar and watches for a new
		// press.
		statePostBowlSwipe = new State(null, StatePostBowlSwipe_Update, null);

		stateFielding = new State(StateFielding_Enter, StateFielding_Update, StateFielding_Exit);
		
		// The machine starts with no state. StartBowling or Field must be called to put it into
		// one.
		stateMachine = new StateMachine();

		// Bowling
		targetAreaExtent = new Vector3(1.14375f, 0.0f, 5.0f);

		// These four handlers are removed again in OnDestroy, so the events never call into a
		// destroyed fielder.
		BowlerAnimationEvents.ReleaseBallEvent += BowlerAnimationEvents_ReleaseBall;
		BowlerAnimationEvents.BowlEvent += BowlerAnimationEvents_BowlEvent;
		BowlerAnimationEvents.FootStepEvent += BowlerAnimationEvents_FootStepEvent;
		BowlerAnimationEvents.ThrowBallEvent += BowlerAnimationEvents_ThrowBallEvent;

		// Fielding
		Ball.HitEvent += Ball_HitEvent;
	}

	public void LateUpdate()
	{
		// Runs after animation each frame. The shadow follows the root bone's position but stays
		// unrotated, so it lies flat whatever pose the body is in.
		BlobShadow.position = RootBone.position;
		BlobShadow.rotation = Quaternion.identity;
	}
	
	public bool IsSpinBowler()
	{
		// bowlingType is only assigned in CustomiseAppearance for a non-keeper bowler. For every
		// other player it keeps its default value.
		return bowlingType == BowlingType.Spin;
	}

	/// <summary>
	/// Left-handed bowlers use mirrored clips named with an "_m" suffix; for example, "BowlerIdle"
	/// becomes "BowlerIdle_m".
	/// </summary>
	string ConvertBowlingAnimationForHand(string animationName)
	{
		if (leftHanded)
		{
			return animationName + "_m";
		}
		else
		{
			return animationName;
		}
	}

	public void SetFieldingPosition(Transform fieldingTransform, bool keeper)
	{
		// The fielder becomes a child of the fielding-position transform and sits exactly on it.
		// The animated body is reset to that origin as well.
		transform.SetParent(fieldingTransform);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;

		Animator.transform.localPosition = Vector3.zero;

		// CustomiseAppearance reads Keeper, so this method has to run before it.
		Keeper = keeper;
	}

	/// <summary>
	/// Looks up the bowling team's database player for playerIndex and applies gender, role, skin,
	/// hair and uniform. Keeper is checked first, so a keeper never gets the bowler setup even when
	/// Bowler is true.
	/// </summary>
	public void CustomiseAppearance(int playerIndex)
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
		TeamData bowlingTeam = matchData.BowlingTeam;
		PlayerIndex = playerIndex;
		PlayerDatabase.Team.Player player = bowlingTeam.GetDatabasePlayer(playerIndex);

		Player.SetGender(bowlingTeam.Gender);

		if (Keeper)
		{
			Player.SetKeeper();
		}
		else
		{
			if (Bowler)
			{
				Player.SetBowler();

				// The bowling type is taken only here, so only the bowler's spin or pace choice
				// affects run-up distance, animation trigger and swing or spin limits.
				bowlingType = player.BowlingType;
			}
			else
			{
				Player.SetFielder();
			}
		}
		Player.SetSkinColour(player.SkinColour);
		Player.SetHairColour(player.HairColour);
		Player.SetUniformColour(bowlingTeam.TeamIndex, playerIndex);

		// Handedness drives which hand holds the ball, which heel is tested for a no-ball, the
		// mirrored clips and the side the bowler starts on.
		leftHanded = player.BowlingHand == Hand.Left;
	}

	void Ball_HitEvent()
	{
		// Every fielder subscribes to the ball's hit event, but only the bowler reacts, so the
		// camera is switched once per hit.
		if (!Bowler)
		{
			return;
		}

		StartCoroutine(SwitchToHitCamera());
	}

	/// <summary>
	/// If the striker can hit the ball, waits 0.2 s and then follows the ball, unless the delivery
	/// has been marked Bowled. Otherwise it points at the batsman, using the wicket view for an
	/// LBW.
	/// </summary>
	IEnumerator SwitchToHitCamera()
	{
		if (sceneGameplay.Batters.Striker.CanHitBall)
		{
			Vector3 futureBallPosition = Ball.CurrentTrajectory.GetPositionAt(1.0f);

			yield return new WaitForSeconds(0.2f);

			ProfileManager profileManager = ProfileManager.Instance;
			Profile profile = profileManager.Profile;

			// The delivery data is read after the 0.2 s wait, so a type set during that wait
			// decides the camera.
			DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
			if (deliveryData.Type != DeliveryType.Bowled)
			{
				sceneGameplay.CameraUpdateEvent = TrackBallCameraUpdate;
			}
		}
		else
		{
			ProfileManager profileManager = ProfileManager.Instance;
			Profile profile = profileManager.Profile;

			DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
			if (deliveryData.Type == DeliveryType.LBW)
			{
				sceneGameplay.CameraUpdateEvent = TrackBatsmanWicketCameraUpdate;
			}
			else
			{
				sceneGameplay.CameraUpdateEvent = TrackBatsmanCameraUpdate;
			}
		}
	}
	
	/// <summary>
	/// True from AttachBallToHand until the ball is bowled, tossed away or hidden. The throw
	/// animation event does nothing while it is false.
	/// </summary>
	bool hasBall = false;
	/// <summary>
	/// Clears the catch and run animator flags before entering the fielding state, so a previous
	/// delivery's pose does not carry over.
	/// </summary>
	public void StartFielding()
	{
		hasBall = false;
		Animator.SetBool("WasCaught", false);
		Animator.SetBool("Run", false);
		Field();
	}

	public void InitialiseInnings(bool ai)
	{
		// Decides for the innings whether the bowler is driven by the AI coroutine or by pointer
		// input.
		controlWithAI = ai;		
	}

	void OnDestroy()
	{
		if (BowlerAnimationEvents != null)
		{
			BowlerAnimationEvents.ReleaseBallEvent -= BowlerAnimationEvents_ReleaseBall;
			BowlerAnimationEvents.BowlEvent -= BowlerAnimationEvents_BowlEvent;
			BowlerAnimationEvents.FootStepEvent -= BowlerAnimationEvents_FootStepEvent;
			BowlerAnimationEvents.ThrowBallEvent -= BowlerAnimationEvents_ThrowBallEvent;
		}

		if (Ball != null)
		{
			Ball.HitEvent -= Ball_HitEvent;
		}
	}

	public void CustomUpdate()
	{
		Camera camera = Camera.main;
		// LookAt points the label's forward axis at the camera, and the half turn about the
		// camera's up axis then points that axis away from the camera.
		Label.transform.LookAt(camera.transform);
		Label.transform.Rotate(camera.transform.up, 180.0f);

		// Only a human-controlled bowler samples input. For anyone else, mousePosition and
		// mouseDown keep their old values.
		if (!controlWithAI && Bowler)
		{
			UpdateHumanInput();
		}

		if (stateMachine != null)
		{
			stateMachine.Update();
		}

		// While an intercept is running, draws the catch debug segment between the two stored
		// points, if any.
		if (interceptCoroutine != null)
		{
			if (CatchAnimationParameters.debugPoints != null)
			{
				Debug.DrawLine(CatchAnimationParameters.debugPoints[0], CatchAnimationParameters.debugPoints[1], Color.yellow);
			}
		}

		// This must come after the state machine update, so the states compare this frame's input
		// with last frame's when spotting a fresh press.
		PostUpdateInput();
	}

	#region Bowling
	public void StartBowling()
	{
		// The power bar is hidden for the target-placement phase. Entering waiting-to-bowl resets
		// the bowler and starts the human or AI coroutine.
		sceneGameplay.HidePowerBar();

		stateMachine.ChangeState(stateWaitingToBowl, true);
	}

	/// <summary>
	/// Shows the player ring, waits one frame, and lays out the target area in front of the batting
	/// stumps. It then lets the player drag the arrow until release, and finally starts the run-up.
	/// </summary>
	IEnumerator StartBowlingHumanCoroutine()
	{
		PlayerRing.SetActive(true);
		yield return null;

		// Set target area
		Stumps battingStumps = sceneGameplay.Stumps[sceneGameplay.BattingEnd];
		Vector3 stumpsPosition = battingStumps.transform.position;
		targetAreaCenter = new Vector3(stumpsPosition.x, 0.0f, stumpsPosition.z);
		// The centre is moved 6 m (extent 5 + 1) back from the stumps against the bowler's forward
		// axis, so the area's far edge lies 1 m short of the stumps.
		targetAreaCenter -= transform.forward * (targetAreaExtent.z + 1.0f);
		// The area is moved sideways toward the striker's side by a small offset of 0.15.
		targetAreaCenter += (sceneGameplay.Batters.Striker.HandIndex == 1) ? -battingStumps.transform.right * 0.15f : battingStumps.transform.right * 0.15f;
		// Raised by a tiny amount so the area sits just above the ground plane.
		TargetArea.position = targetAreaCenter + Vector3.up * 0.0001f;
		// The scale is twice the half-extent: 2.2875 m wide and 10 m long.
		TargetArea.localScale = 2.0f * targetAreaExtent;

		// Reset the arrow to the target area on the first delivery
		if (!validArrowPosition)
		{
			ArrowAnimator.transform.position = targetAreaCenter;
			validArrowPosition = true;
		}
		
		ScreenHUD screenHud = sceneGameplay.ScreenHUD;
		screenHud.PreDeliveryReset();

		ArrowAnimator.Play("Show");

		// Wait for tap down
		ScreenManager screenManager = ScreenManager.Instance;
		// First waits until any press still held from before has ended, so only a new touch starts
		// the drag. Then it waits for that touch while the game is not paused.
		while (screenManager.PointerDown)
		{
			yield return null;
		}

		while (sceneGameplay.Paused || !screenManager.PointerDown)
		{
			yield return null;
		}

		Camera camera = Camera.main;
		Vector3 mousePosition = Input.mousePosition;
		Vector3 mouseInitialPosition = mousePosition;
		Vector3 targetArrowPosition = ArrowAnimator.transform.position;
		Vector3 arrowScreenPosition = camera.WorldToScreenPoint(targetArrowPosition);
		// The arrow is moved by the pointer's motion while keeping its starting screen offset,
		// rather than snapping under the finger.
		Vector3 initialMousePositionOffset = arrowScreenPosition - mousePosition;
		arrowAnimatorVelocity = Vector3.zero;

		// While tap down
		while (sceneGameplay.Paused || screenManager.PointerDown)
		{
			yield return null;

			if (!sceneGameplay.Paused)
			{
				mousePosition = Input.mousePosition;
				arrowScreenPosition = mousePosition + initialMousePositionOffset;

				// Once the pointer has moved more than 10 pixels from where it pressed, the
				// delivery-length display fades in. The check on deliveryLengthOn keeps this to a
				// single fade.
				if (Vector3.Magnitude(mousePosition - mouseInitialPosition) > 10.0f)
				{
					if (!sceneGameplay.deliveryLengthOn)
					{
						sceneGameplay.FadeDeliveryLength(true);
					}
				}

				// The shifted screen point is cast onto the ground plane to find where the arrow
				// should go.
				Ray screenRay = camera.ScreenPointToRay(arrowScreenPosition);
				float distance;
				groundPlane.Raycast(screenRay, out distance);
				Vector3 newArrowPosition = screenRay.origin + screenRay.direction * distance;
				Vector3 previousArrowPosition = ArrowAnimator.transform.position;

				// The clamp is axis-aligned in world x and z around the area centre, keeping the
				// arrow inside the rectangle drawn by TargetArea.
				newArrowPosition.x = Mathf.Clamp(newArrowPosition.x, targetAreaCenter.x - targetAreaExtent.x, targetAreaCenter.x + targetAreaExtent.x);
				newArrowPosition.z = Mathf.Clamp(newArrowPosition.z, targetAreaCenter.z - targetAreaExtent.z, targetAreaCenter.z + targetAreaExtent.z);

				// A smooth time of 0.025 s makes the arrow trail the pointer very slightly.
				// targetPosition is updated here every frame of the drag.
				targetPosition = Vector3.SmoothDamp(previousArrowPosition, newArrowPosition, ref arrowAnimatorVelocity, 0.025f);

				arrowScreenPosition = camera.WorldToScreenPoint(targetPosition);
				// The offset is recomputed from the clamped, smoothed arrow. After dragging past
				// an edge, the arrow therefore responds at once when the pointer comes back
				// instead of waiting for the pointer to return inside.
				initialMousePositionOffset = arrowScreenPosition - mousePosition;

				ArrowAnimator.transform.position = targetPosition;
			}
		}

		// On release, the length display is hidden again, the arrow plays its bowl animation, the
		// camera follows the run-up and the bowler starts running in.
		if (sceneGameplay.deliveryLengthOn)
		{
			sceneGameplay.FadeDeliveryLength(false);
		}

		ArrowAnimator.SetTrigger("Bowl");

		sceneGameplay.CameraUpdateEvent = BowlCameraUpdate;

		stateMachine.ChangeState(stateRunningIn, true);
	}

	/// <summary>
	/// A cubic ease-in-out: t is elapsed time, b the start value, c the change and d the duration.
	/// With b=0, c=1 and d=1, t=0.25 gives 0.0625 and t=0.75 gives 0.9375. Uniform random input
	/// therefore gathers near 0 and 1.
	/// </summary>
	static float CubicEaseInOut(float t, float b, float c, float d)
	{ 
		if ((t /= d / 2.0f) < 1.0f)
		{
			return c / 2.0f * (t * t * t) + b;
		}

		return c / 2.0f * ((t -= 2.0f) * t * t + 2.0f) + b;
	}

	/// <summary>
	/// AI counterpart of the human coroutine. It places the target area, picks a random target and
	/// power, derives the swipe direction, waits one second, shows the arrow and starts the run-up.
	/// </summary>
	IEnumerator StartBowlingAICoroutine()
	{
		PlayerRing.SetActive(false);
		yield return null;

		// Set target area
		Stumps battingStumps = sceneGameplay.Stumps[sceneGameplay.BattingEnd];
		Vector3 stumpsPosition = battingStumps.transform.position;
		targetAreaCenter = new Vector3(stumpsPosition.x, 0.0f, stumpsPosition.z); 
		// Unlike the human area, the centre is only 5 m back from the stumps, so this area's far
		// edge reaches the stumps.
		targetAreaCenter -= transform.forward * targetAreaExtent.z;
		
		targetAreaCenter += (sceneGameplay.Batters.Striker.HandIndex == 1) ? -battingStumps.transform.right * 0.15f : battingStumps.transform.right * 0.15f;

		ScreenHUD screenHUD = sceneGameplay.ScreenHUD;
		screenHUD.PreDeliveryReset();
		
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		RandomizeTargetPosition(profile.MatchOptions);

		// Calculate speeds
		MatchData matchData = profile.GetCurrentMatchData();
		TeamData bowlingTeam = matchData.BowlingTeam;

		// The first valid ball of an innings outside a super over always gets the middle power,
		// 0.5. Later balls use an eased random value between 0 and 1.
		if (!matchData.SuperOver && bowlingTeam.ValidBallsDelivered == 0)
		{
			currentNormalizedSwipeSpeed = 0.5f;
		}
		else
		{
			currentNormalizedSwipeSpeed = CubicEaseInOut(UnityEngine.Random.Range(0.0f, 1.0f), 0.0f, 1.0f, 1.0f);
		}

		// Calculate bowling trajectory
		Vector3 worldDirection = (stumpsPosition - targetPosition).normalized;
		Vector3 localDirection = transform.worldToLocalMatrix.MultiplyVector(worldDirection);
		localDirection.Normalize();
		localBowlDirection = new Vector2(localDirection.x, localDirection.z);

		physicalSwipeDistance = 1.0f;

		NormalizedSwipeSpeedOfDelivery = currentNormalizedSwipeSpeed;

		// The target is chosen immediately but only revealed after one second, just before the
		// run-up begins.
		yield return new WaitForSeconds(1.0f);

		ArrowAnimator.transform.position = targetPosition;

		ArrowAnimator.Play("ShowAI");
		
		sceneGameplay.CameraUpdateEvent = BowlCameraUpdate;

		stateMachine.ChangeState(stateRunningIn, true);
	}
	#endregion

	#region Animation Events
	/// <summary>
	/// Called at the ball-release frame of the bowling animation. The whole delivery is built at
	/// that moment.
	/// </summary>
	void BowlerAnimationEvents_ReleaseBall()
	{
		BowlBall();
	}

	/// <summary>
	/// Runs at the throw frame once a fielded ball is held. A keeper simply hides the ball, while
	/// any other fielder tosses it a short way along a random horizontal direction.
	/// </summary>
	void BowlerAnimationEvents_ThrowBallEvent()
	{
		if (hasBall)
		{
			Ball.transform.SetParent(null);

			if (Keeper)
			{
				Ball.Hide();
				hasBall = false;
			}
			else
			{
				Vector3 ballPosition = Ball.Position[1];
				Vector3 fielderThrowDirection = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f)).normalized;
				// A random distance of 1.5 to 2.5 m is used.
				Vector3 targetPosition = Animator.transform.position + Random.Range(1.5f, 2.5f) * fielderThrowDirection;
				// A slow, low-bounce toss: speed 0.5, restitution 0.2, roll deceleration -8 and at
				// most 8 bounces, so the ball settles close to the fielder.
				float initialVelocity = 0.5f;
				
				Trajectory.StartPosition = ballPosition;
				Trajectory.TargetPosition = targetPosition;
				Trajectory.Velocity = initialVelocity;
				Trajectory.Gravity = -Physics.gravity.y;
				Trajectory.BallRadius = Ball.Radius;
				Trajectory.Restitution = 0.2f;
				Trajectory.FirstBounceAngle = 0.0f;
				Trajectory.CurveStrength = 0.0f;
				Trajectory.RollDeceleration = -8.0f;
				Trajectory.MaxBounces = 8;
				Trajectory.Generate();

				// The toss carries no visual effect. Clearing hasBall stops a repeated throw event
				// from releasing the ball again.
				Ball.Throw(Trajectory, Ball.Effect.None, false);
				hasBall = false;
			}
		}
	}

	void BowlerAnimationEvents_BowlEvent()
	{
	}

	/// <summary>
	/// Light and heavy steps pick one of five sounds and drop the pitch to 75%. Scuffs pick one of
	/// three and keep their pitch. Each sound plays at half volume, and an unknown type plays
	/// nothing.
	/// </summary>
	void BowlerAnimationEvents_FootStepEvent(string type)
	{
		AudioSource audioSource = null;

		if (type == "light")
		{
			audioSource = AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_player_footstep_light_", 5);

			if (audioSource != null)
			{
				audioSource.pitch = audioSource.pitch * 0.75f;
			}
		}
		else if (type == "heavy")
		{
			audioSource = AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_player_footstep_heavy_", 5);

			if (audioSource != null)
			{
				audioSource.pitch = audioSource.pitch * 0.75f;
			}
		}
		else if (type == "scuff")
		{
			audioSource = AudioManager.Instance.PlaySoundRandomRandomPitchVolume("sfx_player_footscuff_", 3);
		}

		if (audioSource != null)
		{
			audioSource.volume *= 0.5f;
		}
	}
	#endregion

	#region FSM
	void UpdateHumanInput()
	{
		// Called only for a human bowler, before the state machine runs, so every state reads the
		// same pointer values in a frame.
		mousePosition = Input.mousePosition;
		mouseDown = ScreenManager.Instance.PointerDown;
	}

	void PostUpdateInput()
	{
		// Shifts this frame's input into the previous-frame slots once all states have run.
		previousMousePosition = mousePosition;
		previousMouseDown = mouseDown;
	}

	// Animation
	public void KeeperIdleReady()
	{
		// The speed is reset because intercepts scale the animator's speed to match run and strafe
		// rates.
		Animator.speed = 1.0f;
		Animator.CrossFadeInFixedTime("KeeperIdleReady", 0.25f);
	}

	#region All States

	/// <summary>
	/// Only the keeper acts on this. It works out where the bowled ball will cross the keeper's
	/// depth on the pitch and either moves to take it or shuffles toward it.
	/// </summary>
	public void Ball_BowledEvent()
	{
		if (Keeper)
		{
			BallTrajectory ballTrajectory = Ball.CurrentTrajectory;
			// Finds the trajectory time at which the ball reaches the keeper's z position, then
			// the ball's position at that time.
			float catchPositionZTime = ballTrajectory.GetTimeAtZ(Animator.transform.position.z);
			Vector3 catchPosition = ballTrajectory.GetPositionAt(catchPositionZTime);
			Vector3 catchPositionXZ = new Vector3(catchPosition.x, 0.0f, catchPosition.z);
			CatchAnimationParameters catchAnimationParameters = new CatchAnimationParameters();
			bool catchPossible = sceneGameplay.Fielders.GetCatchAnimationParameters(this, ballTrajectory, catchPositionZTime, catchPosition, KeeperStrafeSpeed, ref catchAnimationParameters, false, true);
			Fielders.InterceptType interceptType;

			// Catch?
			if (catchPossible && catchAnimationParameters.runSpeed <= 8.1756f)
			{
				// A catch is attempted only when one is possible and the required speed is at most
				// 8.1756.
				interceptType = Fielders.InterceptType.Intercept;
			} // Not far away from catch?
			else
			{
				Vector3 animatorPosition = Animator.transform.position;
				Vector3 currentFielderPosition = new Vector3(animatorPosition.x, 0.0f, animatorPosition.z);
				// Otherwise the keeper takes a fixed 1 s, 2 m/s shuffle of 2 m toward the ball's
				// crossing point, measured on the ground.
				catchAnimationParameters.fieldPositionToRunTo = currentFielderPosition + 2.0f * (catchPositionXZ - currentFielderPosition).normalized;
				catchAnimationParameters.fielderRunDuration = 1.0f;
				catchAnimationParameters.runSpeed = 2.0f;
				interceptType = Fielders.InterceptType.Chase;
			}

			CatchAnimationParameters = catchAnimationParameters;
			// The keeper always intercepts by strafing, which keeps the facing and skips the
			// caught check.
			Intercept(interceptType, true);
		}
	}

	Coroutine bowlCompleteCoroutine;

	/// <summary>
	/// Aims the camera after release, then each frame checks whether the bowled ball has reached
	/// the striker. The loop ends early if the ball leaves the bowled trajectory, the game leaves
	/// the delivery state or the striker can hit the ball.
	/// </summary>
	IEnumerator BowlCompleteCoroutine()
	{
		sceneGameplay.CameraUpdateEvent = PostBowlCameraUpdate;

		Batsman striker = sceneGameplay.Batters.Striker;

		// While in flight, check for a wide once the ball has passed the batsman
		while ((Ball.CurrentTrajectory == Trajectory) && (sceneGameplay.GameStateMachine.CurrentState == sceneGameplay.StateDelivery) && !striker.CanHitBall)
		{
			Vector3 ballPosition = Ball.Position[1];
			Vector3 ballPositionBatsmanSpace = striker.transform.worldToLocalMatrix.MultiplyPoint(ballPosition);

			// A z of 0 or less in the striker's local space means the ball has reached or passed
			// the striker's plane. From here the camera follows the ball to the keeper.
			if (ballPositionBatsmanSpace.z <= 0.0f)
			{
				sceneGameplay.CameraUpdateEvent = TrackBallToKeeperCameraUpdate;

				bool wide = DetectWide();

				if (wide)
				{
					DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
					deliveryData.Type = DeliveryType.Wide;
					Profile.SetCurrentDeliveryData(deliveryData);
				}

				// The wide test runs only once, on the first frame the ball passes the striker.
				break;
			}

			yield return null;
		}
	}

	void StateBowlComplete_Enter(StateMachine stateMachine)
	{
		// The handle is kept so that leaving the state can stop the wide check.
		bowlCompleteCoroutine = StartCoroutine(BowlCompleteCoroutine());

		ArrowAnimator.CrossFadeInFixedTime("Hide", 0.5f);
	}

	void StateBowlComplete_Update(StateMachine stateMachine)
	{
	}

	void StateBowlComplete_Exit(StateMachine stateMachine)
	{
		// Stops the wide check if the state is left before the coroutine finishes.
		if (bowlCompleteCoroutine != null)
		{
			StopCoroutine(bowlCompleteCoroutine);
			bowlCompleteCoroutine = null;
		}
	}
	#endregion

	#region Waiting To Bowl
	/// <summary>
	/// Picks the AI's target within half of the target-area extents. Squaring each random value
	/// while keeping its sign pulls it toward the centre; for example, -0.6 becomes -0.36. The
	/// lower z bound depends on difficulty: Easy gives -1 to 1, Pro gives -0.25 to 1, and Legend
	/// gives the Pro range above 5 overs or 0 to 1 otherwise.
	/// </summary>
	void RandomizeTargetPosition(MatchOptions matchOptions)
	{
		Difficulty difficulty = matchOptions.Difficulty;
		float predictableness;

		if (difficulty == Difficulty.Legend)
		{
			predictableness = matchOptions.MaxOvers > 5 ? -0.5f : 0.0f;
		}
		else if (difficulty == Difficulty.Pro)
		{
			predictableness = -0.5f;
		}
		else // Easy or None
		{
			predictableness = -1.0f;
		}
				
		float directionX = Random.Range(-1.0f, 1.0f); directionX = Mathf.Sign(directionX) * (directionX * directionX);
		float directionZ = Random.Range(predictableness, 1.0f); directionZ = Mathf.Sign(directionZ) * (directionZ * directionZ);
		Vector3 halfExtent = targetAreaExtent * 0.5f;
		// Offsets follow the bowler's right and forward axes. With half-extents of 0.571875 and
		// 2.5, directionZ = 1 puts the target 2.5 m forward of the centre.
		targetPosition = targetAreaCenter + directionX * halfExtent.x * transform.right + directionZ * halfExtent.z * transform.forward;

		// The visible area is redrawn at half size (1.14375 × 5) and 0.1 above the ground.
		TargetArea.position = targetAreaCenter + Vector3.up * 0.1f;
		TargetArea.localScale = 2.0f * halfExtent;
	}

	/// <summary>
	/// Clears the ball's trajectory and puts it at the origin of the bowling hand, visible. Used
	/// both before a delivery and after a fielder picks the ball up.
	/// </summary>
	public void AttachBallToHand()
	{
		// Attach ball
		Ball.ResetTrajectory();
		Ball.transform.SetParent(leftHanded ? LeftHand : RightHand);
		Ball.transform.localPosition = Vector3.zero;
		Ball.transform.localRotation = Quaternion.identity;
		Ball.ResetPositionBuffer();
		Ball.Show();
		hasBall = true;
	}

	void StateWaitingToBowl_Enter(StateMachine stateMachine)
	{		
		Animator.SetBool("WasCaught", false);
		Animator.SetBool("Run", false);
		// Every swipe value is cleared so the previous delivery's power cannot leak into this one.
		currentNormalizedSwipeSpeed = 0.0f;
		sceneGameplay.UpdateSwipeSpeed(0.0f);
		desiredNormalizedSwipeSpeed = 0.0f;
		normalizedSwipeSpeedVelocity = 0.0f;
		physicalSwipeDistance = 0.0f;
		sceneGameplay.ResetSwipeSpeed();

		// The new delivery bowls straight unless a human swipe sets a direction.
		validHumanBowlDirection = false;

		// Position bowler
		Vector3 localPosition = Vector3.zero;
		// Spinners start 2 m to the side and pace bowlers 1 m, with the sign set by bowling hand
		// and striker. For example, a right-handed pace bowler facing a striker with HandIndex 0
		// starts at x = -1.
		float xPosition = (IsSpinBowler() ? 2.0f : 1.0f);
		localPosition.x = (leftHanded ? xPosition : -xPosition) * (sceneGameplay.Batters.Striker.HandIndex == 0 ? 1.0f : -1.0f);

		transform.localPosition = localPosition;
		transform.localRotation = Quaternion.identity;

		if (IsSpinBowler())
		{
			// Spinners start the run-up 7.25 m back and pace bowlers 12.6 m back.
			Animator.transform.localPosition = new Vector3(0.0f, 0.0f, -4.0f - 3.25f);
		}
		else
		{
			Animator.transform.localPosition = new Vector3(0.0f, 0.0f, -5.4f - 7.2f);
		}
		Animator.transform.localRotation = Quaternion.identity;

		AttachBallToHand();
		Animator.speed = 1.0f;

		Animator.Play(ConvertBowlingAnimationForHand("BowlerIdle"));

		sceneGameplay.CameraUpdateEvent = PreBowlCameraUpdate;
		// The camera is placed instantly once, then eased every frame by PreBowlCameraUpdate.
		PreBowlCamera(true);

		if (controlWithAI)
		{
			StartCoroutine(StartBowlingAICoroutine());
		}
		else
		{
			StartCoroutine(StartBowlingHumanCoroutine());
		}
	}
	#endregion

	#region Running In
	/// <summary>
	/// The run-up animation is chosen by bowling type. Its release event later calls BowlBall from
	/// whatever state the machine is in.
	/// </summary>
	void StateRunningIn_Enter(StateMachine stateMachine)
	{
		if (IsSpinBowler())
		{
			Animator.SetTrigger("BowlSpin");
		}
		else
		{
			Animator.SetTrigger("BowlPace");
		}

		sceneGameplay.RunInStart();
	}

	/// <summary>
	/// The AI never swipes; its delivery uses values already set by the AI coroutine. A human press
	/// during the run-up starts a swipe. If no press comes before release, BowlBall sees the zero
	/// power and straight direction set when waiting began.
	/// </summary>
	void StateRunningIn_Update(StateMachine stateMachine)
	{
		// AI control
		if (controlWithAI)
		{
			return;
		}

		// Human control
		if (mouseDown)
		{
			stateMachine.ChangeState(stateBowlSwipe, true);
		}
	}
	#endregion

	#region Bowl Swipe
	/// <summary>
	/// Begins a swipe: resets the power, records the press position in pixels and in inches,
	/// defaults the direction to straight ahead and opens the power bar to input. Re-entering from
	/// post-swipe restarts the power from zero.
	/// </summary>
	void StateBowlSwipe_Enter(StateMachine stateMachine)
	{
		Camera camera = Camera.main;
		Vector3 targetPositionScreenSpace = camera.WorldToScreenPoint(targetPosition);

		currentNormalizedSwipeSpeed = 0.0f;
		sceneGameplay.UpdateSwipeSpeed(0.0f);
		desiredNormalizedSwipeSpeed = 0.0f;
		normalizedSwipeSpeedVelocity = 0.0f;
		physicalSwipeDistance = 0.0f;
		sceneGameplay.ResetSwipeSpeed();

		initialMousePosition = mousePosition;
		previousMousePosition = mousePosition;

		initialMousePositionTime = Time.time;
		mousePositionOffset = (Vector2)targetPositionScreenSpace - mousePosition;

		// Dividing by dpi turns pixels into inches, the unit used for swipe speed.
		Vector3 mousePositionDpi = mousePosition / dpi;
		initialPhysicalMousePosition = mousePositionDpi;
		previousPhysicalMousePosition = mousePositionDpi;

		localBowlDirection = Vector2.up;
		physicalSwipeDistance = 0.0f;

		powerBarInputEnabled = true;
	}

	/// <summary>
	/// Power is updated every frame of the swipe, but the direction only while the pointer is held.
	/// Letting go moves to post-swipe, where the power keeps decaying.
	/// </summary>
	void StateBowlSwipe_Update(StateMachine stateMachine)
	{
		// Update speed
		CalculateBowlDistance();

		// Update direction
		if (mouseDown)
		{
			CalculateBowlDirection();
		}
		// Release
		else
		{
			stateMachine.ChangeState(statePostBowlSwipe, true);
		}
	}

	/// <summary>
	/// A second swipe is allowed only on a fresh press (down now, up last frame) after the power
	/// has fallen to 0.025 or less.
	/// </summary>
	void StatePostBowlSwipe_Update(StateMachine stateMachine)
	{
		CalculateBowlDistance();

		if (mouseDown && !previousMouseDown && currentNormalizedSwipeSpeed <= 0.025f)
		{
			stateMachine.ChangeState(stateBowlSwipe, true);
		}
	}

	/// <summary>
	/// Builds and launches the delivery at the release frame. It checks for a no-ball, turns swipe
	/// direction and power into a bounce angle and a speed, generates the trajectory, alerts the
	/// keeper and striker, and moves to bowl complete.
	/// </summary>
	void BowlBall()
	{
		#region Data
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		Transform heelBone = leftHanded ? RightHeel : LeftHeel;

		Vector3 heelPosition = heelBone.position;
		Vector3 heelPositionBowlerSpace = transform.worldToLocalMatrix.MultiplyPoint(heelPosition);
		
		// The heel's forward position in the bowler's local space. At or beyond the bowler
		// transform's origin along forward, the delivery counts as a no-ball.
		float heelYPosition = heelPositionBowlerSpace.z;

		MatchData matchData = profile.GetCurrentMatchData(); if (matchData == null) { return; }

		Difficulty difficulty = matchData.Difficulty;
		bool noBall = false;

		if (heelYPosition >= 0.0f)
		{
			noBall = true;
		}
		#endregion

		#region Generate Trajectory
		Ball.transform.SetParent(null);

		Ball.Effect ballEffect = Ball.Effect.None;

		bool isSpinBowl = IsSpinBowler();
		// Pace deliveries get a 1.25 speed multiplier; spin stays at 1.
		float bowlingPowerMultiplier = isSpinBowl ? 1.0f : 1.25f;

		Vector3 startPosition = Ball.Position[1];

		float bounceAngle = 0.0f;

		// The angle is worked out only for the AI or for a human whose swipe moved. Otherwise the
		// ball pitches straight with angle 0.
		if (controlWithAI || validHumanBowlDirection)
		{
			// Any backward part of the swipe is dropped, so the swipe can only point sideways or
			// forward.
			localBowlDirection.y = Mathf.Max(0.0f, localBowlDirection.y);

			Vector3 startPositionXZ = new Vector3(startPosition.x, 0.0f, startPosition.z);
			Vector3 targetPositionDirection = (targetPosition - startPositionXZ).normalized;
			Vector3 worldDirection = transform.worldToLocalMatrix.MultiplyVector(targetPositionDirection).normalized;

			// The swipe is expressed in a frame looking from the release point toward the target.
			// Its angle from that frame's forward axis becomes the bounce angle, negative when the
			// swipe points left of the target line.
			Matrix4x4 toWorldDirectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(worldDirection), Vector3.one);
			Matrix4x4 fromWorldDirectionMatrix = toWorldDirectionMatrix.inverse;
			Vector3 localBowlAxis = new Vector3(localBowlDirection.x, 0.0f, localBowlDirection.y);
			Vector3 directionAlongWorldDirection = fromWorldDirectionMatrix.MultiplyVector(localBowlAxis);

			bounceAngle = Vector3.Angle(Vector3.forward, directionAlongWorldDirection);
			if (directionAlongWorldDirection.x < Vector3.forward.x)
			{
				bounceAngle = -bounceAngle;
			}

			float minAngle = (isSpinBowl ? -MaxSpinAngle : -MaxSwingAngle);
			float maxAngle = isSpinBowl ? MaxSpinAngle : MaxSwingAngle;

			if (controlWithAI)
			{
				// Increase spin and swing angle for pro and legend
				if (difficulty == Difficulty.Pro)
				{
					minAngle *= 1.25f;
					maxAngle *= 1.25f;
				}
				else if (difficulty == Difficulty.Legend)
				{
					minAngle *= 1.5f;
					maxAngle *= 1.5f;
				}
			}

			// For example, a human pace bowler's angle is held within ±5 degrees, and an AI
			// spinner on Legend within ±15.
			bounceAngle = Mathf.Clamp(bounceAngle, minAngle, maxAngle);
		}

		currentNormalizedSwipeSpeed = Mathf.Max(currentNormalizedSwipeSpeed, 0.0f);

		float targetPositionSpeed;

		// AI speed ranges by difficulty: Easy 20–25, Pro 17–29 and Legend 12–32 m/s. Any other
		// value leaves both limits at 0. For example, Pro with power 0.5 gives 23 m/s before the
		// pace multiplier.
		if (controlWithAI)
		{
			float amin = 0.0f;
			float amax = 0.0f;

			if (difficulty == Difficulty.Easy)
			{
				amin = 20.0f;
				amax = 25.0f;
			}
			else if (difficulty == Difficulty.Pro)
			{
				amin = 17.0f;
				amax = 29.0f;
			}
			else if (difficulty == Difficulty.Legend)
			{
				amin = 12.0f;
				amax = 32.0f;
			}

			targetPositionSpeed = amin + currentNormalizedSwipeSpeed * (amax - amin);
		}
		else
		{
			// Human power above 1 uses an extended range. For example, power 1.2 gives 40 + 0.2 ×
			// 1.2583333 × 30 ≈ 47.55 m/s, and with the pace multiplier about 59.4, which is
			// SuperFire.
			if (currentNormalizedSwipeSpeed <= 1.0f)
			{
				targetPositionSpeed = MinBowlingSpeed + currentNormalizedSwipeSpeed * (MaxBowlingSpeed - MinBowlingSpeed);
			}
			else
			{
				float extendedPowerRange = (currentNormalizedSwipeSpeed - 1.0f) * 1.2583333f;
				targetPositionSpeed = MaxBowlingSpeed + extendedPowerRange * 30.0f;
			}
		}

		targetPositionSpeed *= bowlingPowerMultiplier;
		
		// The effect follows the final speed. A human pace ball with no swipe goes at 13 × 1.25 =
		// 16.25 m/s, which is Smoke.
		if (targetPositionSpeed > 50.0f)
		{
			ballEffect = Ball.Effect.SuperFire;
		}
		else if (targetPositionSpeed > 37.5f)
		{
			ballEffect = Ball.Effect.Fire;
		}
		else if (targetPositionSpeed > 12.5f)
		{
			ballEffect = Ball.Effect.Smoke;
		}
		else
		{
			ballEffect = Ball.Effect.Normal;
		}

		NormalizedSwipeSpeedOfDelivery = currentNormalizedSwipeSpeed;

		InitialiseTrajectory(startPosition, targetPosition, bounceAngle, targetPositionSpeed);

		// Clearing hasBall afterwards means the throw event cannot release this ball.
		Ball.Bowl(Trajectory, ballEffect, true);
		hasBall = false;
		#endregion

		#region Fielders & Striker
		Fielders fielders = sceneGameplay.Fielders;
		TeamData bowlingTeam = matchData.BowlingTeam;
		// The keeper is found by the bowling team's keeper index and told first, so its intercept
		// starts before the striker reacts.
		Fielder keeper = fielders.fielders[bowlingTeam.PlayerIndexKeeper];
		keeper.Ball_BowledEvent();

		sceneGameplay.Batters.Striker.Ball_BowledEvent();
		#endregion

		#region FSM
		stateMachine.ChangeState(stateBowlComplete, true);
		#endregion

		#region No Ball
		// The no-ball is marked after the state change, as an update to the current delivery's
		// data.
		if (noBall)
		{
			sceneGameplay.ScreenHUD.ShowNoBall(null);
			DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
			deliveryData.Type = DeliveryType.NoBall;
			Profile.SetCurrentDeliveryData(deliveryData);
		}
		#endregion
	}

	/// <summary>
	/// Works in the batting stumps' local space. For a striker with HandIndex 1, the ball is legal
	/// between -0.86 and the furthest of striker root, both feet and 0.3048; the other hand mirrors
	/// this. For example, with HandIndex 0 and a foot at x = -0.5, the legal range is -0.5 to 0.86,
	/// so 0.9 is wide.
	/// </summary>
	bool DetectWide()
	{
		Batsman striker = sceneGameplay.Batters.Striker;
		Transform strikerAnimatorTransform = striker.Animator.transform;
		Stumps stumps = sceneGameplay.Stumps[sceneGameplay.BattingEnd];
		Vector3 ballPosition = Ball.Position[1];
		Vector3 ballPositionLocal = stumps.transform.worldToLocalMatrix.MultiplyPoint(ballPosition);

		Vector3 strikerPositionLocal = stumps.transform.worldToLocalMatrix.MultiplyPoint(strikerAnimatorTransform.position);
		Vector3 leftFootPositionLocal = stumps.transform.worldToLocalMatrix.MultiplyPoint(striker.LeftFootBone.position);
		Vector3 rightFootPositionLocal = stumps.transform.worldToLocalMatrix.MultiplyPoint(striker.RightFootBone.position);

		bool isNotWide;
		float maxX;

		if (sceneGameplay.Batters.Striker.HandIndex == 1)
		{
			float maxXFeetLine = Mathf.Max(strikerPositionLocal.x, Mathf.Max(leftFootPositionLocal.x, rightFootPositionLocal.x));
			maxX = Mathf.Max(maxXFeetLine, 0.3048f);
			isNotWide = ballPositionLocal.x <= maxX && ballPositionLocal.x >= -0.86f;
		}
		else
		{
			float minXFeetLine = Mathf.Min(strikerPositionLocal.x, Mathf.Min(leftFootPositionLocal.x, rightFootPositionLocal.x));
			maxX = Mathf.Min(minXFeetLine, -0.3048f);
			isNotWide = ballPositionLocal.x >= maxX && ballPositionLocal.x <= 0.86f;
		}

		return !isNotWide;
	}

	void StatePostBowl_Exit(StateMachine stateMachine)
	{
	}
	#endregion

	/// <summary>
	/// With no movement since the press, the previous direction is kept. Otherwise the drag is
	/// added to the target's screen position and projected onto the ground. The direction from the
	/// target to that ground point, in the bowler's local plane, becomes the swipe direction.
	/// </summary>
	void CalculateBowlDirection()
	{
		if (mousePosition == initialMousePosition)
		{
			return;
		}

		Vector2 mouseDeltaSinceTouchDown = mousePosition - initialMousePosition;
		Camera camera = Camera.main;
		Vector3 targetPositionOnScreen = camera.WorldToScreenPoint(targetPosition);
		Vector3 newMousePositionOnScreen = (Vector2)targetPositionOnScreen + mouseDeltaSinceTouchDown;
		Ray screenRay = camera.ScreenPointToRay(newMousePositionOnScreen);

		// Calculate touching point
		float distance = 0.0f;
		groundPlane.Raycast(screenRay, out distance);
		Vector3 worldMousePosition = screenRay.origin + screenRay.direction * distance;
		Vector3 mouseWorldDirection = (worldMousePosition - targetPosition).normalized;
		Vector3 mouseLocalDirection = transform.worldToLocalMatrix.MultiplyVector(mouseWorldDirection);
		localBowlDirection = new Vector2(mouseLocalDirection.x, mouseLocalDirection.z);
		localBowlDirection.Normalize();

		validHumanBowlDirection = true;
	}

	/// <summary>
	/// The first frame the pointer is up closes input for the rest of this swipe. Only entering the
	/// swipe state opens it again.
	/// </summary>
	void CalculateBowlDistance()
	{
		if (!mouseDown)
		{
			powerBarInputEnabled = false;
		}

		if (powerBarInputEnabled)
		{
			Vector2 mousePositionInches = mouseDown ? mousePosition/dpi : previousPhysicalMousePosition;
			// Per-frame distance in inches over frame time gives a speed in inches per second.
			physicalSwipeDistance = Vector2.Distance(mousePositionInches, previousPhysicalMousePosition);
			physicalSwipeSpeed = physicalSwipeDistance / Time.deltaTime;
			previousPhysicalMousePosition = mousePositionInches;
		}
		else
		{
			// Without input, the speed decays at 40 inches per second per second, so 12 in/s
			// drains to 0 in 0.3 s.
			physicalSwipeSpeed = Mathf.Max(physicalSwipeSpeed - 40.0f * Time.deltaTime, 0.0f);
		}

		UpdatePowerBar();
	}

	/// <summary>
	/// Fills the shared Trajectory for a bowled ball: restitution 0.5, up to 10 bounces, and the
	/// given bounce angle. Pace balls also curve against the angle at 0.25 per degree (4 degrees
	/// gives -1). Spin balls do not curve, so they only change direction at the bounce.
	/// </summary>
	private void InitialiseTrajectory(Vector3 startPosition, Vector3 targetPosition, float bounceAngle, float groundVelocity)
	{
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;
				
		// Data
		MatchData matchData = profile.GetCurrentMatchData();
		TeamData bowlingTeamData = matchData.BowlingTeam;
		PlayerDatabase.Team.Player bowler = bowlingTeamData.GetDatabasePlayer(bowlingTeamData.PlayerIndexBowler);
		
		bool isSpinBowl = IsSpinBowler();

		// Initialise trajectory
		float curveStrength = isSpinBowl ? 0.0f : 0.25f * -bounceAngle;
		Trajectory.StartPosition = startPosition;
		Trajectory.TargetPosition = targetPosition;
		Trajectory.Velocity = groundVelocity;

		Trajectory.Gravity = -Physics.gravity.y;
		Trajectory.BallRadius = Ball.Radius;
		Trajectory.Restitution = 0.5f;
		Trajectory.FirstBounceAngle = bounceAngle;
		Trajectory.CurveStrength = curveStrength;
		Trajectory.RollDeceleration = -8.0f;
		Trajectory.MaxBounces = 10;
		Trajectory.Generate();
	}
	#endregion

	#region Camera
	/// <summary>
	/// The per-frame camera wrappers all ease rather than teleport, and they are swapped onto the
	/// scene's CameraUpdateEvent as the delivery moves on.
	/// </summary>
	void PreBowlCameraUpdate()
	{
		PreBowlCamera(false);
	}

	void BowlCameraUpdate()
	{
		BowlCamera(false);
	}

	void PostBowlCameraUpdate()
	{
		PostBowlCamera(false);
	}

	void TrackBallCameraUpdate()
	{
		TrackBallCamera(false);
	}

	public void TrackBatsmanCameraUpdate()
	{
		TrackBatsmanCamera(false);
	}

	public void TrackBatsmanWicketCameraUpdate()
	{
		TrackBatsmanWicketCamera(false);
	}

	void TrackBallToKeeperCameraUpdate()
	{
		TrackBallToKeeperCamera(false);
	}

	void WatchFielderCameraUpdate()
	{
		WatchFielderCamera(false);
	}

	void PreBowlCamera(bool instant = false)
	{
		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		// Zeroing the local position puts the camera back on its parent, so the parent alone sets
		// where it looks from.
		cameraTransform.localPosition = Vector3.zero;

		Vector3 position = cameraTransform.position;
		Transform stumpsTransform = sceneGameplay.Stumps[sceneGameplay.BattingEnd].transform;
		Vector3 behindStumpsPosition = stumpsTransform.position - stumpsTransform.forward * 5.0f;
		// The aim point is the spot 5 m against the stumps' forward axis, scaled to a tenth toward
		// the world origin. For example, (0, 0, 20) becomes (0, 0, 2).
		Vector3 stumpsInterpolated = behindStumpsPosition * 0.1f;
		Vector3 direction = (stumpsInterpolated - position).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(position, direction, GameCamera.BowlingFov);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(position, direction, 5.0f, GameCamera.BowlingFov);
		}
	}

	/// <summary>
	/// Looks from the camera's base position toward the spot 5 m against the batting stumps'
	/// forward axis, at field of view 2, easing at rate 0.2.
	/// </summary>
	void BowlCamera(bool instant = false)
	{
		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;

		Vector3 position = cameraTransform.position;
		Vector3 ballPosition = Ball.Position[1];
		ballPosition.x = 0.0f;
		ballPosition.y = 0.0f;

		Transform stumpsTransform = sceneGameplay.Stumps[sceneGameplay.BattingEnd].transform;
		Vector3 behindStumpsPosition = stumpsTransform.position - stumpsTransform.forward * 5.0f;
		Vector3 direction = (behindStumpsPosition - position).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(position, direction, 2.0f);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(position, direction, 0.2f, 2.0f);
		}
	}

	void PostBowlCamera(bool instant = false)
	{
		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;

		Vector3 position = cameraTransform.position;

		Transform stumpsTransform = sceneGameplay.Stumps[sceneGameplay.BattingEnd].transform;
		Vector3 stumpsPosition = stumpsTransform.position;
		Vector3 strikerSpinePosition = sceneGameplay.Batters.Striker.Spine.position;
		// The sideways position is taken from the stumps while height and depth come from the
		// striker's spine, so the camera does not pan sideways with the batsman.
		strikerSpinePosition.x = stumpsPosition.x;
		Vector3 direction = (strikerSpinePosition - position).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(position, direction, 2.0f);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(position, direction, 2.5f, 2.0f);
		}
	}

	/// <summary>
	/// Follows the ball 0.25 s ahead of its current trajectory time. Updates stop once that point's
	/// rope check reaches 1.1. The pitch angle is limited, and the field of view widens with the
	/// ball's distance from the origin.
	/// </summary>
	void TrackBallCamera(bool instant = false)
	{
		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;
		
		Vector3 cameraPosition = cameraTransform.position;

		if (Ball.CurrentTrajectory == null)
		{
			return;
		}

		// The view is aimed a quarter second ahead along the trajectory, so the camera leads the
		// ball.
		Vector3 ballPosition = Ball.CurrentTrajectory.GetPositionAt(Ball.CurrentTrajectoryTime + 0.25f);
		if (sceneGameplay.BoundaryCheck(ballPosition, SceneGameplay.BoundaryType.Rope) >= 1.1f)
		{
			return;
		}

		Vector3 direction = (ballPosition - cameraPosition).normalized;

		// Clamp to max slope angle and reposition direction to fit within range
		Vector3 groundPlaneDirection = new Vector3(direction.x, 0.0f, direction.z);
		groundPlaneDirection.Normalize();
		float slopeAngle = Vector3.Angle(groundPlaneDirection, direction);

		if (direction.y < 0.0f)
		{
			slopeAngle = -slopeAngle;
		}

		// The pitch is limited to between 40 degrees down and 10 degrees up.
		slopeAngle = Mathf.Clamp(slopeAngle, -40.0f, 10.0f);
		Quaternion slopeRotation = Quaternion.AngleAxis(-slopeAngle, sceneGameplay.GameCamera.transform.right);
		// The direction is rebuilt from its ground-plane part tilted by the clamped angle, about
		// the camera's right axis.
		direction = slopeRotation * groundPlaneDirection;

		Camera camera = Camera.main;

		// fov
		const float cameraFov = 5.6f;
		float frustumWidth = cameraFov * camera.aspect;
		float cameraPosMag = cameraPosition.magnitude;
		// The width of a 5.6-degree view times the aspect ratio, measured at the camera's distance
		// from the origin. For example, aspect 1.5 and 100 m give about 14.69 m.
		float frustumPlaneorigWidth = 2.0f * Mathf.Tan(0.5f * frustumWidth * Mathf.Deg2Rad) * cameraPosMag;
		float ballPosMag = ballPosition.magnitude;
		float paddingFrustum = 0.3f;

		// Make larger when target area is offscreen to the right
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		MatchData matchData = profile.GetCurrentMatchData();
		DeliveryData deliveryData = matchData.CurrentDeliveryData;

		// The padding per metre of ball distance is 0.3, rising to 0.75 for a four and 1.25 for a
		// six.
		if (deliveryData.Score == 6)
		{
			paddingFrustum = 1.25f;
		}
		else if (deliveryData.Score == 4)
		{
			paddingFrustum = 0.75f;
		}

		frustumPlaneorigWidth += ballPosMag * paddingFrustum;
		float dist = Vector3.Distance(ballPosition, cameraPosition);

		// 114.59156 equals 2 × 180/π, so this turns the atan half-angle into a full angle in
		// degrees. Continuing the example: a ball 30 m out adds 9 m, and at 80 m away the result
		// is about 16.8 degrees horizontal, or 11.2 vertical.
		float horizontalFieldOfView = 114.59156f * (Mathf.Atan(0.5f * frustumPlaneorigWidth / dist));
		float fieldOfView = horizontalFieldOfView / camera.aspect;
		fieldOfView = Mathf.Clamp(fieldOfView, 1.0f, 50.0f);

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(cameraPosition, direction, fieldOfView);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(cameraPosition, direction, 2.5f, fieldOfView);
		}
	}

	/// <summary>
	/// Looks at the striker's spine with world x set to 0, at the fixed batsman field of view.
	/// </summary>
	void TrackBatsmanCamera(bool instant = false)
	{
		Vector3 strikerPosition = sceneGameplay.Batters.Striker.Spine.position;
		strikerPosition.x = 0.0f;

		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;

		Vector3 cameraPosition = cameraTransform.position;
		Vector3 batsmanPosition = strikerPosition;
		
		Vector3 direction = (batsmanPosition - cameraPosition).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(cameraPosition, direction, GameCamera.BatsmanFov);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(cameraPosition, direction, 1.0f, GameCamera.BatsmanFov);
		}
	}

	void TrackBatsmanWicketCamera(bool instant = false)
	{
		Vector3 strikerPosition = sceneGameplay.Batters.Striker.Animator.transform.position;
		strikerPosition.x = 0.0f;

		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;

		Vector3 cameraPosition = cameraTransform.position;
		// Aims 90% of the way from this fielder to the striker, with world x set to 0 on the
		// striker's side.
		Vector3 wicketPosition = strikerPosition * 0.9f + Animator.transform.position * 0.1f;

		Vector3 direction = (wicketPosition - cameraPosition).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(cameraPosition, direction, GameCamera.LBWFov);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(cameraPosition, direction, 1.5f, GameCamera.LBWFov);
		}
	}

	/// <summary>
	/// Like TrackBallCamera, but aims 0.35 s behind the ball's current time, with no pitch limit or
	/// padding, and stops at a rope check of 1.
	/// </summary>
	void TrackBallFromBehindCamera(bool instant = false)
	{
		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;

		Vector3 cameraPosition = cameraTransform.position;

		if (Ball.CurrentTrajectory == null)
		{
			return;
		}

		Vector3 ballPosition = Ball.CurrentTrajectory.GetPositionAt(Ball.CurrentTrajectoryTime - 0.35f);

		if (sceneGameplay.BoundaryCheck(ballPosition, SceneGameplay.BoundaryType.Rope) >= 1)
		{
			return;
		}

		Vector3 direction = (ballPosition - cameraPosition).normalized;

		Camera camera = Camera.main;

		// fov
		const float cameraFov = 5.6f;
		float frustumWidth = cameraFov * camera.aspect;
		float cameraPosMag = cameraPosition.magnitude;
		float frustumPlaneorigWidth = 2.0f * Mathf.Tan(0.5f * frustumWidth * Mathf.Deg2Rad) * cameraPosMag;
		float dist = Vector3.Distance(ballPosition, cameraPosition);
		float fov = 114.59156f * (Mathf.Atan(0.5f * frustumPlaneorigWidth / dist));
		float correctFov = fov / camera.aspect;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(cameraPosition, direction, correctFov);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(cameraPosition, direction, 2.5f, correctFov);
		}
	}

	/// <summary>
	/// Aims 1 m above the keeper's animated body at the keeper field of view. It does nothing while
	/// the ball has no trajectory.
	/// </summary>
	void TrackBallToKeeperCamera(bool instant = false)
	{
		Transform cameraTransform = sceneGameplay.GameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;
		
		Vector3 cameraPosition = cameraTransform.position;

		// Find keeper
		MatchData matchData = sceneGameplay.matchData;
		TeamData bowlingTeam = matchData.BowlingTeam;

		if (Ball.CurrentTrajectory == null)
		{
			return;
		}

		Fielder keeper = sceneGameplay.Fielders.fielders[bowlingTeam.PlayerIndexKeeper];
		Vector3 ballPosition = Ball.CurrentTrajectory.GetPositionAt(Ball.CurrentTrajectoryTime);
		Vector3 keeperPosition = keeper.Animator.transform.position + Vector3.up;
		Vector3 direction = (keeperPosition - cameraPosition).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(cameraPosition, direction, GameCamera.KeeperFov);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(cameraPosition, direction, 2.0f, GameCamera.KeeperFov);
		}
	}

	void WatchFielderCamera(bool instant = false)
	{
		GameCamera gameCamera = sceneGameplay.GameCamera;
		Transform cameraTransform = gameCamera.transform;
		cameraTransform.localPosition = Vector3.zero;
		
		Vector3 cameraPosition = cameraTransform.position;
		// Aims half a metre above this fielder's body root and keeps the camera's current desired
		// field of view.
		Vector3 fielderHeadPosition = Animator.transform.position + Vector3.up * 0.5f;
		Vector3 direction = (fielderHeadPosition - cameraPosition).normalized;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(cameraPosition, direction, gameCamera.DesiredFov);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(cameraPosition, direction, 2.0f, gameCamera.DesiredFov);
		}
	}
	#endregion

	#region Fielding
	public void Celebrate()
	{
		// Each fielder waits a random 0 to 0.2 s before the celebration, so a group of fielders
		// does not start in sync.
		StartCoroutine(CelebrateCoroutine());
	}

	IEnumerator CelebrateCoroutine()
	{
		// Animation
		yield return new WaitForSeconds(Random.Range(0.0f, 0.2f));

		Animator.CrossFadeInFixedTime("FieldCelebrate", 0.15f);
	}

	public void Field()
	{
		// Enters the fielding state, whose enter callback puts the fielder on its spot in the idle
		// pose.
		stateMachine.ChangeState(stateFielding, true);
	}

	void LookAtBall()
	{
		Vector3 worldDirection = Ball.Position[0] - Animator.transform.position;
		worldDirection.y = 0.0f;
		Animator.transform.LookAt(worldDirection);
	}

	void LookAtBatsman()
	{
		Vector3 worldDirection = sceneGameplay.Batters.Striker.transform.position - Animator.transform.position;
		worldDirection.y = 0.0f;
		Animator.transform.LookAt(worldDirection);
	}
	#endregion

	#region Idle
	void StateFielding_Enter(StateMachine stateMachine)
	{
		PlayerRing.SetActive(false);
		// The body returns to the fielding position and turns toward the world origin. For
		// example, a fielder at (10, 0, 0) faces along -x.
		Animator.transform.localPosition = Vector3.zero;
		Animator.transform.rotation = Quaternion.LookRotation(-Animator.transform.position.normalized);
		Animator.Play("FieldIdle");
	}

	void StateFielding_Update(StateMachine stateMachine) { }

	void StateFielding_Exit(StateMachine stateMachine) { }

	void WatchFielder()
	{
		// Only a non-keeper moves the camera, and only when the delivery is Caught, Boundary or
		// Wide. Missing delivery data changes nothing.
		DeliveryData deliveryData = Profile.GetCurrentDeliveryData();
		if (deliveryData == null)
		{
			return;
		}

		if (Keeper)
		{
			return;
		}

		if (deliveryData.Type == DeliveryType.Caught || deliveryData.Type == DeliveryType.Boundary || deliveryData.Type == DeliveryType.Wide)
		{
			sceneGameplay.CameraUpdateEvent = WatchFielderCameraUpdate;
		}
	}

	public void Intercept(Fielders.InterceptType interceptType, bool strafe = false)
	{
		// Any running intercept is stopped first, so a fielder has at most one intercept at a
		// time.
		StopIntercepting();
		interceptCoroutine = StartCoroutine(InterceptCoroutine(interceptType, strafe));
	}

	public void StopIntercepting()
	{
		// Speed and idle pose are reset only when an intercept was actually running.
		if (interceptCoroutine != null)
		{
			StopCoroutine(interceptCoroutine);
			interceptCoroutine = null;

			Animator.speed = 1.0f;
			Animator.CrossFadeInFixedTime("FieldIdle", 0.25f);
		}
	}

	/// <summary>
	/// Plays an intercept timed from its own start. The fielder runs or strafes for
	/// fielderRunDuration, starts the catch animation catchFrameTime before
	/// trajectoryInterceptTime, then picks the ball up. A chase instead runs toward the ball and
	/// stops without taking it. For example, with intercept 2.0 s and catch frame 0.3 s, the catch
	/// blend starts at 1.7 s.
	/// </summary>
	public IEnumerator InterceptCoroutine(Fielders.InterceptType interceptType, bool strafe)
	{
		Transform animatorTransform = Animator.transform;
		BallTrajectory ballTrajectory = Ball.CurrentTrajectory;
		Vector3 ballPosition = ballTrajectory.GetPositionAt(CatchAnimationParameters.trajectoryInterceptTime);
		Vector3 ballPositionXZ = new Vector3(ballPosition.x, 0.0f, ballPosition.z);

		Vector3 ballStartPosition = ballTrajectory.GetPositionAt(0.0f);
		Vector3 ballStartPositionXZ = new Vector3(ballStartPosition.x, 0.0f, ballStartPosition.z);
		Vector3 ballDirection = (ballPositionXZ - ballStartPositionXZ).normalized;

		Vector3 fielderPosition = Animator.transform.position;
		Vector3 fielderPositionXZ = new Vector3(fielderPosition.x, 0.0f, fielderPosition.z);
		Vector3 fielderRunDirection = (CatchAnimationParameters.fieldPositionToRunTo - fielderPositionXZ).normalized;

		Batsman striker = sceneGameplay.Batters.Striker;
		// Whether the striker could hit the ball is captured once at the start, and later decides
		// whether a catch can count.
		bool batsmanHitBall = striker.CanHitBall;
		float startTime = Time.time;

		if (!strafe)
		{
			// A running fielder turns to face the run. A strafing keeper keeps facing the same
			// way.
			animatorTransform.rotation = Quaternion.LookRotation(fielderRunDirection);
		}

		#region Animation
		float animationBlendY = CatchAnimationParameters.animationBlendY;
		int animationNameHash = CatchAnimationParameters.animationNameHash;
		float catchFrameTime = CatchAnimationParameters.catchFrameTime;
		float trajectoryInterceptTime = CatchAnimationParameters.trajectoryInterceptTime;
		float runSpeed = CatchAnimationParameters.runSpeed;

		if (interceptType == Fielders.InterceptType.Intercept)
		{
			// Run & complete
			if (!strafe)
			{
				Animator.speed = runSpeed / FielderRunSpeed;
				Animator.Play("Run");
				while ((Time.time - startTime) < CatchAnimationParameters.fielderRunDuration)
				{
					yield return null;
				}

				Animator.speed = 1.0f;
				Animator.CrossFadeInFixedTime("RunToCatch", 0.1f);
			}
			else	// Strafing
			{
				float desiredSpeed = runSpeed / KeeperStrafeSpeed;
				// The strafe animation never plays below half speed. For example, runSpeed 0.6813
				// wants 0.25, gets 0.5, and the wait is halved by scale 0.5.
				float clampedSpeed = Mathf.Max(desiredSpeed, 0.5f);
				Animator.speed = clampedSpeed;

				float scale = desiredSpeed / clampedSpeed;
					
				// Determine strafe direction
				Matrix4x4 worldToLocal = Animator.transform.worldToLocalMatrix;
				Vector3 localInterceptPosition = worldToLocal.MultiplyPoint(CatchAnimationParameters.fieldPositionToRunTo);

				// The clip side comes from whether the run-to point lies right (x ≥ 0) or left of
				// the keeper in the keeper's own space.
				if (localInterceptPosition.x >= 0.0f)
				{
					Animator.CrossFadeInFixedTime("KeeperStrafeRight", 0.2f);
				}
				else
				{
					Animator.CrossFadeInFixedTime("KeeperStrafeLeft", 0.2f);
				}

				yield return new WaitForSeconds(CatchAnimationParameters.fielderRunDuration * scale);

				Animator.speed = 1.0f;
				Animator.CrossFadeInFixedTime("KeeperStandIdle", 0.2f);
			}

			// Player rotation
			if (!strafe)
			{
				// Over catchFrameTime, each step applies the interpolated rotation toward the
				// catch facing and puts the body at the run-to point.
				TransitionManager.StartTransition(delegate(object rotation)
					{
						Animator.transform.rotation = (Quaternion)rotation;
						Animator.transform.position = CatchAnimationParameters.fieldPositionToRunTo;
					}, new object[]{ Animator.transform.rotation, Quaternion.LookRotation(CatchAnimationParameters.worldFacingDirection) },
					catchFrameTime, TransitionManager.TransitionLinear);
			}
			
			while ((Time.time - startTime) < trajectoryInterceptTime - catchFrameTime)
			{
				yield return null;
			}

			Animator.speed = 1.0f;
			// The Y blend value picks the catch pose before the catch clip blends in over
			// catchFrameTime, reaching full weight at the intercept time.
			Animator.SetFloat("Y", animationBlendY);
			Animator.CrossFadeInFixedTime(animationNameHash, catchFrameTime);

			while ((Time.time - startTime) < trajectoryInterceptTime)
			{
				yield return null;
			}

			// Caught?
			if (!strafe)
			{
				DeliveryData deliveryData = Profile.GetCurrentDeliveryData();

				if (deliveryData != null)
				{
					if (deliveryData.Type != DeliveryType.Bowled && batsmanHitBall)
					{
						// A catch counts only without strafing, when the delivery is not Bowled,
						// when the striker could hit the ball, and when the intercept comes at or
						// before the first bounce.
						if (trajectoryInterceptTime <= ballTrajectory.GetFirstBounceTime())
						{
							Animator.CrossFadeInFixedTime("FieldCaught", 0.25f);
							sceneGameplay.Batting_OutCaught(this);
						}
					}
				}
			}

			// Pickup
			Ball.Fielded();
			AttachBallToHand();

			// If caught, watch fielder
			WatchFielder();
		}
		else // Chase
		{
			// A running chase just stops in idle. A strafing chase also ends the delivery through
			// DeliveryComplete.
			if (!strafe)
			{
				Animator.speed = runSpeed / FielderRunSpeed;
				Animator.Play("Run");

				while ((Time.time - startTime) < CatchAnimationParameters.fielderRunDuration)
				{
					yield return null;
				}

				Animator.speed = 1.0f;
				Animator.CrossFadeInFixedTime("RunToIdle", 0.25f);
			}
			else
			{
				Animator.speed = runSpeed / KeeperStrafeSpeed;
				
				// Determine strafe direction
				Matrix4x4 worldToLocal = Animator.transform.worldToLocalMatrix;
				Vector3 localInterceptPosition = worldToLocal.MultiplyPoint(CatchAnimationParameters.fieldPositionToRunTo);

				if (localInterceptPosition.x >= 0.0f)
				{
					Animator.Play("KeeperStrafeRight");
				}
				else
				{
					Animator.Play("KeeperStrafeLeft");
				}

				while ((Time.time - startTime) < CatchAnimationParameters.fielderRunDuration)
				{
					yield return null;
				}

				Animator.speed = 1.0f;
				Animator.CrossFadeInFixedTime("FieldIdle", 1.0f);
				sceneGameplay.DeliveryComplete();
			}
		}
		#endregion

		// Clearing the handle when the intercept ends by itself means a later StopIntercepting
		// will not crossfade to idle.
		interceptCoroutine = null;
	}
	#endregion

	/// <summary>
	/// Only for a human bowler. A swipe of 12 inches per second gives a target power of 1, and the
	/// bar eases toward it over 0.2 s. The cap is 1 + 0.794702 × the bowling bonus total; a total
	/// of 0.5 gives about 1.397, which BowlBall maps to about 55 m/s before the multiplier.
	/// </summary>
	void UpdatePowerBar()
	{
		if (Bowler && !controlWithAI)
		{
			desiredNormalizedSwipeSpeed = physicalSwipeSpeed / 12.0f;
			currentNormalizedSwipeSpeed = Mathf.SmoothDamp(currentNormalizedSwipeSpeed, desiredNormalizedSwipeSpeed, ref normalizedSwipeSpeedVelocity, 0.2f);

			ProfileManager profileManager = ProfileManager.Instance;
			Profile profile = profileManager.Profile;
			float power = 1.0f + 0.794702f * profile.Codes.GetBonusTypeTotal(Codes.CodeType.Bowling, false);

			if (currentNormalizedSwipeSpeed >= power)
			{
				currentNormalizedSwipeSpeed = power;
				// At the cap the raw speed is pinned to the matching value, so decay starts from
				// the cap. Upward velocity is cleared so SmoothDamp cannot carry the power past
				// it.
				physicalSwipeSpeed = 12.0f * power;
				
				if (normalizedSwipeSpeedVelocity > 0.0f)
				{
					normalizedSwipeSpeedVelocity = 0.0f;
				}
			}
			
			sceneGameplay.UpdateSwipeSpeed(currentNormalizedSwipeSpeed);
		}
	}

	/// <summary>
	/// Normalized bowling power: 0 at rest and 1 at a 12-inch-per-second swipe. It can go above 1
	/// up to the bonus cap.
	/// </summary>
	float currentNormalizedSwipeSpeed;
	float desiredNormalizedSwipeSpeed;
	float normalizedSwipeSpeedVelocity;
	/// <summary>
	/// Swipe speed in inches per second. It is measured while input is enabled and decays
	/// otherwise.
	/// </summary>
	float physicalSwipeSpeed;
	/// <summary>
	/// Opened when a swipe starts and closed the first frame the pointer is up.
	/// </summary>
	bool powerBarInputEnabled = false;
}
