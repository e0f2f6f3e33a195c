using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Triangulator.Geometry;

public class Batsman : MonoBehaviour
{
	/// <summary>
	/// Bounds of the hit-speed scale. HitBallCoroutine maps a normalized swipe of 0..1 onto 10..40,
	/// and HitBall grades the particle effect by where the final speed falls in this range, so 25
	/// sits at 0.5.
	/// </summary>
	public const float MinBallHitSpeed = 10.0f;
	public const float MaxBallHitSpeed = 40.0f;
	public const float SuperBallHitSpeed = 70.0f;

	/// <summary>
	/// Time for one run at full pace, 13.5 / 5.4516, about 2.48 seconds; C# lets a const use the
	/// private consts declared below it.
	/// </summary>
	public const float RunTime = RunDistance / MaxRunSpeed;

	/// <summary>
	/// Distance of each crease from the pitch centre along world z; UpdateBattingEnd puts the
	/// striker at plus or minus this value and the non-striker at the opposite sign.
	/// </summary>
	private const float BattingZ = 8.75f;

	/// <summary>
	/// Measured in inches, because pointer positions are divided by Screen.dpi; a drag of 0.05 inch
	/// from the press point commits the stroke in StatePreStroke_Update.
	/// </summary>
	private const float PhysicalDistanceThreshold = 0.05f;

	private const float MaxRunSpeed = 5.4516f;
	/// <summary>
	/// Also the local-z mark a batsman must pass on an outward leg in RunCoroutine before that run
	/// counts.
	/// </summary>
	private const float RunDistance = 13.5f;

	private const int DelaunayPointCount = 9;

	/// <summary>
	/// Order matters: InitialiseBattingStrokeData stamps the name and hash of entry i onto stroke
	/// index i of the baked table, and ReadTriangulationData bakes in this same order.
	/// </summary>
	public BattingStrokeData[] BattingStrokes;

	public Player Player;
	public Animator Animator;
	public Transform Bat;

	public BallTrajectory Trajectory;

	public BatsmanAnimationEvents BatsmanAnimationEvents;

	public Transform EndOfBat;
	public Transform Spine;

	public ParticleSystem[] HitEffects;

	public TextMesh Label;

	public GameObject PlayerRing;

	/// <summary>
	/// Body capsules swept against the ball; a contact here deflects the ball off the pads and can
	/// give LBW.
	/// </summary>
	public CapsuleCollider[] CapsuleData;
	/// <summary>
	/// Glove capsules, tested before the body ones; a contact here sets CanHitBall and skips the
	/// pad sound and the LBW checks.
	/// </summary>
	public CapsuleCollider[] CapsuleDataHands;

	public Transform BlobShadow;
	public Transform RootBone;
	public Transform LeftFootBone;
	public Transform RightFootBone;

	/// <summary>
	/// Pointer state sampled once per CustomUpdate; previousMouseDown is copied at the end of that
	/// method, so a state sees a new press as mouseDown true with previousMouseDown false.
	/// </summary>
	private bool mouseDown;
	private bool previousMouseDown;
	private Vector2 mousePosition;

	/// <summary>
	/// Pointer positions in inches (pixels / dpi), so swipe distance and speed do not depend on
	/// screen density.
	/// </summary>
	private Vector2 initialPhysicalMousePosition;
	private Vector2 previousPhysicalMousePosition;
	private Vector2 screenStrokeDirection;
	/// <summary>
	/// Stroke direction in the batsman's local ground plane, with x as local x and y as local z;
	/// Vector2.up points straight along the batsman's forward axis.
	/// </summary>
	private Vector2 localStrokeDirection;

	private StateMachine stateMachine;
	private State stateWaitingForStrokeInput;
	private State statePreStroke;
	private State stateStroke;
	private State stateIdle;
	private State stateIdleWithCollision;

	/// <summary>
	/// Cached once in Start and used to turn pixel coordinates into inches.
	/// </summary>
	private float dpi;

	private Plane groundPlane;
	private Vector2 initialMousePosition;
	private float initialMousePositionTime;
	/// <summary>
	/// Screen offset from the press point to the batsman's projected position, added to later
	/// pointer samples so the drag is read as if it began on the batsman.
	/// </summary>
	private Vector2 mousePositionOffset;

	private float physicalSwipeDistance;
	private float physicalSwipeSpeed;
	private bool powerBarInputEnabled;
	/// <summary>
	/// Power bar value: desiredNormalizedSwipeSpeed is the raw target, currentNormalizedSwipeSpeed
	/// the smoothed value HitBallCoroutine turns into ball speed, and normalizedSwipeSpeedVelocity
	/// is SmoothDamp's running velocity.
	/// </summary>
	private float currentNormalizedSwipeSpeed;
	private float desiredNormalizedSwipeSpeed;
	private float normalizedSwipeSpeedVelocity;

	private SceneGameplay sceneGameplay;

	private bool controlWithAI;

	/// <summary>
	/// Camera projection captured when a swipe begins, so the screen-to-ground mapping stays fixed
	/// for the whole swipe even if the game camera moves.
	/// </summary>
	private Matrix4x4 initialCameraScreenToWorld;
	private Matrix4x4 initialCameraWorldToScreen;

	/// <summary>
	/// World z of the striker's and non-striker's crease for the current bowling end, set by
	/// UpdateBattingEnd.
	/// </summary>
	private float strikerZ;
	private float nonStrikerZ;

	/// <summary>
	/// Candidate strokes gathered by the stroke searches, and the one finally played; chosenStroke
	/// also supplies NameHash and TimeToIntercept to HitBallCoroutine.
	/// </summary>
	private List<BattingStroke> validStrokes;
	private BattingStroke chosenStroke;
	/// <summary>
	/// Handle of RunCoroutine; Running() reports true exactly while it is set.
	/// </summary>
	private Coroutine runningCoroutine;

	private float startStrokeGameTime;

	/// <summary>
	/// Each capsule's world matrix at the previous test, so the collision sweep covers the
	/// capsule's motion between frames as well as the ball's.
	/// </summary>
	private Matrix4x4[] previousCapsuleMatrices;
	private Matrix4x4[] previousHandsCapsuleMatrices;

	/// <summary>
	/// Range 0..1, set by AIStrokeCoroutine from the match situation; CalculateBallFinalVelocity
	/// scales AI lift by it.
	/// </summary>
	private float normalizedRisk;

	/// <summary>
	/// Rolling record of recent deliveries that the AI compares the next one against.
	/// </summary>
	private AIMemory memoryAI = new AIMemory();

	public Ball Ball { get; set; }

	public bool Striker { get; set; }

	public float TimerRunning { get; private set; }

	/// <summary>
	/// True once a stroke is set to connect or the gloves have touched the ball;
	/// TestBatsmanBallCollision returns at once while it is set.
	/// </summary>
	public bool CanHitBall { get; set; }

	/// <summary>
	/// 0 or 1; 1 selects the mirrored '_m' animation clips, flips stroke angles and mirrors the LBW
	/// line test.
	/// </summary>
	public int HandIndex { get; set; }

	/// <summary>
	/// Builds the five states, subscribes to animation and scene events, sizes the previous-matrix
	/// arrays to the capsule arrays and fills stroke timing data; OnDestroy removes the same
	/// subscriptions.
	/// </summary>
	private void Start()
	{
		dpi = UnityEngine.Screen.dpi;

		sceneGameplay = SceneManager.Instance.CurrentScene as SceneGameplay;
		sceneGameplay.RunInStartEvent += SceneGameplay_RunInStartEvent;

		// Ground plane at y = 0, the surface that swipe positions are projected onto.
		groundPlane = new Plane(Vector3.up, 0.0f);

		previousCapsuleMatrices = new Matrix4x4[CapsuleData.Length];
		previousHandsCapsuleMatrices = new Matrix4x4[CapsuleDataHands.Length];

		statePreStroke = new State(StatePreStroke_Enter, StatePreStroke_Update, null);
		stateStroke = new State(StateStroke_Enter, StateStroke_Update, null);
		stateWaitingForStrokeInput = new State(null, StateWaitingForStroke_Update, null);
		stateIdle = new State(null, null, null);
		stateIdleWithCollision = new State(StateIdleWithCollision_Enter, StateIdleWithCollision_Update, null);
		stateMachine = new StateMachine();

		BatsmanAnimationEvents.IdleEnterEvent += BatsmanAnimationEvents_IdleEnterEvent;
		BatsmanAnimationEvents.FootStepEvent += BatsmanAnimationEvents_FootStepEvent;

		validStrokes = new List<BattingStroke>();

		// Must run before any stroke search, because the searches match strokes by the NameHash it
		// sets.
		InitialiseBattingStrokeData();

	}

	/// <summary>
	/// Runs after animation each frame, so the shadow follows the root bone's final position while
	/// staying unrotated.
	/// </summary>
	public void LateUpdate()
	{
		BlobShadow.position = RootBone.position;
		BlobShadow.rotation = Quaternion.identity;
	}


	/// <summary>
	/// Animation event handler: the type string picks a footstep bank, each played at a quarter
	/// volume; any other type plays nothing.
	/// </summary>
	private void BatsmanAnimationEvents_FootStepEvent(string type)
	{
		AudioManager audioManager = AudioManager.Instance;

		if (type == "light")
		{
			AudioSource footStepAudio = audioManager.PlaySoundRandomRandomPitchVolume("sfx_player_footstep_light_", 5);
			audioManager.AudioAdjustVolume(footStepAudio, 0.25f);
		}
		else if (type == "heavy")
		{
			AudioSource footStepAudio = audioManager.PlaySoundRandomRandomPitchVolume("sfx_player_footstep_heavy_", 5);
			audioManager.AudioAdjustVolume(footStepAudio, 0.25f);
		}
		else if (type == "scuff")
		{
			AudioSource footStepAudio = audioManager.PlaySoundRandomRandomPitchVolume("sfx_player_footscuff_", 3);
			audioManager.AudioAdjustVolume(footStepAudio, 0.25f);
		}
	}

	/// <summary>
	/// Editor-time bake of the stroke table. For each hand, stroke and three contact timings it
	/// poses the animator at the contact frame on a 3 by 3 grid of X/Y blend values and records
	/// where the end of the bat lands. HandIndex itself is the loop variable, so
	/// ConvertAnimationForHand picks the mirrored clips on the second pass.
	/// </summary>
	public void ReadTriangulationData()
	{
		BatsmanStrokeTriangulationData.TriangulationData = new TriangulationData[2][][];

		for(HandIndex = 0; HandIndex < 2; ++HandIndex)
		{
			BatsmanStrokeTriangulationData.TriangulationData[HandIndex] = new TriangulationData[BattingStrokes.Length][];
		
			for(int strokeIndex = 0; strokeIndex < BattingStrokes.Length; ++strokeIndex)
			{
				BattingStrokeData battingStrokeData = BattingStrokes[strokeIndex];
			
				// One entry per contact timing: the first, middle and last frame listed for this
				// stroke in GridConnectionFrameTable.
				TriangulationData[] triangulationDataList = new TriangulationData[3];

				for(int triangulationIndex = 0; triangulationIndex < triangulationDataList.Length; ++triangulationIndex)
				{
					// Scales the table's frame number by clip frame rate / 30, so on a 60 fps clip
					// frame 10 becomes frame 20.
					float fixedFrameRate = (battingStrokeData.ReferenceClip.frameRate / 30.0f);
					float[] data = GridConnectionFrameTable.Data[battingStrokeData.LuaName.ToHash()];
					
					int frameIndex = 0;
					
					// The middle sample index is ceil((n - 1) / 2): for 5 entries the timings use
					// indices 0, 2 and 4, for 4 entries 0, 2 and 3.
					if(triangulationIndex == 1)
					{
						frameIndex = Mathf.CeilToInt((data.Length - 1) * 0.5f);
					}
					else if(triangulationIndex == 2)
					{
						frameIndex = data.Length - 1;
					}
					
					float animationFrame = data[frameIndex];
					
					float correctContactFrame = fixedFrameRate * animationFrame;
					// Fraction of the clip at contact, relying on FrameCount from
					// InitialiseBattingStrokeData; frame 20 of 40 gives 0.5.
					float normalisedAnimTime = correctContactFrame / battingStrokeData.FrameCount;
		
					List<Vector2> vertices = new List<Vector2>();
					List<Vector3> directions = new List<Vector3>();
					float averageLocalZ = 0.0f;
					
					// Grid point (i, j) gets vertex index i * 3 + j, with X = i - 1 in -1..1 and Y
					// = 0.5 j in 0..1; GetAnimationParams inverts this numbering to turn vertex
					// indices back into blend values.
					for(int i = 0; i < 3; i++)
					{
						for(int j = 0; j < 3; j++)
						{			
							float animationX = -1.0f + i;
							float animationY = 0.5f * j;
							
							Animator.SetFloat("X", animationX);
							Animator.SetFloat("Y", animationY);
							Animator.Play(ConvertAnimationForHand(battingStrokeData.LuaName), 0, normalisedAnimTime);
							// A zero-length update forces the animator to evaluate the pose now,
							// so EndOfBat reflects the parameters just set.
							Animator.Update(0.0f);
							
							// Read local position of End of Bat
							Vector3 endOfBatLocal = transform.worldToLocalMatrix.MultiplyPoint(EndOfBat.position);
							averageLocalZ += endOfBatLocal.z;
							// Adding the Vector3 to a Vector2 list keeps only local x and y, the
							// sideways and height coordinates; depth is averaged separately into
							// AverageLocalZ.
							vertices.Add(endOfBatLocal);
							
							Vector3 endOfBatDirectionLocal = transform.worldToLocalMatrix.MultiplyVector(Bat.forward);
							directions.Add(endOfBatDirectionLocal);
						}
					}
		
					averageLocalZ /= vertices.Count;
		
					// Delaunay triangulation of the nine points, so a ball position inside their
					// hull falls in a triangle whose three grid points bracket it.
					List<Triangle> triangles = Triangulator.Delaunay.Triangulate(vertices);
					
					// Clip info comes from the state just played, so duration and frame count are
					// those of the hand-specific clip.
					AnimationClip animationClip = Animator.GetCurrentAnimatorClipInfo(0)[0].clip;
					
					float duration = animationClip.length;
					float frameCount = duration * animationClip.frameRate;
		
					// StrokeName and StrokeNameHash stored here are replaced at runtime by
					// InitialiseBattingStrokeData.
					TriangulationData triangulationData = new TriangulationData() { StrokeName = battingStrokeData.LuaName, StrokeNameHash = battingStrokeData.NameHash, AverageLocalZ = averageLocalZ, AnimFrame = correctContactFrame, AnimDuration = duration, AnimFrameCount = frameCount, Vertices = vertices.ToArray(), Triangles = triangles.ToArray() };
					
					triangulationDataList[triangulationIndex] = triangulationData;
				}
				
				BatsmanStrokeTriangulationData.TriangulationData[HandIndex][strokeIndex] = triangulationDataList;
			}
		}
	}

	/// <summary>
	/// Turns the baked table into C# source for a static class of the same name, with one nested
	/// initializer per hand, stroke and timing, and writes it to a fixed file path.
	/// </summary>
	public void WriteTriangulationData()
	{
		string source = string.Empty;
		
		source += "using UnityEngine;\n";
		source += "using System.Collections;\n";
		source += "using System.Collections.Generic;\n";
		source += "using Triangulator.Geometry;\n";
		source += "public static class BatsmanStrokeTriangulationData\n";
		source += "{\n";
		source += "public static TriangulationData[][][] TriangulationData = new TriangulationData[][][]\n{\n";
		
		for(int handIndex = 0; handIndex < BatsmanStrokeTriangulationData.TriangulationData.Length; ++handIndex)
		{
			TriangulationData[][] handTriangulationData = BatsmanStrokeTriangulationData.TriangulationData[handIndex];
			
			source +=  "new TriangulationData[][]\n{\n";
			
			for(int strokeIndex = 0; strokeIndex < handTriangulationData.Length; ++strokeIndex)
			{
				TriangulationData[] strokeTriangulationData = BatsmanStrokeTriangulationData.TriangulationData[handIndex][strokeIndex];
				
				source +=  "new TriangulationData[3]\n{\n";
				
				for(int timingIndex = 0; timingIndex < strokeTriangulationData.Length; ++timingIndex)
				{
					TriangulationData data = strokeTriangulationData[timingIndex];
					
					source +=  "new TriangulationData()\n{\n";
					
					// Each float gets an f suffix so the generated literal is a float.
					source +=  "\t AnimDuration = " + data.AnimDuration + "f,\n";
					source +=  "\t AnimFrame = " + data.AnimFrame + "f,\n";
					source +=  "\t AnimFrameCount = " + data.AnimFrameCount + "f,\n";
					source +=  "\t AverageLocalZ = " + data.AverageLocalZ + "f,\n";
					source +=  "\t StrokeName = \"" + data.StrokeName + "\",\n";
					source +=  "\t StrokeNameHash = " + data.StrokeNameHash + ",\n";			
					
					source += "\t Triangles = new Triangle[]\n{\n";
					
					for(int i = 0; i < data.Triangles.Length; i++)
					{
						int[] indices = data.Triangles[i].indices;
						// Braces are doubled because string.Format treats single ones as
						// placeholders.
						source += string.Format("\tnew Triangle() {{ indices = new int[3] {{ {0}, {1}, {2} }} }},\n", indices[0], indices[1], indices[2]);
					}
					
					source += "},\n";
					
					source += "\t Vertices = new Vector2[]\n{\n";
					
					for(int i = 0; i < data.Vertices.Length; i++)
					{
						Vector2 d = data.Vertices[i];
						source += string.Format("\tnew Vector2({0}f, {1}f),\n", d.x, d.y);
					}
					
					source += "},\n";
		
					source += "},\n";
				}
				
				source += "},\n";
			}
			
			source += "},\n";
		}
		
		source += "};\n";
		source += "}\n";
		
		System.IO.File.WriteAllText("E:\\BatsmanStrokeTriangulationData.cs", source);
	}

	/// <summary>
	/// Context-menu entry on the component: bakes from the current animator, then writes the source
	/// file.
	/// </summary>
	[ContextMenu("Save Triangulation Data")]
	public void SaveBatsmanTriangulationData()
	{
		ReadTriangulationData();
		WriteTriangulationData();
	}

	/// <summary>
	/// Caches each stroke's clip length, frame count (1.5 s at 30 fps gives 45) and name hash, then
	/// renames the baked table's entries by stroke index. BattingStrokes needs at least as many
	/// entries as each hand has strokes in the table.
	/// </summary>
	public void InitialiseBattingStrokeData()
	{
		for (int i = 0; i < BattingStrokes.Length; ++i)
		{
			BattingStrokeData battingStroke = BattingStrokes[i];
			
			string name = battingStroke.LuaName;

			AnimationClip animationClip = battingStroke.ReferenceClip;
			float duration = animationClip.length;
			
			battingStroke.Duration = duration;
			battingStroke.FrameCount = duration * animationClip.frameRate;
			battingStroke.NameHash = name.ToHash();
		}

		// The fixed table holds the strokes in this list's order, as ReadTriangulationData bakes
		// them, so each entry takes its stroke's name from here.
		foreach (TriangulationData[][] strokes in BatsmanStrokeTriangulationData.TriangulationData)
		{
			for (int i = 0; i < strokes.Length; ++i)
			{
				foreach (TriangulationData triangulationData in strokes[i])
				{
					triangulationData.StrokeName = BattingStrokes[i].LuaName;
					triangulationData.StrokeNameHash = BattingStrokes[i].NameHash;
				}
			}
		}
	}

	/// <summary>
	/// Loads the striker's or non-striker's record from the current match and applies gender, skin,
	/// uniform, hand and name label.
	/// </summary>
	private void CustomiseAppearance()
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
		TeamData battingTeamData = matchData.BattingTeam;
		PlayerData playerData = Striker ? battingTeamData.StrikerPlayerData : battingTeamData.NonStrikerPlayerData;
		PlayerDatabase.Team.Player playerDatabase = battingTeamData.GetDatabasePlayer(playerData.PlayerIndex);

		Player.SetGender(battingTeamData.Gender);
		Player.SetBatsman();
		Player.SetSkinColour(playerDatabase.SkinColour);

		Player.SetUniformColour(battingTeamData.TeamIndex, playerData.PlayerIndex + 11);

		// The BattingHand enum value becomes HandIndex directly, so its value 1 is the one that
		// mirrors clips and directions.
		HandIndex = (int)playerDatabase.BattingHand;

		Label.text = string.Format("{0}", playerDatabase.Surname);
	}

	/// <summary>
	/// Puts the batsman into the idle state, which runs no collision tests, before repositioning
	/// him. CustomiseAppearance runs before UpdateBattingEnd because the striker's sideways offset
	/// there depends on HandIndex.
	/// </summary>
	public void PreDeliveryReset()
	{
		stateMachine.ChangeState(stateIdle);

		CustomiseAppearance();

		CanHitBall = false;

		Animator.SetBool("Run", false);

		UpdateBattingEnd();
	}

	/// <summary>
	/// Only the striker gets the power bar cleared, both locally and in the scene UI, and the
	/// player ring, shown only when a human controls him; the non-striker waits in RunWait.
	/// </summary>
	public void StartBatting()
	{
		if(Striker)
		{
			Animator.transform.localPosition = Vector3.zero;

			PlayerRing.SetActive(!controlWithAI);

			currentNormalizedSwipeSpeed = 0.0f;
			sceneGameplay.UpdateSwipeSpeed(0.0f);
			desiredNormalizedSwipeSpeed = 0.0f;
			normalizedSwipeSpeedVelocity = 0.0f;

			sceneGameplay.ResetSwipeSpeed();

			Animator.speed = 1.0f;
			Animator.Play(ConvertAnimationForHand("Idle"));
		}
		else
		{
			Animator.transform.localPosition = Vector3.zero;

			PlayerRing.SetActive(false);

			Animator.speed = 1.0f;
			Animator.Play(ConvertAnimationForHand("RunWait"));
		}
	}

	public void InitialiseInnings(bool ai)
	{
		controlWithAI = ai;
	}

	private void BatsmanAnimationEvents_IdleEnterEvent()
	{
	}

	private void OnDestroy()
	{
		if(BatsmanAnimationEvents != null)
		{
			BatsmanAnimationEvents.IdleEnterEvent -= BatsmanAnimationEvents_IdleEnterEvent;
			BatsmanAnimationEvents.FootStepEvent -= BatsmanAnimationEvents_FootStepEvent;
		}

		if(sceneGameplay != null)
		{
			sceneGameplay.RunInStartEvent -= SceneGameplay_RunInStartEvent;
		}
	}

	/// <summary>
	/// Called when the delivery is bowled. Only an AI striker reacts here: it starts the stroke
	/// coroutine and enters the collision-testing idle state, so a missed ball can still strike
	/// pads or gloves. A human striker is already waiting for input from
	/// SceneGameplay_RunInStartEvent.
	/// </summary>
	public void Ball_BowledEvent()
	{
		if (Striker == false)
		{
			return;
		}

		if (controlWithAI)
		{
			StartCoroutine(AIStrokeCoroutine());

			stateMachine.ChangeState(stateIdleWithCollision);
		}
	}

	/// <summary>
	/// Per-frame entry called by the owner rather than by Unity's Update: it samples the pointer,
	/// runs the current state, draws debug lines, then latches the pointer state.
	/// </summary>
	public void CustomUpdate()
	{
		mousePosition = Input.mousePosition;
		mouseDown = ScreenManager.Instance.PointerDown;

		if (stateMachine != null)
		{
			stateMachine.Update();
		}

		// Debug view of the chosen stroke's three triangulations, each placed at its average depth
		// and moved to world space before Debug.DrawLine.
		if (BatsmanStrokeTriangulationData.TriangulationData != null)
		{
			TriangulationData[] triangulationDataList = BatsmanStrokeTriangulationData.TriangulationData[HandIndex][chosenStroke.TriangulationIndex];

			foreach (TriangulationData triangulationData in triangulationDataList)
			{
				Triangle[] triangles = triangulationData.Triangles;
				Vector2[] vertices = triangulationData.Vertices;
			
				for(int triangleIndex = 0; triangleIndex < triangles.Length; ++triangleIndex)
				{
					Triangle triangle = triangles[triangleIndex];
	
					Vector3[] trianglePoints = new Vector3[3];
					
					for(int i = 0; i < trianglePoints.Length; i++)
					{
						Vector3 point = vertices[triangle.indices[i]];
						point.z = triangulationData.AverageLocalZ;
						point = transform.localToWorldMatrix.MultiplyPoint(point);
						
						trianglePoints[i] = point;
					}
				
					Debug.DrawLine(trianglePoints[0], trianglePoints[1], Color.magenta);
					Debug.DrawLine(trianglePoints[1], trianglePoints[2], Color.magenta);
					Debug.DrawLine(trianglePoints[2], trianglePoints[0], Color.magenta);
				}
			}
		}
		
		previousMouseDown = mouseDown;
	}

	/// <summary>
	/// Converts swipe speed to a power value for the human striker: 12 inches per second fills the
	/// bar to 1, so 6 in/s targets 0.5, and SmoothDamp approaches the target over about 0.2 s.
	/// </summary>
	private void UpdatePowerBar()
	{
		if(Striker && !controlWithAI)
		{
			desiredNormalizedSwipeSpeed = physicalSwipeSpeed / 12.0f;
			
			currentNormalizedSwipeSpeed = Mathf.SmoothDamp(currentNormalizedSwipeSpeed, desiredNormalizedSwipeSpeed, ref normalizedSwipeSpeedVelocity, 0.2f);
			
			ProfileManager profileManager = ProfileManager.Instance;
			Profile profile = profileManager.Profile;
			
			// A batting bonus total b raises the cap to 1 + 0.794702 b. HitBallCoroutine divides
			// the excess over 1 by the same factor, so swiping at the cap gives a code power of
			// exactly b.
			float codeBonusPercentage = profile.Codes.GetBonusTypeTotal(Codes.CodeType.Batting);

			float threshold = 1.0f + 0.794702f * codeBonusPercentage;

			// At the cap, the raw speed is pinned so the next target also equals the cap, and
			// upward velocity is zeroed so SmoothDamp does not overshoot. With b = 0 the cap is 1
			// and physicalSwipeSpeed becomes 12.
			if (currentNormalizedSwipeSpeed >= threshold)
			{
				currentNormalizedSwipeSpeed = threshold;

				physicalSwipeSpeed = 12.0f * threshold;

				if(normalizedSwipeSpeedVelocity > 0)
				{
					normalizedSwipeSpeedVelocity = 0;
				}
			}

			sceneGameplay.UpdateSwipeSpeed(currentNormalizedSwipeSpeed);
		}
	}

	/// <summary>
	/// Waits for a press edge; collision tests still run, so a ball reaching the batsman before any
	/// input can hit the pads.
	/// </summary>
	private void StateWaitingForStroke_Update(StateMachine stateMachine)
	{
		TestBatsmanBallCollision();

		if(!controlWithAI  && !previousMouseDown && mouseDown)
		{
			stateMachine.ChangeState(statePreStroke);
		}
	}

	/// <summary>
	/// Snapshots the current capsule matrices, so the first sweep after entering starts from the
	/// present pose rather than one recorded before this state.
	/// </summary>
	private void StateIdleWithCollision_Enter(StateMachine stateMachine)
	{
		ResetPreviousCapsuleMatrices();
	}

	private void StateIdleWithCollision_Update(StateMachine stateMachine)
	{
		TestBatsmanBallCollision();
	}

	private void ResetPreviousCapsuleMatrices()
	{
		for (int i = 0; i < CapsuleData.Length; ++i)
		{
			CapsuleCollider capsule = CapsuleData[i];
			Matrix4x4 localToWorld = capsule.transform.localToWorldMatrix;
			previousCapsuleMatrices[i] = localToWorld;
		}

		for (int i = 0; i < CapsuleDataHands.Length; ++i)
		{
			CapsuleCollider capsule = CapsuleDataHands[i];
			Matrix4x4 localToWorld = capsule.transform.localToWorldMatrix;
			previousHandsCapsuleMatrices[i] = localToWorld;
		}
	}

	/// <summary>
	/// Pixel to normalized device coordinates: x = 0 maps to -1, the screen centre to 0 and the
	/// full width to 1; z passes through unchanged.
	/// </summary>
	Vector3 ScreenToClipPosition(Vector3 screenPosition)
	{
		Vector3 normalised = new Vector3(screenPosition.x / UnityEngine.Screen.width, screenPosition.y / UnityEngine.Screen.height, screenPosition.z);
		Vector3 clipPosition = new Vector3(normalised.x * 2.0f - 1.0f, normalised.y * 2.0f - 1.0f, normalised.z);
		return clipPosition;
	}

	Vector3 ClipToScreenPosition(Vector3 clipPosition)
	{
		Vector3 normalised = new Vector3((clipPosition.x + 1.0f) * 0.5f, (clipPosition.y + 1.0f) * 0.5f, clipPosition.z);
		Vector3 screenPosition = new Vector3(normalised.x * UnityEngine.Screen.width, normalised.y * UnityEngine.Screen.height, normalised.z);
		return screenPosition;
	}

	/// <summary>
	/// Casts a ray through a screen position using the camera snapshot. The point is unprojected at
	/// clip depth z and at depth 1 (MultiplyPoint divides by w), and the line between them is
	/// intersected with the ground plane. Returns false when the ray is parallel to the ground or
	/// meets it behind its origin; then worldPosition is not a usable hit.
	/// </summary>
	bool BattingCameraScreenToWorldY0(Vector3 screenPosition, out Vector3 worldPosition)
	{
		Vector3 p = ScreenToClipPosition(screenPosition);
		
		Vector3 pn = initialCameraScreenToWorld.MultiplyPoint(p);
		p.z = 1.0f;
		Vector3 pf = initialCameraScreenToWorld.MultiplyPoint(p);
		
		Ray ray = new Ray(pn, (pf - pn).normalized);
		
		float enter;
		bool raycast = groundPlane.Raycast(ray, out enter);
		
		worldPosition = ray.origin + ray.direction * enter;
		
		return raycast;
	}

	/// <summary>
	/// Inverse of the mapping above, without the ray: world point to clip coordinates with
	/// perspective divide, then to pixels.
	/// </summary>
	Vector3 BattingCameraWorldToScreen(Vector3 worldPosition)
	{
		Vector3 cp = initialCameraWorldToScreen.MultiplyPoint(worldPosition);
		Vector3 screenPosition = ClipToScreenPosition(cp);
		return screenPosition;
	}

	/// <summary>
	/// Start of a human swipe: freezes the camera matrices, resets the stroke direction to straight
	/// ahead, records the press point in pixels and inches, and clears swipe distance so power
	/// measurement starts fresh.
	/// </summary>
	private void StatePreStroke_Enter(StateMachine stateMachine)
	{
		Camera mainCamera = Camera.main;
		initialCameraWorldToScreen = mainCamera.projectionMatrix * mainCamera.worldToCameraMatrix;
		initialCameraScreenToWorld = initialCameraWorldToScreen.inverse;

		// Projects the batsman's world position, not the press point, so mousePositionOffset maps
		// the press onto the batsman.
		Vector2 playerHeadInScreenSpace = BattingCameraWorldToScreen(transform.position);
		
		Vector3 physicalPosition = mousePosition / dpi;
		
		Animator.speed = 1.0f;

		localStrokeDirection = Vector2.up;
		screenStrokeDirection = Vector2.up;
		initialPhysicalMousePosition = physicalPosition;
		previousPhysicalMousePosition = physicalPosition;

		initialMousePosition = mousePosition;
		initialMousePositionTime = Time.time;
		mousePositionOffset = playerHeadInScreenSpace - (Vector2)mousePosition;

		physicalSwipeDistance = 0.0f;
		powerBarInputEnabled = true;

		ResetPreviousCapsuleMatrices();
	}

	/// <summary>
	/// The distance threshold is checked before the release, so a flick that passes 0.05 inch and
	/// lifts on the same frame still commits a stroke; a release short of it returns to waiting.
	/// </summary>
	private void StatePreStroke_Update(StateMachine stateMachine)
	{
		TestBatsmanBallCollision();
		
		CalculateStrokeDirection();
		CalculateStrokeDistance();

		Vector2 physicalPosition = mousePosition / dpi;

		bool thresholdReached = Vector2.Distance(physicalPosition, initialPhysicalMousePosition) >= PhysicalDistanceThreshold;
		if(thresholdReached)
		{
			CalculateHumanStrokeParameters();
			
			stateMachine.ChangeState(stateStroke);
			return;
		}
		
		if(!mouseDown)
		{
			stateMachine.ChangeState(stateWaitingForStrokeInput);
		}
	}

	private void StateStroke_Enter(StateMachine stateMachine)
	{
	}

	/// <summary>
	/// After the stroke is chosen the swipe keeps feeding the power bar, because HitBallCoroutine
	/// reads currentNormalizedSwipeSpeed only at the moment of impact.
	/// </summary>
	private void StateStroke_Update(StateMachine stateMachine)
	{
		TestBatsmanBallCollision();

		CalculateStrokeDistance();
	}

	/// <summary>
	/// AI striker's stroke. It rates skill, match risk and delivery pace into clumsiness and
	/// aggression, waits until shortly before the ball arrives, then picks a direction and swipe
	/// power and runs the same triangulated stroke search as the human path.
	/// </summary>
	private IEnumerator AIStrokeCoroutine()
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();
		TeamData bowlingTeam = matchData.BowlingTeam;
		Difficulty difficulty = matchData.Difficulty;

		Fielders fielders = sceneGameplay.Fielders;
		Fielder fielderBowler = fielders.fielders[bowlingTeam.BowlerPlayerIndex];

		TeamData battingTeam = matchData.BattingTeam;
		PlayerData playerData = Striker ? battingTeam.StrikerPlayerData : battingTeam.NonStrikerPlayerData;
		PlayerDatabase.Team.Player playerDatabase = battingTeam.GetDatabasePlayer(playerData.PlayerIndex);

		// Skill falls linearly with batting order: number 1 gives 1.0, number 6 gives 0.75, number
		// 11 gives 0.5.
		float normalizedSkill = 1.0f - 0.5f * ((playerDatabase.BattingOrder - 1) / 10.0f);

		if (matchData.SuperOver)
		{
			normalizedRisk = 1.0f;
		}
		else if(matchData.IsCurrentTeamChasing())
		{
			float ballsRemaining = matchData.MaxOversChosen * 6 - matchData.BowlingTeam.ValidBallsDelivered;
			float runsRequired = matchData.TeamBattingFirst.Score - matchData.TeamBattingSecond.Score + 1;
			
			float runRateRisk = runsRequired / ballsRemaining;
			
			float minRunRateRisk = 0.5f;
			float maxRunRateRisk = 3.0f;
			
			runRateRisk = Mathf.Clamp(runRateRisk, minRunRateRisk, maxRunRateRisk);
			
			float normalizedRunRateRisk = (runRateRisk - minRunRateRisk) / (maxRunRateRisk - minRunRateRisk);

			normalizedRisk = normalizedRunRateRisk;
		}
		else
		{
			// Setting risk is wickets in hand per remaining ball, clamped to 0.05..0.1 and mapped
			// to 0..1, then scaled from 0.25 up to 1 as the batting team's valid balls faced go
			// from 0 to 3. With 8 wickets and 120 balls left: 0.067, risk 0.33, and 0.083 at 0
			// balls faced.
			int wicketsRemaining = 10 - battingTeam.Wickets;
			int deliveriesRemaining = matchData.MaxOversChosen * 6 - bowlingTeam.ValidBallsDelivered;
						
			float expectedWicketsPerDeliverySafe = 0.05f;
			float expectedWicketsPerDeliveryRisky = 0.1f;
			
			float risk = (float)wicketsRemaining / deliveriesRemaining;
			
			risk = Mathf.Clamp(risk, expectedWicketsPerDeliverySafe, expectedWicketsPerDeliveryRisky);
			
			normalizedRisk = (risk - expectedWicketsPerDeliverySafe) / (expectedWicketsPerDeliveryRisky - expectedWicketsPerDeliverySafe);
			normalizedRisk *= Mathf.Lerp(0.25f, 1.0f, Mathf.Clamp(battingTeam.ValidBallsFaced / 3.0f, 0.0f, 1.0f));
		}
		
		BallTrajectory ballTrajectory = Ball.CurrentTrajectory;
		
		float ballBounceTime = ballTrajectory.GetFirstBounceTime();
		
		// Seconds from now until the ball reaches the batsman's own z, which sets both the pace
		// rating and the wait time.
		float ballInterceptTime = Ball.CurrentTrajectory.GetTimeAtZ(transform.position.z);
		float timeToIntercept = ballInterceptTime - Ball.CurrentTrajectoryTime;
		
		// Difficulty scales skill down: Easy keeps a tenth, Pro a half, any other level all of it.
		if(difficulty == Difficulty.Easy)
		{
			normalizedSkill *= 0.1f;
		}
		else if(difficulty == Difficulty.Pro)
		{
			normalizedSkill *= 0.5f;
		}
		
		// Pace window: an intercept 0.2 s away rates 0 and one 0.7 s away rates 1, with a wider
		// 0.245..0.89 window against spin; 0.45 s against pace rates 0.5.
		float slowBallTime = 0.7f;
		float fastBallTime = 0.2f;
		
		if(fielderBowler.IsSpinBowler())
		{
			slowBallTime = 0.89f;
			fastBallTime = 0.245f;
		}
		
		float pitchedDistanceFromMemory = 0.0f;
		float powerDifferenceFromMemory = 0.0f;
		bool memoryValid = false;
		
		Vector3 assumedPosition;
		float assumedPower;
		
		// Memory is read before this delivery is added, so the ball is compared against the
		// average of up to four previous ones.
		if(memoryAI.GetAssumedPositionAndPower(out assumedPosition, out assumedPower) == true)
		{
			pitchedDistanceFromMemory = Vector3.Distance(assumedPosition, fielderBowler.targetPosition);
			powerDifferenceFromMemory = fielderBowler.NormalizedSwipeSpeedOfDelivery - assumedPower;
			memoryValid = true;
		}
		
		memoryAI.Add(fielderBowler.targetPosition, fielderBowler.NormalizedSwipeSpeedOfDelivery);
		
		float normalisedBallTime = (timeToIntercept - fastBallTime) / (slowBallTime - fastBallTime);
		normalisedBallTime = Mathf.Clamp(normalisedBallTime, 0.0f, 1.0f);

		// Clumsiness grows with low skill, high risk and fast balls; aggression grows with skill,
		// risk and time to react.
		float normalizedClumsiness = 0.6f * (1.0f - normalizedSkill) + 0.2f * normalizedRisk + 0.2f * (1.0f - normalisedBallTime);
		float normalizedAggression = 0.25f * normalizedSkill + 0.5f * normalizedRisk + 0.25f * normalisedBallTime;
		
		if(memoryValid)
		{
			float absPowerDifferenceFromMemory = Mathf.Clamp(Mathf.Abs(powerDifferenceFromMemory), 0.0f, 1.0f);
			float normalizedPitchDistance = Mathf.Clamp(pitchedDistanceFromMemory * 0.5f, 0.0f, 1.0f);
			
			// A delivery unlike recent ones can only raise clumsiness. For example, c = 0.3 with a
			// power change of 0.2 and a target 1 unit away gives max(0.3, 0.15 + 0.1 + 0.25) =
			// 0.5.
			normalizedClumsiness = Mathf.Max(normalizedClumsiness, 0.5f * normalizedClumsiness + 0.5f * absPowerDifferenceFromMemory + 0.5f * normalizedPitchDistance);
			normalizedClumsiness = Mathf.Clamp(normalizedClumsiness, 0.0f, 1.0f);
		}
		
		// A chase out of reach forces full aggression, whatever the other ratings.
		if(matchData.IsCurrentTeamChasing() && !matchData.IsChasingTeamWithinRange())
		{
			normalizedAggression = 1.0f;
		}
		
		
		// The swing starts about 0.4 s before interception, shifted randomly by up to 0.35 x
		// clumsiness either way, with the wait never below zero; the stroke search at wake-up then
		// re-times the animation to the time remaining.
		float lateTimingOffset = 0.35f * normalizedClumsiness;
		float earlyTimingOffset = 0.35f * normalizedClumsiness;
		
		
		float timeToWait = Mathf.Max(timeToIntercept - 0.4f, 0.0f);
		
		float randomOffset = Random.Range(-earlyTimingOffset, lateTimingOffset);
		timeToWait = Mathf.Max(timeToWait + randomOffset, 0.0f);
		
		float lowerSwipeSpeed;
		float upperSwipeSpeed;
		
		// The power range widens with aggression: Easy at aggression 0.5 draws from 0.2..0.65,
		// while the default level always allows up to 1.
		if(difficulty == Difficulty.Easy)
		{
			lowerSwipeSpeed = Mathf.Lerp(0.0f, 0.4f, normalizedAggression);
			upperSwipeSpeed = Mathf.Lerp(0.4f, 0.9f, normalizedAggression);
		}
		else if(difficulty == Difficulty.Pro)
		{
			lowerSwipeSpeed = Mathf.Lerp(0.0f, 0.5f, normalizedAggression);
			upperSwipeSpeed = Mathf.Lerp(0.75f, 0.95f, normalizedAggression);
		}
		else
		{
			lowerSwipeSpeed = Mathf.Lerp(0.0f, 0.6f, normalizedAggression);
			upperSwipeSpeed = 1.0f;
		}
		
		float swipeSpeed = Random.Range(lowerSwipeSpeed, upperSwipeSpeed);
		swipeSpeed = Mathf.Min(swipeSpeed, 1.0f);
		
		// Full toss when the ball reaches the batsman before its first bounce, decided before the
		// wait.
		bool fullToss = ballInterceptTime < ballBounceTime;

		yield return new WaitForSeconds(timeToWait);

		// Picks a direction that clears every fielder by 10 degrees when one of the sampled
		// directions allows it.
		float safetyAngle = 10.0f;
		
		if(fullToss == true)
		{
			AISelectShotDirection(safetyAngle);
		}
		else
		{
			Vector3 ballBouncePos = ballTrajectory.GetFirstBouncePosition();
			Vector3 ballBouncePosLocal = transform.worldToLocalMatrix.MultiplyPoint(ballBouncePos);

			AISelectShotDirection(safetyAngle);
		}

		// Set before the search, so a connecting stroke's HitBallCoroutine converts this power
		// into ball speed; the AI value never exceeds 1.
		currentNormalizedSwipeSpeed = swipeSpeed;

		const float maxSpeedTimingError = 0.02f;
		
		// Clumsiness becomes a timing error of up to 0.02 s, which CalculateAIStrokeParameters
		// uses to misplace the bat or miss.
		float batsmanMissTiming = maxSpeedTimingError * normalizedClumsiness;
		
		CalculateAIStrokeParameters(batsmanMissTiming);
	}

	/// <summary>
	/// Tries up to eight random unit directions in the batsman's local ground plane and measures
	/// each one's smallest angle to any fielder's bearing. The first with at least safetyAngle of
	/// clearance wins and returns true; otherwise the best clearance seen is kept and false is
	/// returned. Either way localStrokeDirection is set.
	/// </summary>
	private bool AISelectShotDirection(float safetyAngle)
	{
		Fielders fielders = sceneGameplay.Fielders;

		const int nTestsPerRun = 8;

		int iter = 0;

		Vector2 bestStrokeDirection = Vector2.up;
		float bestSafetyAngle = 0;

		while (iter < nTestsPerRun)
		{
			Vector2 strokeDirection = Random.insideUnitCircle.normalized;
			float minAngleToFielder = float.MaxValue;

			for (int i = 0; i < Fielders.MaxFielders; ++i)
			{
				Fielder fielder = fielders.fielders[i];
				
				// The fielder's bearing uses local x and z, matching the x/y layout of
				// localStrokeDirection.
				Vector3 fielderPosition = transform.worldToLocalMatrix.MultiplyPoint(fielder.transform.position);
				Vector2 fielderDirection = Vector2.right * fielderPosition.x + Vector2.up * fielderPosition.z;
				fielderDirection.Normalize();

				float angleToFielder = Vector3.Angle(fielderDirection, strokeDirection);
				minAngleToFielder = Mathf.Min(minAngleToFielder, angleToFielder);
			}

			++iter;

			if (minAngleToFielder >= safetyAngle)
			{
				localStrokeDirection = strokeDirection;
				return true;
			}
			else if (minAngleToFielder > bestSafetyAngle)
			{
				bestSafetyAngle = minAngleToFielder;
				bestStrokeDirection = strokeDirection;
			}
		}
		
		localStrokeDirection = bestStrokeDirection;
		return false;
	}

	/// <summary>
	/// True when any stroke with this hash accepts the angle through its RangeCheck; an unknown
	/// hash gives false.
	/// </summary>
	private bool StrokeRangeCheck(float degrees, int strokeNameHash)
	{
		for(int i = 0; i < BattingStrokes.Length; ++i)
		{
			BattingStrokeData battingStrokeData = BattingStrokes[i];
			
			if(battingStrokeData.NameHash == strokeNameHash)
			{
				if(battingStrokeData.RangeCheck(degrees))
				{
					return true;				
				}
			}
		}
		
		return false;		
	}

	/// <summary>
	/// First stroke with the given hash, or null when none matches.
	/// </summary>
	private BattingStrokeData GetBattingStrokeData(int strokeNameHash)
	{
		for(int i = 0; i < BattingStrokes.Length; ++i)
		{
			BattingStrokeData battingStrokeData = BattingStrokes[i];
			
			if(battingStrokeData.NameHash == strokeNameHash)
			{
				return battingStrokeData;				
			}
		}
		
		return null;		
	}

	/// <summary>
	/// Chooses and starts the human stroke once a swipe commits. It converts the swipe direction to
	/// a signed angle, searches every stroke and timing allowed at that angle for one whose
	/// animation can meet the ball, and schedules the hit if one can.
	/// </summary>
	private void CalculateHumanStrokeParameters()
	{
		// Modify direction for left-handed players
		Vector2 modifiedLocalStrokeDirection = localStrokeDirection;
		
		if(HandIndex == 1)
		{
			modifiedLocalStrokeDirection.x = -modifiedLocalStrokeDirection.x;
		}
		
		// Signed angle from straight ahead: (1, 1) gives 45 and (-1, 1) gives -45, after x is
		// mirrored for HandIndex 1.
		float rotationDegrees = Vector2.Angle(Vector2.up, modifiedLocalStrokeDirection);
		
		if(modifiedLocalStrokeDirection.x < Vector2.up.x)
		{
			rotationDegrees = -rotationDegrees;
		}
		
		BallTrajectory ballTrajectory = Ball.CurrentTrajectory;
		
		Vector2 animationParams = new Vector2(0, 0.5f);
		
		validStrokes.Clear();
		
		if(ballTrajectory != null)
		{
			// Valid Stroke Search
			if(ballTrajectory == sceneGameplay.Fielders.BowlerFielder.Trajectory)
			{
				float closestRadius = float.MaxValue;
				BattingStroke bestStroke = new BattingStroke();
				
				for(int j = 0; j < BatsmanStrokeTriangulationData.TriangulationData[HandIndex].Length; j++)
				{
					TriangulationData[] triangulationDataList = BatsmanStrokeTriangulationData.TriangulationData[HandIndex][j];
					
					for(int c = 0; c < triangulationDataList.Length; c++)
					{
						TriangulationData triangulationData = triangulationDataList[c];
						
						if(!StrokeRangeCheck(rotationDegrees, triangulationData.StrokeNameHash))
						{
							continue;
						}
						
						Vector2[] vertices = triangulationData.Vertices;
						Triangle[] triangles = triangulationData.Triangles;
						
						// Each timing sample has its own contact depth, so the ball is looked up
						// where it crosses that depth in batsman space.
						Vector3 optimalIntercept = new Vector3(0, 0, triangulationData.AverageLocalZ);
						Matrix4x4 localToWorld = transform.localToWorldMatrix;
						Vector3 ballInterceptPosition = localToWorld.MultiplyPoint(optimalIntercept);
						float currentTrajectoryTime = Ball.CurrentTrajectoryTime;
						float ballTrajectoryTimeAtIntercept = ballTrajectory.GetTimeAtZ(ballInterceptPosition.z);
						
						// Get time until ball reaches batting point
						float timeToIntercept = ballTrajectoryTimeAtIntercept - currentTrajectoryTime;
						
						// Get ball position at time
						Vector3 ballPosition = ballTrajectory.GetPositionAt(ballTrajectoryTimeAtIntercept);
						Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
						Vector3 ballPositionInstanceSpace = worldToLocal.MultiplyPoint(ballPosition);
						
						float closestRadius2 = float.MaxValue;
						BattingStroke bestStroke2 = new BattingStroke();
						
						// Finds a triangle holding the ball's sideways and height position. A
						// triangle that holds it with an achievable speed is kept and ends the
						// loop; one with an unachievable speed is remembered by how far its speed
						// is from 1; triangles that do not hold it track the nearest one.
						for(int triangleIndex = 0; triangleIndex < triangles.Length; ++triangleIndex)
						{
							Triangle triangle = triangles[triangleIndex];
							
							float[] weights;
							Vector2 animationParamsXY;
							float distanceOutside;
							
							bool animationParamsValid = TestTriangle(ballPositionInstanceSpace, triangle, vertices, out weights, out animationParamsXY, out distanceOutside );
							
							if(animationParamsValid)
							{
								BattingStroke battingStroke = new BattingStroke() { 
									TriangulationIndex = j,
									TimingIndex = c,
									Name = triangulationData.StrokeName,
									NameHash = triangulationData.StrokeNameHash,
									TimeToIntercept = timeToIntercept,
									Frame = triangulationData.AnimFrame,
									Duration = triangulationData.AnimDuration,
									FrameCount = triangulationData.AnimFrameCount
								};
								
								
								float animationSpeed;
								float animationSpeedRequired;
								
								float normalizedStartTime;
								
								bool animationSpeedNormalSpeed = CalculateAnimationInterceptData(battingStroke, out animationSpeedRequired, out animationSpeed, out normalizedStartTime);
								
								battingStroke.AnimationSpeed = animationSpeed;
								battingStroke.NormalizedStartTime = normalizedStartTime;
								
								if(animationSpeedNormalSpeed)
								{
									validStrokes.Add(battingStroke);
									
									break;
								}
								else
								{
									float distance = Mathf.Abs(animationSpeedRequired - 1.0f);
								
									if(distance < closestRadius)
									{
										closestRadius = distance;
										bestStroke = battingStroke;
									}
								}
							}
							else
							{
								if(distanceOutside < closestRadius2)
								{
									//find closest stroke
									
									BattingStroke battingStroke = new BattingStroke() { 
										TriangulationIndex = j,
										TimingIndex = c,
										Name = triangulationData.StrokeName,
										NameHash = triangulationData.StrokeNameHash,
										TimeToIntercept = timeToIntercept,
										Frame = triangulationData.AnimFrame,
										Duration = triangulationData.AnimDuration,
										FrameCount = triangulationData.AnimFrameCount
									};
									
									bestStroke2 = battingStroke;
									closestRadius2 = distanceOutside;	
								}
							}
						}
						
						// A ball up to 0.25 units outside the triangulated area still counts as
						// reachable through the nearest triangle.
						if(closestRadius2 <= 0.25f)
						{
							float animationSpeed;
							float animationSpeedRequired;
							
							float normalizedStartTime;
							
							bool animationSpeedNormalSpeed = CalculateAnimationInterceptData(bestStroke2, out animationSpeedRequired, out animationSpeed, out normalizedStartTime);
							
							bestStroke2.AnimationSpeed = animationSpeed;
							bestStroke2.NormalizedStartTime = normalizedStartTime;
							
							if(animationSpeedNormalSpeed)
							{
								validStrokes.Add(bestStroke2);
							}
							else
							{
								float distance = Mathf.Abs(animationSpeedRequired - 1.0f);
								
								if(distance < closestRadius)
								{
									closestRadius = distance;
									bestStroke = bestStroke2;
								}
							}
						}
					}
				}
				
				// A random valid stroke connects; without one, the stroke closest to normal speed
				// is played as a miss. If no triangle was ever reached, bestStroke keeps a null
				// Name and the fallback below runs.
				if(validStrokes.Count > 0)
				{
					chosenStroke = validStrokes[Random.Range (0, validStrokes.Count)];
					CanHitBall = true;
				}
				else
				{
					chosenStroke = bestStroke;
					CanHitBall = false;
				}
				
				// Absolute trajectory time of contact, used both to place the blend and to trigger
				// HitBallCoroutine.
				float mainTimeOfImpact = Ball.CurrentTrajectoryTime + chosenStroke.TimeToIntercept;
				
				Vector3 mainBallPositionWorldSpace = ballTrajectory.GetPositionAt(mainTimeOfImpact);
				
				Vector3 mainBallPositionWorldSpace2 = ballTrajectory.GetPositionAt(mainTimeOfImpact);
				
				if(Mathf.Abs(mainBallPositionWorldSpace.x - mainBallPositionWorldSpace2.x) > 0.11f)
				{
					CanHitBall = false;
				}
				
				mainBallPositionWorldSpace.x = mainBallPositionWorldSpace2.x;
				
				Vector3 mainBallPositionInstanceSpace = transform.worldToLocalMatrix.MultiplyPoint(mainBallPositionWorldSpace);
				Vector2 mainBallPositionInstanceSpace2 = mainBallPositionInstanceSpace;
				
				// Blend parameters come from the ball's position at contact, in the chosen
				// stroke's own triangulation.
				TriangulationData tri = BatsmanStrokeTriangulationData.TriangulationData[HandIndex][chosenStroke.TriangulationIndex][chosenStroke.TimingIndex];
				int index;
				CalculateAnimationParams(mainBallPositionInstanceSpace2, tri.Triangles, tri.Vertices, out animationParams, out index);
				
				if(CanHitBall)
				{
					StartCoroutine(HitBallCoroutine(mainTimeOfImpact));
				}
			}
		}
		
		// Fallback when no stroke could be timed to the ball: plays any stroke whose range accepts
		// the angle, from its start, at normal speed and with a neutral blend.
		if(chosenStroke.Name == null)
		{
			for(int triangulationIndex = 0; triangulationIndex < BatsmanStrokeTriangulationData.TriangulationData[HandIndex].Length; triangulationIndex++)
			{
				TriangulationData[] triangulationDataList = BatsmanStrokeTriangulationData.TriangulationData[HandIndex][triangulationIndex];
				
				foreach(TriangulationData triangulationData in triangulationDataList)
				{
					if(StrokeRangeCheck(rotationDegrees, triangulationData.StrokeNameHash))
					{
						BattingStroke battingStroke = new BattingStroke() { 
							Name = triangulationData.StrokeName, NameHash = triangulationData.StrokeNameHash };
						validStrokes.Add(battingStroke);
					}
				}
			}
			
			chosenStroke = validStrokes[Random.Range(0, validStrokes.Count)];
			chosenStroke.AnimationSpeed = 1.0f;
			animationParams = new Vector2(0, 0.5f);
			chosenStroke.NormalizedStartTime = 0.0f;
		}
		
		// Applies the result: playback speed, blend X/Y and start offset into the hand-specific
		// clip.
		Animator.speed = chosenStroke.AnimationSpeed;
		Animator.SetFloat("X", animationParams.x);
		Animator.SetFloat("Y", animationParams.y);
		Animator.Play(ConvertAnimationForHand(chosenStroke.Name), 0, chosenStroke.NormalizedStartTime);
	}

	/// <summary>
	/// AI counterpart of CalculateHumanStrokeParameters: the same search, over every stroke with no
	/// angle check, with batsmanMissTiming used to shift where the bat goes.
	/// </summary>
	private void CalculateAIStrokeParameters(float batsmanMissTiming = 0.0f)
	{
		BallTrajectory ballTrajectory = Ball.CurrentTrajectory;
		
		Vector2 animationParams = new Vector2(0, 0.5f);
		
		validStrokes.Clear();
		
		if(ballTrajectory != null)
		{
			// Valid Stroke Search
			if(ballTrajectory == sceneGameplay.Fielders.BowlerFielder.Trajectory)
			{
				float closestRadius = float.MaxValue;
				BattingStroke bestStroke = new BattingStroke();
				
				for(int j = 0; j < BatsmanStrokeTriangulationData.TriangulationData[HandIndex].Length; j++)
				{
					TriangulationData[] triangulationDataList = BatsmanStrokeTriangulationData.TriangulationData[HandIndex][j];
					
					for(int c = 0; c < triangulationDataList.Length; c++)
					{
						TriangulationData triangulationData = triangulationDataList[c];
						
						Vector2[] vertices = triangulationData.Vertices;
						Triangle[] triangles = triangulationData.Triangles;
						
						Vector3 optimalIntercept = new Vector3(0, 0, triangulationData.AverageLocalZ);
						Matrix4x4 localToWorld = transform.localToWorldMatrix;
						Vector3 ballInterceptPosition = localToWorld.MultiplyPoint(optimalIntercept);
						float currentTrajectoryTime = Ball.CurrentTrajectoryTime;
						float ballTrajectoryTimeAtIntercept = ballTrajectory.GetTimeAtZ(ballInterceptPosition.z);
						
						// Get time until ball reaches batting point
						float timeToIntercept = ballTrajectoryTimeAtIntercept - currentTrajectoryTime;
						
						// Get ball position at time
						Vector3 ballPosition = ballTrajectory.GetPositionAt(ballTrajectoryTimeAtIntercept);
						
						Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
						Vector3 ballPositionInstanceSpace = worldToLocal.MultiplyPoint(ballPosition);
						
						float closestRadius2 = float.MaxValue;
						BattingStroke bestStroke2 = new BattingStroke();
						
						for(int triangleIndex = 0; triangleIndex < triangles.Length; ++triangleIndex)
						{
							Triangle triangle = triangles[triangleIndex];
							
							float[] weights;
							Vector2 animationParamsXY;
							float distanceOutside;
							
							bool animationParamsValid = TestTriangle(ballPositionInstanceSpace, triangle, vertices, out weights, out animationParamsXY, out distanceOutside );
							
							if(animationParamsValid)
							{
								BattingStroke battingStroke = new BattingStroke() { 
									TriangulationIndex = j,
									TimingIndex = c,
									Name = triangulationData.StrokeName,
									NameHash = triangulationData.StrokeNameHash,
									TimeToIntercept = timeToIntercept,
									Frame = triangulationData.AnimFrame,
									Duration = triangulationData.AnimDuration,
									FrameCount = triangulationData.AnimFrameCount
								};
								
								
								float animationSpeed;
								float animationSpeedRequired;
								
								float normalizedStartTime;
								
								bool animationSpeedNormalSpeed = CalculateAnimationInterceptData(battingStroke, out animationSpeedRequired, out animationSpeed, out normalizedStartTime);
								
								battingStroke.AnimationSpeed = animationSpeed;
								battingStroke.NormalizedStartTime = normalizedStartTime;
								
								if(animationSpeedNormalSpeed)
								{
									validStrokes.Add(battingStroke);
									
									break;
								}
								else
								{
									float distance = Mathf.Abs(animationSpeedRequired - 1.0f);
									
									if(distance < closestRadius)
									{
										closestRadius = distance;
										bestStroke = battingStroke;
									}
								}
							}
							else
							{
								if(distanceOutside < closestRadius2)
								{
									//find closest stroke
									
									BattingStroke battingStroke = new BattingStroke() { 
										TriangulationIndex = j,
										TimingIndex = c,
										Name = triangulationData.StrokeName,
										NameHash = triangulationData.StrokeNameHash,
										TimeToIntercept = timeToIntercept,
										Frame = triangulationData.AnimFrame,
										Duration = triangulationData.AnimDuration,
										FrameCount = triangulationData.AnimFrameCount
									};
									
									bestStroke2 = battingStroke;
									closestRadius2 = distanceOutside;	
								}
							}
						}
						
						if(closestRadius2 <= 0.25f)
						{
							float animationSpeed;
							float animationSpeedRequired;
							
							float normalizedStartTime;
							
							bool animationSpeedNormalSpeed = CalculateAnimationInterceptData(bestStroke2, out animationSpeedRequired, out animationSpeed, out normalizedStartTime);
							
							bestStroke2.AnimationSpeed = animationSpeed;
							bestStroke2.NormalizedStartTime = normalizedStartTime;
							
							if(animationSpeedNormalSpeed)
							{
								validStrokes.Add(bestStroke2);
							}
							else
							{
								float distance = Mathf.Abs(animationSpeedRequired - 1.0f);
								
								if(distance < closestRadius)
								{
									closestRadius = distance;
									bestStroke = bestStroke2;
								}
							}
						}
					}
				}
				
				if(validStrokes.Count > 0)
				{
					chosenStroke = validStrokes[Random.Range (0, validStrokes.Count)];
					CanHitBall = true;
				}
				else
				{
					chosenStroke = bestStroke;
					CanHitBall = false;
				}
				
				float mainTimeOfImpact = Ball.CurrentTrajectoryTime + chosenStroke.TimeToIntercept;
				
				Vector3 mainBallPositionWorldSpace = ballTrajectory.GetPositionAt(mainTimeOfImpact);
				
				// The bat is placed where the ball was batsmanMissTiming earlier; if that shifts
				// the ball's x by more than 0.11, the stroke misses. A ball moving sideways at 4
				// units/s with a 0.02 s error shifts 0.08 and still connects.
				Vector3 mainBallPositionWorldSpace2 = ballTrajectory.GetPositionAt(mainTimeOfImpact - batsmanMissTiming);
				
				if(Mathf.Abs(mainBallPositionWorldSpace.x - mainBallPositionWorldSpace2.x) > 0.11f)
				{
					CanHitBall = false;
				}
				
				mainBallPositionWorldSpace.x = mainBallPositionWorldSpace2.x;
				
				Vector3 mainBallPositionInstanceSpace = transform.worldToLocalMatrix.MultiplyPoint(mainBallPositionWorldSpace);
				Vector2 mainBallPositionInstanceSpace2 = mainBallPositionInstanceSpace;
				
				TriangulationData tri = BatsmanStrokeTriangulationData.TriangulationData[HandIndex][chosenStroke.TriangulationIndex][chosenStroke.TimingIndex];
				
				int index;
				CalculateAnimationParams(mainBallPositionInstanceSpace2, tri.Triangles, tri.Vertices, out animationParams, out index);
				
				if(CanHitBall)
				{
					StartCoroutine(HitBallCoroutine(mainTimeOfImpact));
				}
			}
		}
		
		// No animation starts when the search found no stroke at all.
		if(chosenStroke.Name != null)
		{
			Animator.speed = chosenStroke.AnimationSpeed;
			Animator.SetFloat("X", animationParams.x);
			Animator.SetFloat("Y", animationParams.y);
			Animator.Play(ConvertAnimationForHand(chosenStroke.Name), 0, chosenStroke.NormalizedStartTime);
		}
	}

	/// <summary>
	/// Barycentric weights of the point in one triangle, then the blend values and whether the
	/// point lies inside.
	/// </summary>
	private bool TestTriangle(Vector2 point, Triangle triangle, Vector2[] vertices, out float[] weights, out Vector2 animationXY, out float distanceOutside)
	{
		Vector2[] trianglePoints = new Vector2[] { vertices[triangle.indices[0]], vertices[triangle.indices[1]], vertices[triangle.indices[2]] };
		
		Barycentric(point, trianglePoints, out weights);
			
		return GetAnimationParams(point, weights, triangle, vertices, out animationXY, out distanceOutside);
	}

	/// <summary>
	/// Blend values for the first triangle that contains the point, otherwise for the closest edge
	/// point of the nearest triangle; index names the triangle used.
	/// </summary>
	private bool CalculateAnimationParams(Vector2 point, Triangle[] triangles, Vector2[] trianglePoints, out Vector2 animationParams, out int index)
	{
		float outsideRadius = float.MaxValue;
		animationParams = Vector2.zero;
		index = 0;
		
		for(int triangleIndex = 0; triangleIndex < triangles.Length; ++triangleIndex)
		{
			Triangle triangle = triangles[triangleIndex];
			
			float[] weights;
			Vector2 animationParamsXY;
			float distanceOutside;
			
			bool animationParamsValid = TestTriangle(point, triangle, trianglePoints, out weights, out animationParamsXY, out distanceOutside );
			
			if(animationParamsValid)
			{
				animationParams = animationParamsXY;
				index = triangleIndex;
				return true;
			}
			else
			{
				if(distanceOutside < outsideRadius)
				{
					outsideRadius = distanceOutside;
					animationParams = animationParamsXY;
					index = triangleIndex;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Fits a stroke's contact frame to the ball's arrival. Below a required speed of 0.9 the clip
	/// plays at 0.9 and reaches contact early; from 0.9 to 1.75 it plays at the required speed;
	/// above 1.75 it plays at 1.75 and skips into the clip, up to a quarter of the clip for a human
	/// and not at all for the AI. Returns true when contact lines up with the ball.
	/// </summary>
	private bool CalculateAnimationInterceptData(BattingStroke stroke, out float animationSpeedRequired, out float animationSpeed, out float normalizedStartTime)
	{
		float normalizedMinimumStartTime;
		
		if(controlWithAI)
		{
			normalizedMinimumStartTime = 0.0f;
		}
		else
		{
			normalizedMinimumStartTime = 0.25f;
		}

		// A 2 s clip with contact at frame 30 of 60 gives 1.0 s to contact; with the ball 0.8 s
		// away, the required speed is 1.25.
		float timeToContact = stroke.Duration * (stroke.Frame / stroke.FrameCount);
		
		animationSpeedRequired = timeToContact / stroke.TimeToIntercept; // required speed for ball
		
		if(animationSpeedRequired < 0.9f)
		{		
			// Playing normally, will need to wait
			animationSpeed = 0.9f; 
			normalizedStartTime = 0.0f;
			return false;
		}
		else if(animationSpeedRequired <= 1.75f)
		{
			animationSpeed = animationSpeedRequired;
			normalizedStartTime = 0.0f;
			return true;
		}

		// With the ball 0.5 s away the same stroke needs speed 2. At 1.75, contact comes after
		// 0.571 s, so 0.071 s is skipped out of a 1.143 s playback, a start of 0.0625. With 0.25 s
		// left the start would be 0.28, over the human limit.
		animationSpeed = 1.75f;
		
		float fastTimeToContact = timeToContact / 1.75f;	
		float timeToSkip = fastTimeToContact - stroke.TimeToIntercept;
		float fastDuration = stroke.Duration / 1.75f;
		normalizedStartTime = timeToSkip / fastDuration; 
			
		if(normalizedStartTime <= normalizedMinimumStartTime)
		{
			//Playing fast, can start early
			return true;
		}
		else
		{			
			normalizedStartTime = normalizedMinimumStartTime;
			
			return false;
		}
	}

	/// <summary>
	/// Final ball velocity: the swipe direction gives the horizontal heading and the stroke's
	/// Direction.y its elevation, then a lift of 0.5 n² is added upward, where n is the speed's
	/// place in the 10..40 range. At speed 25, n = 0.5 and lift is 0.125; above 40 the lift grows
	/// until clamped at 1. AI lift is scaled by 0.8..1.2 with risk.
	/// </summary>
	private Vector3 CalculateBallFinalVelocity(Vector3 strokeDirection, float speed)
	{
		const float speedRange = MaxBallHitSpeed - MinBallHitSpeed;

		float normalizedSpeed = (speed - MinBallHitSpeed) / speedRange;

		float liftFactor = 0.5f * normalizedSpeed * normalizedSpeed;
		
		if(controlWithAI)
		{
			liftFactor *= Mathf.Lerp(0.8f, 1.2f, normalizedRisk);
		}
		
		liftFactor = Mathf.Clamp(liftFactor, 0.0f, 1.0f);

		Vector3 localStrokeDirection3D = new Vector3(localStrokeDirection.x, strokeDirection.y, localStrokeDirection.y);
		localStrokeDirection3D.Normalize();

		Vector3 strokeDirectionWorldSpace = transform.localToWorldMatrix.MultiplyVector(localStrokeDirection3D + liftFactor * Vector3.up);
		strokeDirectionWorldSpace.Normalize();

		Vector3 ballFinalVelocity = strokeDirectionWorldSpace * speed;

		return ballFinalVelocity;
	}

	/// <summary>
	/// Closest point on segment AB: the projection along AB is clamped to the segment's length, so
	/// a zero-length segment returns lineStart, since Unity's normalized gives a zero vector there.
	/// </summary>
	private Vector2 ProjectPointOnLineSegment(Vector2 point, Vector2 lineStart, Vector2 lineEnd)
	{
		Vector2 ab = lineEnd - lineStart;
		Vector2 apt = point - lineStart;
		
		float magnitude = ab.magnitude;
		Vector2 normalized = ab.normalized;
		
		float projection = Vector2.Dot(apt, normalized);
		projection = Mathf.Clamp(projection, 0.0f, magnitude);
		
		return lineStart + normalized * projection;
	}

	Vector2 Project(Vector2 a, Vector2 b, Vector2 p)
	{
		float m = (b.y - a.y) / (b.x - a.x);
		float n = (a.y - m * a.x);
		
		float x = (m * p.y + p.x - m * n) / (m * m + 1);
		float y = (m * m * p.y + m * p.x + n) / (m * m + 1);
		
		return new Vector2(x,y);
	}

	/// <summary>
	/// The point is inside when every weight lies in 0..1. Otherwise it moves to the closest point
	/// on the triangle's three edges, distanceOutside becomes that distance, and the weights are
	/// recomputed there so the blend is taken on the boundary.
	/// </summary>
	bool GetAnimationParams(Vector2 point, float[] weights, Triangle triangle, Vector2[] vertices, out Vector2 animationXY, out float distanceOutside)
	{		
		bool result;
		
		if(weights[0] >= 0.0f && weights[0] <= 1.0f && weights[1] >= 0.0f && weights[1] <= 1.0f && weights[2] >= 0.0f && weights[2] <= 1.0f)
		{
			distanceOutside = 0.0f;
			result = true;
		}
		else
		{
			float closestRadius = float.MaxValue;
			Vector2 closestPoint = Vector2.zero;
			
			for(int i = 0; i < 3; i++)
			{
				int j = (i + 1) % 3;
				Vector2 projectedPoint = ProjectPointOnLineSegment(point, vertices[triangle.indices[i]], vertices[triangle.indices[j]]);
				float projectedRadius = Vector2.Distance(point, projectedPoint);
				
				if(projectedRadius < closestRadius)
				{
					closestRadius = projectedRadius;
					closestPoint = projectedPoint;
				}
			}
			
			distanceOutside = closestRadius;
			
			Vector2[] trianglePoints2 = new Vector2[] { vertices[triangle.indices[0]], vertices[triangle.indices[1]], vertices[triangle.indices[2]] };
			
			Barycentric(closestPoint, trianglePoints2, out weights);
			
			result = false;
		}
		
		animationXY = Vector2.zero;
		
		// Blend values are the weights applied to each vertex's grid parameters, decoded from its
		// index as X = -1 + index / 3 (integer division) and Y = 0.5 (index % 3); index 5 gives
		// (0, 1) and index 7 gives (1, 0.5).
		for(int i = 0; i < weights.Length; i++)
		{
			animationXY += weights[i] * new Vector2(-1 + triangle.indices[i] / 3, 0.5f * (triangle.indices[i] % 3));
		}
		
		return result;	
	}

	/// <summary>
	/// Waits frame by frame until the ball's trajectory time reaches contact, then launches the
	/// ball from the exact predicted contact point.
	/// </summary>
	private IEnumerator HitBallCoroutine(float interceptTime)
	{
		BallTrajectory ballTrajectory = Ball.CurrentTrajectory;

		while (Ball.CurrentTrajectoryTime < interceptTime)
		{
			yield return null;
		}

		stateMachine.ChangeState(stateIdleWithCollision);
		
		BattingStrokeData battingStrokeData = GetBattingStrokeData(chosenStroke.NameHash);
		
		// The AI's direction is drawn at random from the stroke's own angle range, mirrored for
		// HandIndex 1. Rotating up by -degrees about z sends 90 degrees to local (1, 0), the same
		// sign convention as the human angle.
		if (controlWithAI)
		{
			float degrees = UnityEngine.Random.Range(battingStrokeData.Range[0], battingStrokeData.Range[1]);
			
			if(HandIndex == 1)
			{
				degrees = -degrees;
			}
			
			localStrokeDirection = Quaternion.Euler(0.0f, 0.0f, -degrees) * Vector3.up;
		}
		
		ProfileManager profileManager = ProfileManager.Instance;
		Profile profile = profileManager.Profile;

		const float MinNormalizedSwipeSpeed = 0.0f;
		currentNormalizedSwipeSpeed = Mathf.Max(currentNormalizedSwipeSpeed, MinNormalizedSwipeSpeed);

		float swipeSpeed;

		const float NormalThreshold = 1.0f;

		// Power to speed is 10 + 30 s up to s = 1, so 0.5 gives 25. Past 1, the excess divided by
		// 0.794702 adds another 30 per unit above 40; with a batting bonus of 0.5, the capped
		// power of 1.397 gives 55.
		if (controlWithAI)
		{
			swipeSpeed = MinBallHitSpeed + currentNormalizedSwipeSpeed * (MaxBallHitSpeed - MinBallHitSpeed);
		}
		else if(currentNormalizedSwipeSpeed <= NormalThreshold) // normal
		{			
			swipeSpeed = MinBallHitSpeed + currentNormalizedSwipeSpeed * (MaxBallHitSpeed - MinBallHitSpeed);
		}
		else // overspeed
		{
			const float BattingCodeScale = 0.794702f;
			
			float normalizedCodePower = (currentNormalizedSwipeSpeed - 1.0f) * (1.0f / BattingCodeScale);
			
			swipeSpeed = MaxBallHitSpeed + normalizedCodePower * (MaxBallHitSpeed - MinBallHitSpeed);
		}

		// The stroke's Power multiplies the speed before direction and lift are applied.
		float ballSpeed = swipeSpeed * battingStrokeData.Power;
		
		Vector3 ballFinalVelocity = CalculateBallFinalVelocity(battingStrokeData.Direction.normalized, ballSpeed);
		Vector3 ballPosition = ballTrajectory.GetPositionAt(interceptTime);

		Ball.Speed = ballFinalVelocity.magnitude;
		HitBall(ballPosition, ballFinalVelocity);
	}

	/// <summary>
	/// Barycentric coordinates from dot products: the point at vertices[1] gives (0, 1, 0), the
	/// centroid gives a third each, and any weight below 0 marks a point outside.
	/// </summary>
	private static void Barycentric(Vector2 p, Vector2[] vertices, out float[] weights)
	{
		Vector2 v0 = vertices[1] - vertices[0];
		Vector2 v1 = vertices[2] - vertices[0];
		Vector2 v2 = p - vertices[0];

		float d00 = Vector2.Dot(v0, v0);
		float d01 = Vector2.Dot(v0, v1);
		float d11 = Vector2.Dot(v1, v1);
		float d20 = Vector2.Dot(v2, v0);
		float d21 = Vector2.Dot(v2, v1);
		float denom = d00 * d11 - d01 * d01;

		weights = new float[3];
		weights[1] = (d11 * d20 - d01 * d21) / denom;
		weights[2] = (d00 * d21 - d01 * d20) / denom;
		weights[0] = 1.0f - weights[1] - weights[2];
	}

	/// <summary>
	/// Grades the effect by hit speed within 10..40: above 1.01 is SuperFire, from 0.75 (speed
	/// 32.5) Fire, from 0.25 (17.5) Smoke, and anything lower Normal. Pad deflections pass
	/// allowEffect false and get None, with no particles.
	/// </summary>
	private void HitBall(Vector3 ballPosition, Vector3 velocity, bool allowEffect = true)
	{
		Ball.Effect ballEffect = Ball.Effect.None;

		if (allowEffect)
		{
			float speed = velocity.magnitude;
			float normalizedHitSpeed = (speed - MinBallHitSpeed) / (MaxBallHitSpeed - MinBallHitSpeed);

			if (normalizedHitSpeed > 1.01f)
			{
				ballEffect = Ball.Effect.SuperFire;
			}
			else if (normalizedHitSpeed >= 0.75f)
			{
				ballEffect = Ball.Effect.Fire;
			}
			else if (normalizedHitSpeed >= 0.25f)
			{
				ballEffect = Ball.Effect.Smoke;
			}
			else
			{
				ballEffect = Ball.Effect.Normal;
			}

			if (ballEffect != Ball.Effect.None)
			{
				// HitEffects is indexed by the enum value minus one, so its order must follow
				// Ball.Effect after None.
				ParticleSystem hitEffect = HitEffects[(int)ballEffect - 1];
				hitEffect.transform.position = ballPosition;
				hitEffect.transform.forward = velocity.normalized;
				hitEffect.Play();
			}
		}

		InitialiseTrajectory(ballPosition, velocity);

		Ball.Hit(Trajectory, ballEffect, true);
	}

	private void DefaultBattingCameraUpdate()
	{
		DefaultBattingCamera(false);
	}

	/// <summary>
	/// Keeps the camera's position and points it along forward pitched 7 degrees down, either at
	/// once or through GameCamera's update.
	/// </summary>
	private void DefaultBattingCamera(bool instant = false)
	{
		Transform gameCameraTransform = sceneGameplay.GameCamera.transform;
		gameCameraTransform.localPosition = Vector3.zero; // reset this from demo

		Vector3 position = gameCameraTransform.position;
		Vector3 forwardsVector = Quaternion.Euler(7.0f, 0.0f, 0.0f) * Vector3.forward;

		if (instant)
		{
			sceneGameplay.GameCamera.Teleport(position, forwardsVector, 5.6f);
		}
		else
		{
			sceneGameplay.GameCamera.UpdateTransform(position, forwardsVector, 5.0f, 5.6f);
		}
	}

	/// <summary>
	/// Landing point for the new flight: solves y0 + vy t + 0.5 g t² = 0 and takes the larger root,
	/// the landing ahead. With y0 = 1, vy = 5 and g = -9.81 the roots are -0.17 and 1.19, so the
	/// target is the position at 1.19 s, with y = 0.
	/// </summary>
	private void InitialiseTrajectory(Vector3 startPoint, Vector3 velocity)
	{
		Vector3 target;
		
		Vector3 origin = startPoint;
		Vector3 initialVelocity = velocity;
		
		float gravityForce = Physics.gravity.y;
		float gravityMultiplierIntoY = 1.0f / 2.0f * gravityForce;
		float yInitialVelocity = initialVelocity.y;
		float yOrigin = origin.y;
		
		// Quadratic formula
		float tResult1 = (-yInitialVelocity + Mathf.Sqrt(yInitialVelocity * yInitialVelocity - 4.0f * gravityMultiplierIntoY * yOrigin)) / (2.0f * gravityMultiplierIntoY);
		float tResult2 = (-yInitialVelocity - Mathf.Sqrt(yInitialVelocity * yInitialVelocity - 4.0f * gravityMultiplierIntoY * yOrigin)) / (2.0f * gravityMultiplierIntoY);
		
		float tResult = Mathf.Max(tResult1, tResult2);
		
		target = initialVelocity * tResult + origin + 1.0f / 2.0f * gravityForce * tResult * tResult * Vector3.up;
		
		// Only horizontal speed goes to the trajectory, which Generate builds from start, target
		// and gravity, with up to 10 bounces and rolling.
		Vector3 horizontalVelocity = velocity;
		horizontalVelocity.y = 0.0f;
		
		Trajectory.StartPosition = startPoint;
		Trajectory.TargetPosition = target;
		Trajectory.Velocity = horizontalVelocity.magnitude;
		Trajectory.Gravity = -Physics.gravity.y;
		Trajectory.BallRadius = Ball.Radius;
		Trajectory.Restitution = 0.5f;
		Trajectory.RollDeceleration = -6.0f;
		Trajectory.CurveStrength = 0.0f;
		Trajectory.MaxBounces = 10;
		Trajectory.Generate();
	}

	/// <summary>
	/// Points the stroke from the batsman toward the ground point under the offset pointer, in
	/// local x/z; if the ray misses the ground, the previous direction stays.
	/// </summary>
	private void CalculateStrokeDirection()
	{
		Vector3 mouseScreen = mousePosition + mousePositionOffset;

		Vector3 worldPosition;
		bool raycast = BattingCameraScreenToWorldY0(mouseScreen, out worldPosition);

		if (raycast)
		{
			Vector3 battingEndLocalSpace = transform.worldToLocalMatrix.MultiplyPoint(worldPosition);
			Vector2 localStrokeDirection2D = new Vector2(battingEndLocalSpace.x, battingEndLocalSpace.z);
			localStrokeDirection2D.Normalize();

			localStrokeDirection = localStrokeDirection2D;
			screenStrokeDirection = (mousePosition - initialMousePosition).normalized;
		}
	}

	/// <summary>
	/// Swipe speed, in inches per second, from frame-to-frame pointer movement while the pointer is
	/// held. Release disables power input for the rest of the stroke, after which the speed decays
	/// by 40 in/s each second, so 12 drops to 0 in 0.3 s.
	/// </summary>
	private void CalculateStrokeDistance()
	{
		if (!mouseDown)
		{
			powerBarInputEnabled = false;
		}

		if (powerBarInputEnabled)
		{
			Vector2 physicalPosition = mouseDown ? mousePosition / dpi : previousPhysicalMousePosition;
			physicalSwipeDistance = Vector2.Distance(physicalPosition, previousPhysicalMousePosition);
			physicalSwipeSpeed = physicalSwipeDistance / Time.deltaTime;
			previousPhysicalMousePosition = physicalPosition;
		}
		else
		{
			physicalSwipeSpeed = Mathf.Max(physicalSwipeSpeed - 40.0f * Time.deltaTime, 0.0f);
		}
		
		UpdatePowerBar();
	}

	/// <summary>
	/// Places the batsman at his crease for the current bowling end and offsets him sideways.
	/// </summary>
	public void UpdateBattingEnd()
	{
		MatchData matchData = ProfileManager.Instance.Profile.GetCurrentMatchData();

		TeamData battingTeamData = matchData.BattingTeam;

		PlayerData playerData = Striker ? battingTeamData.StrikerPlayerData : battingTeamData.NonStrikerPlayerData;

		// Maps BowlingEndIndex 0 or 1 to -1 or +1. With 0, the striker stands at z = 8.75 facing
		// -z and the non-striker at -8.75 facing +z; index 1 mirrors both.
		int bowlingEndIndex = 2 * matchData.BowlingEndIndex - 1;

		strikerZ = BattingZ * -bowlingEndIndex;
		nonStrikerZ = -strikerZ;

		transform.position = new Vector3(0.0f, 0.0f, Striker ? strikerZ : nonStrikerZ);
		transform.forward = Vector3.forward * bowlingEndIndex * (Striker ? 1.0f : -1.0f);

		float boxOffset = 0.0f;

		// The striker shifts 0.25 along his right, to -0.25 for HandIndex 0 and +0.25 for 1; the
		// non-striker stands 2.5 to one side, chosen by the bowler's hand.
		if(Striker)
		{
			boxOffset = (HandIndex * 2.0f - 1.0f) * 0.25f;
		}
		else
		{
			TeamData bowlingTeamData = matchData.BowlingTeam;

			PlayerDatabase.Team.Player bowlingPlayerDatabase = bowlingTeamData.GetDatabasePlayer(bowlingTeamData.BowlerPlayerIndex);
			boxOffset = (bowlingPlayerDatabase.BowlingHand == Hand.Left ? -1.0f : 1.0f) * 2.5f;
		}

		transform.position += boxOffset * transform.right;

		Animator.transform.localPosition = Vector3.zero;
		Animator.transform.localRotation = Quaternion.identity;
	}

	public bool IsInState(string name)
	{
		return Animator.GetCurrentAnimatorStateInfo(0).IsName(name);
	}

	/// <summary>
	/// Walk-on entrance: the model starts 6.5 to the batsman's left, turned 90 degrees, while crowd
	/// applause and a randomly pitched cheer play.
	/// </summary>
	public void WalkOn()
	{
		stateMachine.ChangeState(stateIdle);

		Animator.transform.localPosition = new Vector3(-6.5f, 0.0f, 0.0f);
		Animator.transform.localRotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
		Animator.Play(ConvertAnimationForHand("WalkOn"));

		AudioSource applause =  AudioManager.Instance.PlaySound("sfx_crowd_applause_01", "SFX");
		AudioManager.Instance.AudioAdjustVolume(applause, 0.5f);

		AudioSource cheer = AudioManager.Instance.PlaySound("sfx_crowd_cheer_01", "SFX");

		if(cheer != null)
		{	
			cheer.pitch *= Random.Range(0.8f, 1.2f);
			cheer.volume = 0.7f;
		}
	}

	public void BatsmanOut()
	{
		if (Striker)
		{
			stateMachine.ChangeState(stateIdle);

			Animator.transform.localPosition = Vector3.zero;
			Animator.transform.localRotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
			Animator.speed = 1.0f;
			Animator.Play(ConvertAnimationForHand("WalkOff"));
		}
		else
		{
			stateMachine.ChangeState(stateIdle);

			Animator.transform.localPosition = Vector3.zero;
			Animator.transform.localRotation = Quaternion.identity;
			Animator.speed = 1.0f;
			Animator.Play(ConvertAnimationForHand("IdleDeadball"));
		}
	}

	/// <summary>
	/// Idle state first, so no collision tests run while the batsman is running.
	/// </summary>
	public void Run(int runs)
	{
		stateMachine.ChangeState(stateIdle);

		runningCoroutine = StartCoroutine(RunCoroutine(runs));
	}

	/// <summary>
	/// Counts runs from the animated model's position in batsman space: outward legs end past z
	/// 13.5 and return legs below 4.5. With runs = 2, the first leg ends past 13.5 and fires Turn;
	/// the second ends below 4.5, clears the run flag and waits 2 s, during which Running() stays
	/// true.
	/// </summary>
	private IEnumerator RunCoroutine(int runs)
	{
		Animator.SetBool("Run", true);

		int runsRan = 0;
		int runsRemaining = runs;

		Animator.speed = 1.0f;

		while(runsRemaining > 0)
		{
			Vector3 animatorWorldPosition = Animator.transform.position;
			Vector3 animatorBatsmanSpace = transform.worldToLocalMatrix.MultiplyPoint(animatorWorldPosition);

			bool completeRun = false;

			if( (runsRan%2 == 0 && animatorBatsmanSpace.z > RunDistance) ||
				(runsRan%2 == 1 && animatorBatsmanSpace.z < 4.5f))
			{
				completeRun = true;
			}

			if(completeRun)
			{
				--runsRemaining;
				++runsRan;

				if(runsRemaining > 0)
				{
					// turn
					Animator.SetTrigger("Turn");
				}
				else
				{
					Animator.SetBool("Run", false);

					yield return new WaitForSeconds(2.0f);
				}
			}

			yield return null;
		}

		runningCoroutine = null;
	}

	/// <summary>
	/// Stops a run in progress and drops the run flag; does nothing when no run is going.
	/// </summary>
	public void StopRunning()
	{
		if(runningCoroutine != null)
		{
			StopCoroutine(runningCoroutine);
			runningCoroutine = null;

			Animator.SetBool("Run", false);
		}
	}

	public bool Running()
	{
		return runningCoroutine != null;
	}

	/// <summary>
	/// Sweeps the ball's last frame of motion against the glove capsules first, then the body ones,
	/// each capsule moving from its previous matrix to its current one. A glove contact only marks
	/// CanHitBall. A body contact plays pad sounds, judges LBW and deflects the ball, then ends
	/// collision testing by entering the idle state.
	/// </summary>
	private void TestBatsmanBallCollision()
	{
		if(CanHitBall)
		{
			return;
		}

		Vector3 previousBallPosition = Ball.Position[0];
		Vector3 ballPosition = Ball.Position[1];

		int i;
		bool handsCollision = false;
		Math3d.CollisionResult collisionResult = new Math3d.CollisionResult();

		for (i = 0; i < CapsuleDataHands.Length; ++i)
		{
			CapsuleCollider capsule = CapsuleDataHands[i];
			Matrix4x4 previousLocalToWorld = previousHandsCapsuleMatrices[i];
			Matrix4x4 localToWorld = capsule.transform.localToWorldMatrix;

			handsCollision = Math3d.FindCollisions(Ball.Radius, previousBallPosition, ballPosition, capsule.radius, capsule.height, previousLocalToWorld, localToWorld, out collisionResult);

			// Matrices are refreshed as each capsule is tested; capsules after a hit keep their
			// older matrix until the next test.
			previousHandsCapsuleMatrices[i] = localToWorld;

			if (handsCollision)
			{
				handsCollision = true;
				CanHitBall = true;
				break;
			}
		}

		bool collision = handsCollision;

		if (!collision)
		{
			for (i = 0; i < CapsuleData.Length; ++i)
			{
				CapsuleCollider capsule = CapsuleData[i];
				Matrix4x4 previousLocalToWorld = previousCapsuleMatrices[i];
				Matrix4x4 localToWorld = capsule.transform.localToWorldMatrix;

				collision = Math3d.FindCollisions(Ball.Radius, previousBallPosition, ballPosition, capsule.radius, capsule.height, previousLocalToWorld, localToWorld, out collisionResult);

				previousCapsuleMatrices[i] = localToWorld;

				if (collision)
				{
					break;
				}
			}
		}

		if (collision)
		{
			// The stumps at the batting end decide whether the undeflected delivery would have hit
			// the wicket.
			Stumps stumps = sceneGameplay.Stumps[sceneGameplay.BattingEnd];
			bool intersection = stumps.TestTrajectoryIntersection(Ball.CurrentTrajectory);

			Vector3 bouncePosition = Ball.GetFirstBouncePosition();
			Vector3 stumpsBouncePosition = stumps.transform.worldToLocalMatrix.MultiplyPoint(bouncePosition);

			Vector3 collisionPosition = Vector3.Lerp(previousBallPosition, ballPosition, collisionResult.SweepRatio);

			// Pitched in line: the bounce, in stumps space, must not lie past the stumps' edge on
			// one side, the side chosen by HandIndex; a bounce between the edges passes for either
			// hand.
			bool pitchedInLine = false;
			
			if(HandIndex == 1)
			{
				float halfWidth = 0.5f * stumps.GetSize().x;
				pitchedInLine = stumpsBouncePosition.x <= halfWidth;
			}
			else
			{
				float halfWidth = -0.5f * stumps.GetSize().x;
				pitchedInLine = stumpsBouncePosition.x >= halfWidth;
			}
			
			// The contact must also be within half a stump width of world x = 0.
			bool hitWicket = Mathf.Abs(collisionPosition.x) < stumps.GetSize().x * 0.5f;

			if (!handsCollision)
			{	
				AudioManager.Instance.PlaySound("sfx_ball_padimpact_01", "SFX");

				if (Player.Gender == Gender.Male)
				{
					AudioManager.Instance.PlaySoundRandomRandomPitchVolume("pvoc_m_brent_pain_0", 6);
				}
				else
				{
					AudioManager.Instance.PlaySoundRandomRandomPitchVolume("pvoc_f_carla_pain_0", 6);
				}
			}

			bool hitLBW = intersection && hitWicket && pitchedInLine && !handsCollision;
			
			if(hitLBW)
			{
				sceneGameplay.TrySetWicket(DeliveryType.LBW);
			}

			// Deflects the ball along the collision normal at a quarter of this frame's speed,
			// with no hit effect; the speed comes from this frame's displacement over deltaTime.
			Vector3 velocity = (ballPosition - previousBallPosition) / Time.deltaTime;
			HitBall(collisionPosition, 0.25f * velocity.magnitude * collisionResult.NormalFromB, false);

			if(hitLBW)
			{
				BallTrajectory lbwBallTrajectory = Ball.CurrentTrajectory;
				bool stumpsIntersect = stumps.TestTrajectoryIntersection(lbwBallTrajectory);
				
				// After the deflection, LBW is only given out if the new trajectory does not hit
				// the stumps itself, and only when TrySetWicket made the delivery LBW (not on a
				// no-ball or free hit, which HitBall has already scored).
				if(!stumpsIntersect && Profile.GetCurrentDeliveryData().Type == DeliveryType.LBW)
				{
					sceneGameplay.Batting_OutLBW();
				}
			}

			stateMachine.ChangeState(stateIdle);
		}
	}

	/// <summary>
	/// HandIndex 1 plays the mirrored clip named with an '_m' suffix, so 'Idle' becomes 'Idle_m'.
	/// </summary>
	private string ConvertAnimationForHand(string animationName)
	{
		if(HandIndex == 1)
		{
			return animationName + "_m";
		}
		
		return animationName;
	}

	/// <summary>
	/// A human striker starts waiting for swipe input when the bowler's run-in begins; AI strikers
	/// wait for Ball_BowledEvent instead.
	/// </summary>
	private void SceneGameplay_RunInStartEvent()
	{
		if(controlWithAI)
		{
			return;
		}

		if (Striker)
		{
			stateMachine.ChangeState(stateWaitingForStrokeInput);
		}
	}

	/// <summary>
	/// Clears the AI's delivery history, so the next comparison starts with no memory.
	/// </summary>
	public void ResetDeliveryMemory()
	{
		memoryAI.Reset();
	}

	private struct AIMemoryDelivery
	{
		public Vector3 bowlersTargetPosition;
		public float bowlersPower;
	}

	/// <summary>
	/// Ring buffer of the last four deliveries: indexLatest is the next slot to write, and
	/// ballsRemembered counts all additions, capped at four when read. Reset only zeroes the count;
	/// old slots are overwritten by later additions.
	/// </summary>
	private class AIMemory
	{
		AIMemoryDelivery[] memory;
		
		int indexLatest;
		int ballsRemembered;
		
		public AIMemory()
		{
			memory = new AIMemoryDelivery[4];
			indexLatest = 0;
			ballsRemembered = 0;
		}
		
		public void Add(Vector3 bowlersTargetPosition, float bowlersPower)
		{
			memory[indexLatest].bowlersPower = bowlersPower;
			memory[indexLatest].bowlersTargetPosition = bowlersTargetPosition;

			indexLatest++;
			if(indexLatest >= memory.Length)
			{
				indexLatest = 0;
			}
			
			ballsRemembered++;
		}
		
		/// <summary>
		/// Averages the stored deliveries, walking back from the newest; after six additions
		/// indexLatest is 2 and slots 1, 0, 3 and 2 are read. Returns false with zeroed outputs
		/// when nothing is stored.
		/// </summary>
		public bool GetAssumedPositionAndPower(out Vector3 assumedPosition, out float assumedPower)
		{
			assumedPower = 0.0f;
			assumedPosition = Vector3.zero;
			
			int ballsAvailable = Mathf.Min(ballsRemembered, memory.Length);
			
			if(ballsAvailable > 0)
			{
				for(int i = 0; i < ballsAvailable; ++i)
				{
					int match = indexLatest - i - 1;
					if(match < 0)
					{
						match += memory.Length;
					}
					
					assumedPosition += memory[match].bowlersTargetPosition;
					assumedPower += memory[match].bowlersPower;
				}

				assumedPosition *= 1.0f / ballsAvailable;
				assumedPower /= ballsAvailable;

				return true;
			}

			return false;
		}
		
		public void Reset()
		{
			ballsRemembered = 0;
		}
	}
}
