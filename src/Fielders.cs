using System.Collections;
using UnityEngine;

/// <summary>
/// Controls the 11 fielders on the pitch.
/// </summary>
public class Fielders : MonoBehaviour
{
	public const int MaxFielders = 11;
	public const float MaxFieldingHeightOfBall = 1.7f;

	// Fielding positions
	public Transform Keeper;
	public Transform Slip1;
	public Transform LongOn;
	public Transform LongOff;
	public Transform DeepExtraCover;
	public Transform DeepMidWicket;
	public Transform Cover;
	public Transform MidWicket;
	public Transform ThirdMan;
	public Transform DeepBackwardSquare;
	public Transform Bowler;

	// Other references to game stuff
	public SceneGameplay SceneGameplay;
	public GameObject PrefabFielder;

	// Positions available to each fielder
	[System.Serializable]
	public struct FieldSetting
	{
		public string Name;
		public Transform[] FieldPositions;
	}

	public FieldSetting[] FieldSettings;

	/// <summary>
	/// How a fielder reaches the ball.
	/// </summary>
	public enum InterceptType
	{
		Chase,
		Intercept,

	}

	// Animation parameters for catch animations
	private static readonly int[] CatchAnimationNameHashes	= { Animator.StringToHash("CatchLowLB"), Animator.StringToHash("CatchMidLB"), Animator.StringToHash("CatchHighLB") };
	private static readonly int[] CatchAnimationFrames		= { 36,		36,		48 }; // catch frame, out of 120
	private static readonly float[] CatchAnimationDurations	= { 1.5f,	1.5f,	1.3f };

	public Vector3[][] CatchPositions { get; set; }
	public Fielder[] fielders { get; set; }
	public Fielder KeeperFielder { get; set; }
	public Fielder BowlerFielder { get; set; }

	private Transform[] fieldingPositions;

	private bool controlBowlerWithAI;

	private int fieldSettingIndex;

	private Ball Ball { get; set; }

	/// <summary>
	/// Instantiate all 11 fielders from prefab.
	/// </summary>
	/// <param name="index">Fielder index.</param>
	private void CreateFielder(int index)
	{
		GameObject fielderGameObject = Instantiate<GameObject>(PrefabFielder);
		Fielder fielder = fielderGameObject.GetComponent<Fielder>();
		fielder.Ball = Ball;
		fielder.transform.SetParent(transform);
		fielders[index] = fielder;
	}

	/// <summary>
	/// One time initialisation.
	/// </summary>
	public void Load()
	{
		Ball = SceneGameplay.Ball;
		fielders = new Fielder[MaxFielders];
		// Nine slots, because the keeper and the bowler take the other two of the eleven places.
		fieldingPositions = new Transform[9];
		for (int i = 0; i < MaxFielders; i++)
		{
			CreateFielder(i);
		}

		StartCoroutine(CalculateCatchHeights());
	}

	/// <summary>
	/// Calculate the heights at which fielders could catch the ball at various positions under the current animations.
	/// </summary>
	/// <returns>Coroutine iterator.</returns>
	private IEnumerator CalculateCatchHeights()
	{
		// Three frames are waited before sampling so the spawned fielder's animator has run before
		// the hand is read.
		yield return null;
		yield return null;
		yield return null;

		Fielder fielder = fielders[0];

		CatchPositions = new Vector3[3][];

		AnimatorCullingMode previousCullingMode = fielder.Animator.cullingMode;
		// The animator is sampled while it may be off screen, so culling is switched off for the
		// sampling and restored afterwards.
		fielder.Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		for (int i = 0; i < CatchPositions.Length; i++)
		{
			int nameHash = CatchAnimationNameHashes[i];
			int frame = CatchAnimationFrames[i];
			float duration = CatchAnimationDurations[i];

			Vector3[] catchPositionRange = new Vector3[2];

			fielder.Animator.SetFloat("Y", 0f);
			// The normalized time comes from the catch frame. Example: frame 36 in a 1.5 s clip at
			// 120 frames per second gives 36 / 180 = 0.2. The highest catch, 48 in 1.3 s, gives
			// about 0.31.
			fielder.Animator.Play(nameHash, 0, frame / (duration * 120f));
			// A zero-length Update applies the pose at once so the hand bone can be read on this
			// frame without advancing the clip.
			fielder.Animator.Update(0f);
			// The hand is kept in animator space so GetCatchAnimationParameters can put it at any
			// place and facing with its own matrix.
			Vector3 rightHandAnimatorSpace = fielder.Animator.transform.worldToLocalMatrix.MultiplyPoint(fielder.RightHand.position);
			catchPositionRange[0] = rightHandAnimatorSpace;

			fielder.Animator.SetFloat("Y", 1f);
			fielder.Animator.Play(nameHash, 0, frame / (duration * 120f));
			fielder.Animator.Update(0f);
			rightHandAnimatorSpace = fielder.Animator.transform.worldToLocalMatrix.MultiplyPoint(fielder.RightHand.position);
			catchPositionRange[1] = rightHandAnimatorSpace;

			// Each entry holds two points, index 0 with Y = 0 and index 1 with Y = 1. Index 2 of
			// the array is the highest catch animation, and [2][1] is the highest reachable hand.
			CatchPositions[i] = catchPositionRange;
		}
		fielder.Animator.cullingMode = previousCullingMode;
	}

	/// <summary>
	/// Sets the field and the fielders' appearance before a delivery.
	/// </summary>
	public void PreDeliveryReset()
	{
		SetField();
		CustomiseAppearance();
	}

	/// <summary>
	/// Choose the closest fielder to intercept their trajectory and sets them running toward it.
	/// Or choose the fielder closest to to, or in the path of the boundary, and sets them running toward a point on the boundary.
	/// </summary>
	/// <param name="safeBoundary">True if the ball is rolling toward the boundary</param>
	/// <param name="interceptType">Tells whether the fielder intercepted the ball in the air or rolling on the ground</param>
	/// <param name="ballTime">Ball time type of the fielder interception</param>
	/// <param name="caught">For suitably high catches that are not run outs or runs in which the player is already in the vacinity of the ball, safeBoundary is unused and this will be true</param>
	public Fielder FieldBall(out bool safeBoundary, out InterceptType interceptType, out float ballTime, out bool caught)
	{
		Fielder fielder = GetClosestFielderToIntercept(out interceptType);
		safeBoundary = false;
		caught = false;
		BallTrajectory trajectory = Ball.CurrentTrajectory;

		if (fielder != null)
		{
			// Fielder can intercept
			fielder.Intercept(interceptType, false);
			ballTime = fielder.CatchAnimationParameters.trajectoryInterceptTime;
		}
		else
		{
			// Fielder can't intercept - find boundary position it will cross and closest fielder
			Vector3 position;
			GetPositionCrossedBoundary(out position, out ballTime);

			Vector3 breakBoundaryPos = new Vector3(position.x, 0f, position.z);

			fielder = GetClosestFielder(breakBoundaryPos);
			float fastestFielderRunTime = Vector3.Distance(fielder.Animator.transform.position, breakBoundaryPos) / Fielder.FielderRunSpeed;

			bool canBallBeCaughtAtBoundary = position.y <= CatchPositions[2][1].y;      // highest catching point
			// Half a second of slack allows the fielder to be a little late and still try for a
			// boundary catch.
			if (canBallBeCaughtAtBoundary && fastestFielderRunTime - 0.5f < ballTime)
			{
				// Fielder can cut off the ball - run towards it for a catch
				CatchAnimationParameters catchAnimationParameters = new CatchAnimationParameters();
				// The run speed is passed as 0 because with variable speed it is worked out from
				// the time to reach the ball.
				if (GetCatchAnimationParameters(fielder, trajectory, ballTime, breakBoundaryPos, 0f, ref catchAnimationParameters, false, true))
				{
					fielder.CatchAnimationParameters = catchAnimationParameters;
					fielder.Intercept(InterceptType.Intercept, false);
					interceptType = InterceptType.Intercept;
					ballTime = catchAnimationParameters.trajectoryInterceptTime;
				}
				else
				{
					catchAnimationParameters.fielderRunDuration = Mathf.Min(ballTime, fastestFielderRunTime);
					catchAnimationParameters.fieldPositionToRunTo = breakBoundaryPos;
					catchAnimationParameters.runSpeed = Fielder.FielderRunSpeed;

					fielder.CatchAnimationParameters = catchAnimationParameters;
					fielder.Intercept(InterceptType.Chase, false);
					safeBoundary = true;
				}
			}
			else
			{
				CatchAnimationParameters catchAnimationParameters = new CatchAnimationParameters();
				catchAnimationParameters.fielderRunDuration = Mathf.Min(ballTime, fastestFielderRunTime);
				catchAnimationParameters.fieldPositionToRunTo = breakBoundaryPos;
				catchAnimationParameters.runSpeed = Fielder.FielderRunSpeed;

				fielder.CatchAnimationParameters = catchAnimationParameters;
				fielder.Intercept(InterceptType.Chase, false);
				safeBoundary = true;
			}
		}

		// The ball counts as caught only when it is taken at or before its first bounce.
		if (interceptType == InterceptType.Intercept && ballTime <= trajectory.GetFirstBounceTime())
		{
			// Fielder has intercepted the ball by catching it - i.e. it wasn't a bounce
			caught = true;
		}

		return fielder;
	}

	/// <summary>
	/// Calculates which fielder is going to reach the ball first in the air or on the ground.
	/// </summary>
	/// <param name="interceptType">Whether the fielder is chasing the ball or intercepts it in the air.</param>
	/// <returns>Closest fielder assigned</returns>
	private Fielder GetClosestFielderToIntercept(out InterceptType interceptType)
	{
		BallTrajectory ballTrajectory = Ball.CurrentTrajectory;

		float shortestInterceptTime = float.MaxValue;
		Fielder bestFielder = null;
		CatchAnimationParameters bestCatchAnimParams = new CatchAnimationParameters();
		interceptType = InterceptType.Chase;

		// The flight is sampled in 5% steps and the last step is clamped to exactly 1. At the end
		// point the reach test is skipped and the collect is forced, so a fielder can still be
		// found.
		const float step = 0.05f;
		float normalizedTime = 0f;
		while (normalizedTime < 1f)
		{
			normalizedTime += step;
			if (normalizedTime > 1f)
			{
				normalizedTime = 1f;
			}
			float ballTime = normalizedTime * ballTrajectory.Duration;
			Vector3 ballPosition = ballTrajectory.GetPositionAt(ballTime);

			// Any point higher than the top of the highest catch is skipped, because no fielder
			// can take it there.
			bool canBallBeIntercepted = ballPosition.y <= CatchPositions[2][1].y;       // highest catching point

			if (canBallBeIntercepted)
			{
				float boundaryCheck = SceneGameplay.BoundaryCheck(ballPosition, SceneGameplay.BoundaryType.Rope);
				// The search stops once the ball is past the rope, since later points cannot be
				// fielded.
				if (boundaryCheck >= 1f)
				{
					// Ball is past the boundary - stop checking
					break;
				}

				Vector3 ballGround = new Vector3(ballPosition.x, 0f, ballPosition.z);
				for (int i = 0; i < MaxFielders; i++)
				{
					Fielder fielder = fielders[i];

					Vector3 fielderPos = fielder.Animator.transform.position;
					Vector3 fielderGround = new Vector3(fielderPos.x, 0f, fielderPos.z);
					float fielderRunTimeNeeded = Vector3.Distance(ballGround, fielderGround) / Fielder.FielderRunSpeed;      // Time to run from fielder to ball position
					// The 0.4 s allows for a slower start, and the 1 s lets a fielder be up to a
					// second late before being skipped.
					float fielderRunTimeNeededAssumingSlowerPace = fielderRunTimeNeeded + 0.4f;

					// Ignore out of reach fielders and balls the wicket keeper can't reach in the initial step - needs to be within 1s
					if (fielder.Keeper)
					{
						Vector3 ballAtWicketKeeper = fielder.transform.worldToLocalMatrix.MultiplyPoint(ballGround);
						Vector3 wicket = SceneGameplay.Stumps[SceneGameplay.BattingEnd].transform.position;
						Vector3 wicketAtWicketKeeper = fielder.transform.worldToLocalMatrix.MultiplyPoint(wicket);
						// The keeper skips balls that are level with the stumps or in front of
						// them, as seen from the keeper.
						if (ballAtWicketKeeper.z >= wicketAtWicketKeeper.z)
						{
							continue;
						}
					}
					if (normalizedTime != 1f && fielderRunTimeNeededAssumingSlowerPace - 1f > ballTime)
					{
						continue;
					}

					CatchAnimationParameters catchAnimParams = new CatchAnimationParameters();
					if (GetCatchAnimationParameters(fielder, ballTrajectory, ballTime, ballPosition, Fielder.FielderRunSpeed, ref catchAnimParams, normalizedTime == 1f))
					{
						// The fielder with the earliest intercept wins, and ties keep the one
						// found first.
						if (catchAnimParams.trajectoryInterceptTime < shortestInterceptTime)
						{
							bestFielder = fielder;
							bestCatchAnimParams = catchAnimParams;
							shortestInterceptTime = catchAnimParams.trajectoryInterceptTime;
							interceptType = InterceptType.Intercept;
						}
					}
				}
			}
		}

		if (bestFielder != null)
		{
			bestFielder.CatchAnimationParameters = bestCatchAnimParams;
		}

		return bestFielder;
	}

	/// <summary>
	/// Determines at which position and time the ball will cross the boundary
	/// </summary>
	/// <param name="position">Position of where the ball will cross the boundary</param>
	/// <param name="time">Time of the ball at the crossed position</param>
	/// <returns>True if the ball crosses the boundary</returns>
	private bool GetPositionCrossedBoundary(out Vector3 position, out float time)
	{
		const float step = 0.01f;
		// The scan starts half a second into the flight and steps every 0.01 s. If the ball never
		// passes the fielder stop line, the position stays zero and the time ends near the
		// duration.
		time = 0.5f;
		position = new Vector3();

		BallTrajectory ballTrajectory = SceneGameplay.Ball.CurrentTrajectory;
		if (ballTrajectory != null)
		{
			while (time < ballTrajectory.Duration)
			{
				Vector3 ballPosition = ballTrajectory.GetPositionAt(time);
				if (SceneGameplay.BoundaryCheck(ballPosition, SceneGameplay.BoundaryType.FielderStop) >= 1f)
				{
					// Ball is past the boundary - return this first position

					position = ballPosition;
					return true;
				}
				time += step;
			}
		}

		return false;
	}

	public Fielder GetClosestFielder(Vector3 pos)
	{
		int closestFielderIndex = 0;
		float distanceSquaredToClosest = float.MaxValue;
		for (int i = 0; i < MaxFielders; i++)
		{
			Fielder fielder = fielders[i];
			// The keeper is never chosen. If every distance were infinite the result would default
			// to fielder 0.
			if (fielder.Keeper)
				continue;
			Vector3 positionOffset = fielder.transform.position - pos;
			float distanceSquared = positionOffset.sqrMagnitude;
			if (distanceSquared < distanceSquaredToClosest)
			{
				distanceSquaredToClosest = distanceSquared;
				closestFielderIndex = i;
			}
		}

		return fielders[closestFielderIndex];
	}

	/// <summary>
	/// All fielders except the responsible fielder take their celebration animations.
	/// </summary>
	/// <param name="fielderResponsible">Fielder who should not celebrate</param>
	public void CelebrateWicket(Fielder fielderResponsible)
	{
		for (int i = 0; i < MaxFielders; i++)
		{
			Fielder fielder = fielders[i];
			if (fielder != fielderResponsible)
			{
				fielder.Celebrate();
			}
		}
	}

	/// <summary>
	/// All fielders move toward their field position, and keeper animates.
	/// </summary>
	public void Field()
	{
		for (int i = 0; i < MaxFielders; i++)
		{
			fielders[i].Field();
		}
	}

	/// <summary>
	/// Update fielders once per update step
	/// </summary>
	public void CustomUpdate()
	{
		for (int i = 0; i < MaxFielders; i++)
		{
			fielders[i].CustomUpdate();
		}
	}

	/// <summary>
	/// Sets the bowler in a position to start bowling the next delivery.
	/// </summary>
	public void StartBowling()
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
		TeamData bowlingTeam = matchData.BowlingTeam;
		fielders[bowlingTeam.PlayerIndexBowler].StartBowling();
	}

	/// <summary>
	/// Assigns the correct outfit and captain status for all players on the field
	/// </summary>
	public void CustomiseAppearance()
	{
		for (int i = 0; i < MaxFielders; i++)
		{
			fielders[i].CustomiseAppearance(i);
		}
	}

	/// <summary>
	/// Defines the two opening bowlers
	/// </summary>
	public void InitialiseInnings(bool ai)
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
		TeamData bowlingTeam = matchData.BowlingTeam;
		bowlingTeam.ActivateOpeningBowlers(matchData.SuperOver);
		// Setting -1 marks that no layout is chosen until SetField runs.
		fieldSettingIndex = -1;
		for (int i = 0; i < MaxFielders; i++)
		{
			fielders[i].InitialiseInnings(ai);
		}
	}

	/// <summary>
	/// Picks a field setting depending on power play and run rate, then places the keeper, the bowler and the remaining fielders.
	/// </summary>
	public void SetField()
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();

		// Select grouping index
		if (matchData.PowerPlay)
		{
			// Power play
			fieldSettingIndex = Random.Range(9, 12);
		}
		else
		{
			// Standard
			int groupIndex = 0;
			float runRate = matchData.BattingTeam.RunRate;
			if (runRate > 14f || matchData.SuperOver)
			{
				groupIndex = 2;
			}
			else if (runRate < 6f)
			{
				groupIndex = 1;
			}

			int minIndex = groupIndex * 3;
			int maxIndex = minIndex + 3;

			// The standard groups are 0 to 2 for a normal run rate, 3 to 5 under 6 an over, and 6
			// to 8 over 14 or in a super over. FieldSettings must have at least 12 entries.
			fieldSettingIndex = Random.Range(minIndex, maxIndex);
		}

		FieldSetting fieldSetting = FieldSettings[fieldSettingIndex];

		// Update fielding positions
		int i = 0;
		for (i = 0; i < 9; i++)     // Keeper and bowler have their own positions
		{
			fieldingPositions[i] = fieldSetting.FieldPositions[i];
		}

		// Allocate outstanding fielding positions
		TeamData fieldingTeam = matchData.BowlingTeam;
		// Keep track of assigned positions
		int mask = 0;
		// Parent has to be null or renderers are culled erroneously
		for (i = 0; i < MaxFielders; i++)
		{
			Fielder fielder = fielders[i];
			fielder.transform.SetParent(null);
		}
		// The X scale is mirrored by the striker's hand. HandIndex 0 gives +1 and HandIndex 1
		// gives -1, so all the field positions flip side.
		transform.localScale = new Vector3(-1 * (SceneGameplay.Batters.Striker.HandIndex * 2 - 1), 1f, 1f);

		// Field wicket keeper
		int wicketKeeperIndex = fieldingTeam.PlayerIndexKeeper;
		Fielder wicketKeeper = fielders[wicketKeeperIndex];
		wicketKeeper.SetFieldingPosition(Keeper, true);
		wicketKeeper.StartFielding();
		wicketKeeper.Bowler = false;
		// Bit i marks fielder i as placed. The & 31 keeps the shift within an int, and with eleven
		// fielders it never changes the index.
		mask |= 1 << (wicketKeeperIndex & 31);
		KeeperFielder = wicketKeeper;

		// Field the bowler
		int bowlerIndex = fieldingTeam.PlayerIndexBowler;
		Fielder currentFielder = fielders[bowlerIndex];
		currentFielder.SetFieldingPosition(Bowler, false);
		currentFielder.Bowler = true;
		currentFielder.AttachBallToHand();
		mask |= 1 << (bowlerIndex & 31);
		BowlerFielder = currentFielder;
		
		// Field outstanding fielders
		int remainingPositionIndex = 0;
		for (i = 0; i < MaxFielders; i++)
		{
			if ((mask & (1 << (i & 31))) == 0)
			{
				currentFielder = fielders[i];
				// The nine remaining fielders use the nine layout slots in order. This needs the
				// keeper and bowler indices to differ, or one fielder goes unplaced.
				Transform position = fieldingPositions[remainingPositionIndex++];
				currentFielder.SetFieldingPosition(position, false);
				currentFielder.StartFielding();
				currentFielder.Bowler = false;
			}
		}
	}

	/// <summary>
	/// Returns the fielder currently bowling.
	/// </summary>
	/// <returns>Bowler</returns>
	public Fielder GetCurrentBowler()
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
		if (matchData == null)
		{
			return null;
		}

		TeamData fieldingTeam = matchData.BowlingTeam;

		int bowlerIndex = fieldingTeam.PlayerIndexBowler;
		return fielders[bowlerIndex];
	}

	/// <summary>
	/// Takes a world position and fielder and position along a trajectory and calculates the values that would need to be set in the animator to intercept the ball.
	/// Returns false if the fielder cannot intercept in any possible position that they can catch
	/// Takes an input of how fast the fielder should be able to run, but if variable speed is true then the speed
	/// at which the fielder needs to move is determined by the time desired to reach the ball, otherwize the speed
	/// set in the input is the speed at which the fielder will move.
	/// Uses the cached hand positions of each catch animation and sees where the world trajectory intersects the plane of each of the catch lines.
	/// </summary>
	/// <param name="fielder">Fielder reference</param>
	/// <param name="ballTrajectory">Trajectory of the ball</param>
	/// <param name="ballTime">Time of the ball during interception</param>
	/// <param name="ballPosition">Position of the ball during interception</param>
	/// <param name="fielderRunSpeed">Speed at which fielder should run</param>
	/// <param name="catchAnimationParameters">Catch animation parameters</param>
	/// <param name="forceCollect">Returns certainly true but running as fast as possible rather than chasing to catch (i.e. boundary)</param>
	/// <param name="variableSpeed">Whether the fielder should adjust his speed accordingly</param>
	/// <returns>Returns true if the animation can arrive at the ball, or if the player is running to cross the boundary</returns>
	public bool GetCatchAnimationParameters(Fielder fielder, BallTrajectory ballTrajectory, float ballTime, Vector3 ballPosition, float fielderRunSpeed, ref CatchAnimationParameters catchAnimationParameters, bool forceCollect = false, bool variableSpeed = false)
	{
		Vector3 ballPointStart = ballTrajectory.GetPositionAt(0f);

		Vector3 ballStart = new Vector3(ballPointStart.x, 0f, ballPointStart.z);
		Vector3 ball = new Vector3(ballPosition.x, 0f, ballPosition.z);
		Vector3 directionBallToFielder = (ball - ballStart).normalized;
		// The catch frame sits on the ball's ground point and faces back along the hit. The keeper
		// keeps his own facing.
		Matrix4x4 fielderPointTransform = Matrix4x4.TRS(ball, fielder.Keeper ? fielder.Animator.transform.rotation : Quaternion.LookRotation(-directionBallToFielder), Vector3.one);
		Matrix4x4 fielderPointTransformInverse = fielderPointTransform.inverse;

		for (int i = 0; i < CatchPositions.Length; i++)
		{
			Vector3[] possibleCatchPoints = CatchPositions[i];
			Vector3 catchPointBottom = possibleCatchPoints[0];
			Vector3 catchPointTop = possibleCatchPoints[1];
			Vector3 catchPlaneDir = (catchPointTop - catchPointBottom).normalized;
			Vector3 perp = Vector3.Cross(Vector3.right, catchPlaneDir.normalized);
			Vector3 catchPointBottomRS = fielderPointTransform.MultiplyPoint(catchPointBottom);
			Vector3 catchPointTopRS = fielderPointTransform.MultiplyPoint(catchPointTop);
			Vector3 catchMidpoint = (catchPointBottomRS + catchPointTopRS) * 0.5f;
			// The plane's normal is taken in fielder space, then carried into world space with
			// MultiplyVector, so translation does not move it and only the rotation applies.
			Vector3 planePerpWorldSpace = fielderPointTransform.MultiplyVector(perp);
			Matrix4x4 catchCoordSpace = Matrix4x4.TRS(catchMidpoint, Quaternion.LookRotation(planePerpWorldSpace), Vector3.one);
			Matrix4x4 catchCoordSpaceInverse = catchCoordSpace.inverse;

			// Is the trajectory at the catch plane and correct height? This assumes that vertical lines through a plane are also vertical lines through every other parallel plane...
			float trajectoryTime = ballTrajectory.GetTimeAtLocalZ(0f, catchCoordSpaceInverse);
			Vector3 worldInterceptPos = ballTrajectory.GetPositionAt(trajectoryTime);
			Vector3 fielderInterceptPos = fielderPointTransformInverse.MultiplyPoint(worldInterceptPos);
			Vector3 intersectionWorldSpace = Math3d.ProjectPointOnLineSegment(catchPointBottomRS, catchPointTopRS, worldInterceptPos);

			// 0 is the ball at the bottom hand point, 1 at the top. Example: bottom at 0.5, top at
			// 1.5, ball at 1.2 gives 0.7, which goes to the animator as the "Y" blend.
			float catchLerp = (worldInterceptPos.y - catchPointBottomRS.y) / (catchPointTopRS.y - catchPointBottomRS.y);

			// Even within the catch animation range, the animator up/down is continuous - we just constrained the ranges in which we will use it in the game
			if (catchLerp >= -0.1f && catchLerp <= 1.1f)
			{
				// We need to create a valid relationship between the fielder speed and the time at which they will reach the ball - we needn't check if they would over-run the catching position as their run range means that they would over-run anyway
				catchAnimationParameters.animationNameHash = CatchAnimationNameHashes[i];
				catchAnimationParameters.animationBlendY = catchLerp;
				float catchAnimFrameForBallToArrive = CatchAnimationFrames[i] / (CatchAnimationDurations[i] * 120f);
				catchAnimationParameters.catchFrameTime = catchAnimFrameForBallToArrive;
				catchAnimationParameters.fieldPositionToRunTo = ball;
				catchAnimationParameters.planeIntersectionWorldSpace = intersectionWorldSpace;
				catchAnimationParameters.debugPoints = new[] { catchPointBottomRS, catchPointTopRS };

				Vector3 animFielderPosition = fielder.Animator.transform.position;
				Vector3 animFielderGround = new Vector3(animFielderPosition.x, 0f, animFielderPosition.z);

				float distanceFielderToBall = Vector3.Distance(animFielderGround, ball);
				float fielderRunDuration, fielderRunSpeedAdjusted;

				if (variableSpeed)
				{
					// Adjust run speed to reach destination
					fielderRunDuration = trajectoryTime - catchAnimFrameForBallToArrive;
					// The fielder must be in place before the catch frame plays, so the run time
					// is the intercept time less the lead-in. A lead-in equal to or longer than
					// the intercept time gives a zero or negative duration.
					fielderRunSpeedAdjusted = distanceFielderToBall / fielderRunDuration;
				}
				else
				{
					// Use the given run speed
					fielderRunDuration = distanceFielderToBall / fielderRunSpeed;
					fielderRunSpeedAdjusted = fielderRunSpeed;
				}

				catchAnimationParameters.runSpeed = fielderRunSpeedAdjusted;
				catchAnimationParameters.fielderRunDuration = fielderRunDuration;

				// A trajectory time of -1 is the value checked here for "never reaches the plane".
				// The run fields above are filled first, so a forced collect still has a run
				// duration and speed.
				if (trajectoryTime == -1f && !forceCollect)
				{
					// Ball's not anywhere near the catch plane - we've looked through all the catch periods and can't find a catch time. Can't catch the ball.
					return false;
				}

				catchAnimationParameters.trajectoryInterceptTime = trajectoryTime;

				Vector3 worldFacingDirection = -directionBallToFielder;
				catchAnimationParameters.worldFacingDirection = worldFacingDirection;

				if (variableSpeed)
				{
					// We've already adjusted speed to get to the ball at the right time
					return true;
				}

				float totalTimeForFielderMove = fielderRunDuration + catchAnimFrameForBallToArrive;
				if (totalTimeForFielderMove <= trajectoryTime)            // There's enough time for the fielder to both run there and then animate the catch start
				{
					return true;
				}
				else if (forceCollect)
				{
					worldFacingDirection = (ball - animFielderGround).normalized;
					// This shifts the run target back along the running direction by the ball's
					// forward offset from the fielder point, so the fielder meets the ball's path
					// sooner rather than the ground point.
					ball -= worldFacingDirection * fielderInterceptPos.z;
					fielderRunDuration = Vector3.Distance(animFielderGround, ball) / fielderRunSpeed;

					catchAnimationParameters.fielderRunDuration = fielderRunDuration;
					catchAnimationParameters.fieldPositionToRunTo = ball;
					// For a forced collect the intercept time is when the fielder arrives and
					// starts the catch, not when the ball is there.
					catchAnimationParameters.trajectoryInterceptTime = fielderRunDuration + catchAnimFrameForBallToArrive;
					catchAnimationParameters.worldFacingDirection = worldFacingDirection;
					return true;
				}
			}
		}

		return false;
	}
}
