/*
 * Moves a ball along a precomputed trajectory and detects when its motion crosses a moving
 * rectangular plane. A two-state machine built in Awake switches between idle and following a
 * trajectory, and CustomUpdate must be called each frame to advance it. Throw, Bowl, Hit and
 * SetTrajectory enter the following state, while Fielded, ForceTrajectoryComplete and
 * ResetTrajectory return to idle. Both states keep the two-sample Position buffer current. The
 * static plane tests take such previous-then-current pairs to sweep the ball's motion over a frame
 * against the plane's motion over the same frame.
 */
using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// None is zero, so every other value maps to Effects[value - 1]: Normal to slot 0, Smoke to 1,
    /// Fire to 2 and SuperFire to 3.
    /// </summary>
    public enum Effect
    {
        None = 0,
        Normal,
        Smoke,
        Fire,
        SuperFire,
        Count
    };
    public ParticleSystem[] Effects;

    public const float Radius = 0.035f;
    public bool BallHit;
    public float Speed;

    public event System.Action TrajectoryComplete;
    public event System.Action FieldedEvent;
    public event System.Action HitEvent;

    public BallTrajectory CurrentTrajectory { get; set; }
    public StateMachine StateMachine { get; private set; }

    /// <summary>
    /// Index 0 holds the previous sample and index 1 the latest; a reset makes both equal, so no
    /// motion is seen across a jump.
    /// </summary>
    public Vector3[] Position { get; set; }

    public float CurrentTrajectoryTime { get; set; }
    public float PreviousTrajectoryTime { get; set; }

    private State stateIdle;
    private State stateFollowingTrajectory;
    private TrailRenderer trailRenderer;
    /// <summary>
    /// Non-null only while ResetTrailCoroutine runs.
    /// </summary>
    private Coroutine resetTrailCoroutine;

    private MeshRenderer meshRenderer;
    /// <summary>
    /// Set only when a trajectory starts with an effect; cleared to None when the following state
    /// exits.
    /// </summary>
    private Effect currentEffect;

    public bool IsComplete()
    {
        return CurrentTrajectory == null ? true : CurrentTrajectoryTime == CurrentTrajectory.Duration;
    }


    /// <summary>
    /// Index 0 of each array is the start of the frame and index 1 the end.
    /// </summary>
    public static bool PointPlaneTest(Vector3[] point, Vector3[] planePosition, Quaternion[] planeRotation)
    {
        // A plane's normal is its local +Z axis under the given rotation.
        Vector3[] planeNormal = new Vector3[2] { planeRotation[0] * Vector3.forward, planeRotation[1] * Vector3.forward };
        Vector3[] projectedPoint = new Vector3[2] { Math3d.ProjectPointOnPlane(planeNormal[0], planePosition[0], point[0]), Math3d.ProjectPointOnPlane(planeNormal[1], planePosition[1], point[1]) };
        Vector3[] pointToProjPoint = new Vector3[2] { projectedPoint[0] - point[0], projectedPoint[1] - point[1] };
        // A positive dot means the step from the point to the plane runs along the normal, so the
        // point sits on the back side; a negative dot means the front side.
        float[] dot = new float[2] { Vector3.Dot(planeNormal[0], pointToProjPoint[0]), Vector3.Dot(planeNormal[1], pointToProjPoint[1]) };

        // True when the end point lies exactly on the plane, or when it went from front at index 0
        // to back at index 1. A point behind at both samples, or starting exactly on the plane,
        // does not count.
        return dot[1] == 0f || dot[1] > 0f && dot[0] < 0f;
    }

    public static bool GetIterativePointPlaneInfo(Vector3[] point, Vector3[] planePosition, Quaternion[] planeRotation, Vector2 planeSize, float deltaTime, int stepCount, out float contactTimeOut, out Vector3 contactPointOut, out Vector3 planeNormalOut, out Vector3 pointVelocityOut, out Vector3 planeVelocityOut)
    {
        contactTimeOut = 0f;
        contactPointOut = Vector3.zero;
        planeNormalOut = Vector3.zero;
        pointVelocityOut = Vector3.zero;
        planeVelocityOut = Vector3.zero;

        // A stepCount of zero or less skips the loop and returns false with all outputs zeroed.
        for (int i = 0; i < stepCount; i++)
        {
            // With stepCount 4, the substeps span 0–0.25, 0.25–0.5 and so on; point, position and
            // rotation are all interpolated over each span.
            float[] t = new float[2] { (float)i / stepCount, (float)(i + 1) / stepCount };

            Vector3[] subPoint = new Vector3[2] { Vector3.Lerp(point[0], point[1], t[0]), Vector3.Lerp(point[0], point[1], t[1]) };
            Vector3[] subPlanePosition = new Vector3[2] { Vector3.Lerp(planePosition[0], planePosition[1], t[0]), Vector3.Lerp(planePosition[0], planePosition[1], t[1]) };
            Quaternion[] subPlaneRotation = new Quaternion[2] { Quaternion.Lerp(planeRotation[0], planeRotation[1], t[0]), Quaternion.Lerp(planeRotation[0], planeRotation[1], t[1]) };

            float subDeltaTime = deltaTime / stepCount;

            // The outputs are overwritten on every substep, so after a miss they hold the zeros
            // from the last call.
            bool contact = GetPointPlaneInfo(subPoint, subPlanePosition, subPlaneRotation, planeSize, subDeltaTime, out contactPointOut, out planeNormalOut, out pointVelocityOut, out planeVelocityOut);
            if (contact)
            {
                // The contact time is the end of the first substep that hits, as a fraction of the
                // frame; a hit in the third of four substeps gives 0.75.
                contactTimeOut = t[1];
                return true;
            }
        }

        return false;
    }

    public static bool GetPointPlaneInfo(Vector3[] point, Vector3[] planePosition, Quaternion[] planeRotation, Vector2 planeSize, float deltaTime, out Vector3 contactPointOut, out Vector3 planeNormalOut, out Vector3 pointVelocityOut, out Vector3 planeVelocityOut)
    {
        contactPointOut = Vector3.zero;
        planeNormalOut = Vector3.zero;
        pointVelocityOut = Vector3.zero;
        planeVelocityOut = Vector3.zero;

        Vector3[] planeNormal = new Vector3[2] { planeRotation[0] * Vector3.forward, planeRotation[1] * Vector3.forward };
        Vector3[] projectedPoint = new Vector3[2] { Math3d.ProjectPointOnPlane(planeNormal[0], planePosition[0], point[0]), Math3d.ProjectPointOnPlane(planeNormal[1], planePosition[1], point[1]) };
        // Matrices place the plane at the start and end of the frame, with unit scale.
        Matrix4x4[] mtx = new Matrix4x4[2] { Matrix4x4.TRS(planePosition[0], planeRotation[0], Vector3.one), Matrix4x4.TRS(planePosition[1], planeRotation[1], Vector3.one) };
        Matrix4x4 inverse = mtx[1].inverse;
        // This gives the end point's projection in the end-frame plane's own X/Y coordinates.
        Vector3 localPosition = inverse.MultiplyPoint(projectedPoint[1]);
        bool pointBehind = PointPlaneTest(point, planePosition, planeRotation);
        // The plane is a planeSize rectangle centred on its position; only the end-of-frame
        // placement is tested.
        bool inPlane = Mathf.Abs(localPosition.x) <= planeSize.x * 0.5f && Mathf.Abs(localPosition.y) <= planeSize.y * 0.5f;

        if (pointBehind && inPlane)
        {
            // Maps the same local spot through the start-frame matrix, giving where that patch of
            // plane was at the start. The plane velocity therefore includes both rotation and
            // translation.
            Vector3 lastContactPoint = mtx[0].MultiplyPoint(localPosition);
            contactPointOut = point[1];
            planeNormalOut = planeNormal[1];
            // deltaTime must be nonzero for both velocities to be finite.
            pointVelocityOut = (point[1] - point[0]) / deltaTime;
            planeVelocityOut = (projectedPoint[1] - lastContactPoint) / deltaTime;

            return true;
        }
        return false;
    }


    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        trailRenderer = GetComponent<TrailRenderer>();
        // The buffer must exist before ResetPositionBuffer fills it and before any state uses it.
        Position = new Vector3[2];
        ResetPositionBuffer();
        stateIdle = new State(StateIdle_Enter, StateIdle_Update, StateIdle_Exit);
        stateFollowingTrajectory = new State(StateFollowingTrajectory_Enter, StateFollowingTrajectory_Update, StateFollowingTrajectory_Exit);
        StateMachine = new StateMachine(stateIdle);
    }

    public void CustomUpdate()
    {
        StateMachine.Update();
    }


    public void Throw(BallTrajectory trajectory, Effect effect = Effect.None, bool showTrail = false)
    {
        Show();
        SetTrajectory(trajectory, effect, showTrail);
    }

    public void Bowl(BallTrajectory trajectory, Effect effect = Effect.None, bool showTrail = false)
    {
        Show();
        SetTrajectory(trajectory, effect, showTrail);
    }

    /// <summary>
    /// The trajectory is set before HitEvent fires, so handlers already see the new trajectory and
    /// the following state.
    /// </summary>
    public void Hit(BallTrajectory trajectory, Effect effect = Effect.None, bool showTrail = false)
    {
        SetTrajectory(trajectory, effect, showTrail);
        if (HitEvent != null)
        {
            HitEvent();
        }
    }

    public void ResetTrajectory()
    {
        StateMachine.ChangeState(stateIdle, true);
    }

    public void SetTrajectory(BallTrajectory trajectory, Effect effect = Effect.None, bool showTrail = false)
    {
        CurrentTrajectory = trajectory;
        trailRenderer.enabled = showTrail;
        // Trail opacity scales with Speed. Speed 15 or less clamps to 0.2, 27.5 gives 0.5, and 40
        // or more gives 1.
        float speedScale = Mathf.Clamp((Speed - 15f) / 25f, 0.2f, 1f);
        Color tint = Color.white;
        if (effect == Effect.SuperFire)
        {
            tint = new Color(0.1f, 0.33f, 0.6f);
            // SuperFire uses a blue tint and shrinks its effect to 0.6 scale. Other effects are
            // reset to full scale, since each one is a shared object reused between trajectories.
            Effects[((int)effect - 1)].transform.localScale = Vector3.one * 0.6f;
        }
        else if (effect != Effect.None)
        {
            Effects[((int)effect - 1)].transform.localScale = Vector3.one;
        }
        tint.a = speedScale;
        trailRenderer.material.SetColor("_TintColor", tint);

        // A null trajectory only goes idle, and no effect starts.
        if (trajectory == null)
        {
            StateMachine.ChangeState(stateIdle, true);
        }
        else
        {
            StateMachine.ChangeState(stateFollowingTrajectory, true);
            if (effect != Effect.None)
            {
                currentEffect = effect;
                Effects[((int)effect - 1)].Play();
            }
        }
    }


    void StateIdle_Enter(StateMachine stateMachine)
    {
        // Going idle drops the trajectory and trail and resets the buffer, so the next frame
        // starts with no motion.
        CurrentTrajectory = null;
        trailRenderer.enabled = false;
        ResetPositionBuffer();
    }
    void StateIdle_Update(StateMachine stateMachine)
    {
        // While idle the buffer still tracks any movement made by other code.
        UpdatePositionBuffer();
    }
    void StateIdle_Exit(StateMachine stateMachine)
    {

    }

    void StateFollowingTrajectory_Enter(StateMachine stateMachine)
    {
        CurrentTrajectoryTime = 0f;
        PreviousTrajectoryTime = 0f;
        // The ball jumps to the trajectory start first, and the buffer is reset afterwards, so no
        // previous-frame segment spans the jump.
        transform.position = CurrentTrajectory.GetPositionAt(0f);
        ResetPositionBuffer();
    }

    void StateFollowingTrajectory_Update(StateMachine stateMachine)
    {
        if (CurrentTrajectory)
        {
            // Completion is checked before advancing. The last move can therefore sample a time up
            // to one frame past Duration, and completion fires on the following update.
            if (CurrentTrajectoryTime >= CurrentTrajectory.Duration)
            {
                if (TrajectoryComplete != null)
                {
                    TrajectoryComplete();
                }
                stateMachine.ChangeState(stateIdle, true);
                return;
            }

            PreviousTrajectoryTime = CurrentTrajectoryTime;
            CurrentTrajectoryTime += Time.deltaTime;

            transform.position = CurrentTrajectory.GetPositionAt(CurrentTrajectoryTime);

            UpdatePositionBuffer();
        }
        else
        {
            Debug.LogError("trajectory set to null");
            stateMachine.ChangeState(stateIdle, true);
        }
    }

    void StateFollowingTrajectory_Exit(StateMachine stateMachine)
    {
        if (currentEffect != Effect.None)
        {
            Effects[((int)currentEffect - 1)].Stop();
            currentEffect = Effect.None;
        }
    }

    public bool IsIdle()
    {
        return StateMachine.CurrentState == stateIdle;
    }

    void ResetTrail()
    {
        // A second call while running is ignored; otherwise it would save the temporary -1 as the
        // time to restore.
        if (resetTrailCoroutine != null) return;
        resetTrailCoroutine = StartCoroutine(ResetTrailCoroutine());
    }

    IEnumerator ResetTrailCoroutine()
    {
        float time = trailRenderer.time;
        // A negative time holds the trail for one frame, and the saved length is then restored.
        trailRenderer.time = -1f;
        yield return null;
        trailRenderer.time = time;
        resetTrailCoroutine = null;
    }

    public Vector3 GetFirstBouncePosition()
    {
        return CurrentTrajectory.GetFirstBouncePosition();
    }

    public void Hide()
    {
        meshRenderer.enabled = false;
    }
    public void Show()
    {
        meshRenderer.enabled = true;
    }

    public void Fielded()
    {
        // The event fires before going idle, because entering idle clears CurrentTrajectory.
        if (FieldedEvent != null)
        {
            FieldedEvent();
        }
        StateMachine.ChangeState(stateIdle, true);
    }

    public void ForceTrajectoryComplete()
    {
        // Does nothing when no trajectory is set; otherwise it follows the same order as natural
        // completion, with the event first and then idle.
        if (CurrentTrajectory != null)
        {
            if (TrajectoryComplete != null)
            {
                TrajectoryComplete();
            }
            StateMachine.ChangeState(stateIdle, true);

        }
    }

    void UpdatePositionBuffer()
    {
        Position[0] = Position[1];
        Position[1] = transform.position;
    }

    public void ResetPositionBuffer()
    {
        Vector3 pos = transform.position;
        Position[0] = pos;
        Position[1] = pos;
    }
}
