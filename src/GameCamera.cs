/*
 * Keeps a desired position, look direction and field of view, and eases the current values toward
 * them in CustomUpdate with SmoothDamp, writing the result plus a shake offset to the transform
 * and Camera. Callers set targets through UpdateTransform, which eases at a given speed, or
 * Teleport, which snaps both current and desired values at once. FitFrustumToPoints derives a
 * position from world points so their horizontal spread fits the view, then hands it to one of
 * those two. CustomUpdate is not a Unity message, so its owner must call it each frame; while
 * Pause is set nothing moves.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Vertical field-of-view values in degrees, the unit Camera.fieldOfView takes; DefaultFov also
    /// fills the optional fov parameters below.
    /// </summary>
    public const float DefaultFov = 30f;
    public const float PostBowlFov = 6f;
    public const float BowlingFov = 5.6f;
    public const float BatsmanStrokeFov = 2f;
    public const float LBWFov = 4f;
    public const float NewBatsmanFov = 3.5f;
    public const float BatsmanFov = 3f;
    public const float KeeperFov = 2.5f;
    public const float EndOfInningsFov = 30f;

    public Camera Camera;

    /// <summary>
    /// SmoothDamp velocity state for position, direction and fov; Teleport zeroes all three so an
    /// earlier motion doesn't carry into the snap.
    /// </summary>
    private Vector3 currentPositionVelocity;
    private Vector3 currentDirectionVelocity;
    private float currentFovVelocity;
    private Vector3 shakeOffset;
    /// <summary>
    /// Set only by UpdateTransform and 0 until then; its inverse is the SmoothDamp smoothing time,
    /// so a speed of 2 gives about 0.5 seconds.
    /// </summary>
    private float cameraSpeed;

    public bool Pause { get; set; }
    public Vector3 CurrentPosition { get; set; }
    public Quaternion CurrentRotation { get; set; }
    public float CurrentFov { get; set; }
    public Vector3 DesiredPosition { get; set; }
    public Vector3 DesiredDirection { get; set; }
    public float DesiredFov { get; set; }

    private void Awake()
    {
        CurrentFov = DefaultFov;
        DesiredFov = DefaultFov;
    }

    public void Teleport(Vector3 position, Vector3 direction, float fov = DefaultFov)
    {
        DesiredPosition = position;
        DesiredDirection = direction;
        DesiredFov = fov;

        CurrentPosition = position;
        CurrentRotation = Quaternion.LookRotation(direction);
        CurrentFov = fov;

        currentPositionVelocity = Vector3.zero;
        currentDirectionVelocity = Vector3.zero;
        currentFovVelocity = 0f;

        // Written straight to the transform and camera so the snap shows this frame; the shake
        // offset is left out until the next CustomUpdate.
        transform.position = CurrentPosition;
        transform.rotation = CurrentRotation;
        Camera.fieldOfView = CurrentFov;
    }

    public void UpdateTransform(Vector3 position, Vector3 direction, float cameraSpeed = 1f, float fov = DefaultFov)
    {
        DesiredPosition = position;
        // A zero direction keeps the previous desired direction, so a caller can move the camera
        // without re-aiming it.
        if (direction != Vector3.zero)
        {
            DesiredDirection = direction;
        }
        DesiredFov = fov;
        this.cameraSpeed = cameraSpeed;
    }

    public void FitFrustumToPoints(Vector3[] interestPoints, float speed, bool instant = false, float fov = DefaultFov)
    {
        if (interestPoints == null || interestPoints.Length == 0)
        {
            return;
        }

        // Leftmost and rightmost are picked by x in the camera's local space, that is across the
        // view; the height is averaged in world y.
        Vector3 startPoint = interestPoints[0];
        Vector3 startPointLocal = Camera.transform.worldToLocalMatrix.MultiplyPoint(startPoint);
        Vector3 leftPointLocal = startPointLocal;
        Vector3 rightPointLocal = startPointLocal;
        float centerY = startPoint.y;

        for (int i = 1; i < interestPoints.Length; i++)
        {
            Vector3 interestPoint = interestPoints[i];
            Vector3 interestPointLocal = Camera.transform.worldToLocalMatrix.MultiplyPoint(interestPoint);

            if (interestPointLocal.x < leftPointLocal.x)
            {
                leftPointLocal = interestPointLocal;
            }

            if (interestPointLocal.x > rightPointLocal.x)
            {
                rightPointLocal = interestPointLocal;
            }

            centerY += interestPoint.y;
        }

        Vector3 leftPointWorld = Camera.transform.localToWorldMatrix.MultiplyPoint(leftPointLocal);
        Vector3 rightPointWorld = Camera.transform.localToWorldMatrix.MultiplyPoint(rightPointLocal);
        centerY /= interestPoints.Length;

        float cameraFov = Camera.fieldOfView;
        // Approximates the horizontal fov as 0.8 × vertical fov × aspect; for example 30° at 16:9
        // gives about 42.7°.
        float cameraHorizontalFov = 0.8f * cameraFov * Camera.aspect;
        Vector3 cameraPosition = Camera.transform.position;
        Vector3 cameraPosition2D = cameraPosition.GetXZ3();
        Vector3 rightToLeft2D = leftPointWorld - rightPointWorld;
        Vector3 rightToCamera2D = cameraPosition2D - rightPointWorld;
        // Angle at the right point between the left point and the flattened camera position.
        float rightCornerAngle = Vector3.Angle(rightToLeft2D, rightToCamera2D);
        Vector3 rightToCamera2DInverse = -rightToCamera2D;
        Vector3 leftToRight2D = leftPointWorld - cameraPosition2D;
        // Despite the name, this is the angle at the camera between the directions to the two
        // extreme points.
        float leftCornerAngle = Vector3.Angle(rightToCamera2DInverse, leftToRight2D);
        // Third angle of the triangle formed by the camera, the right point and the spot where the
        // bisector of the camera angle meets the right-to-left line; the law of sines on the next
        // line gives the right point's distance to that spot.
        float cameraCornerAngle = 180f - rightCornerAngle - 0.5f * leftCornerAngle;
        float distanceRightToCamera = Vector3.Distance(cameraPosition2D, rightPointWorld);
        float distanceRightToTarget = Mathf.Sin(0.5f * Mathf.Deg2Rad * leftCornerAngle) * distanceRightToCamera / Mathf.Sin(Mathf.Deg2Rad * cameraCornerAngle);
        // Angle at the right point for a camera that sees it at exactly half the horizontal fov
        // from that spot; the law of sines then gives that camera's distance, so both points fit
        // the width.
        float targetCornerAngle = 180f - cameraCornerAngle - 0.5f * cameraHorizontalFov;
        float distanceCameraToTarget = Mathf.Sin(Mathf.Deg2Rad * targetCornerAngle) * distanceRightToTarget / Mathf.Sin(0.5f * Mathf.Deg2Rad * cameraHorizontalFov);

        Vector3 target = rightPointWorld + rightToLeft2D.normalized * distanceRightToTarget;
        float multiplier = Vector3.Distance(target, cameraPosition2D);
        // The fitted distance is never shorter than the current camera's distance to the target
        // spot.
        distanceCameraToTarget = Mathf.Max(multiplier, distanceCameraToTarget);

        target += centerY * Vector3.up;
        Vector3 lookDirection = (target - cameraPosition).normalized;
        Vector3 lookDirection2D = lookDirection.GetXZ3();

        const float heightOverDistance = 5f;
        // Steps back from the target along the horizontal part of the current view direction,
        // scaled by the fitted distance, then lifts by heightOverDistance units.
        Vector3 position = target - lookDirection2D * distanceCameraToTarget + heightOverDistance * Vector3.up;
        Vector3 targetDirection = (target - position).normalized;

        if (instant)
        {
            // The instant path uses DefaultFov rather than the fov argument and ignores speed.
            Teleport(position, targetDirection, DefaultFov);
        }
        else
        {
            UpdateTransform(position, targetDirection, speed, fov);
        }
    }

    public void Shake(float intensity, float duration)
    {
        // Runs a TransitionManager transition over duration with intensity and 0 as its values;
        // each value it reports scales a random offset inside the unit sphere, which CustomUpdate
        // adds to the position.
        TransitionManager.StartTransition(shake =>
        {
            shakeOffset = UnityEngine.Random.insideUnitSphere * (float)shake;
        }, new object[] { intensity, 0f }, duration, TransitionManager.TransitionLinear);
    }

    public void CustomUpdate()
    {
        if (Pause)
        {
            return;
        }

        CurrentPosition = Vector3.SmoothDamp(CurrentPosition, DesiredPosition, ref currentPositionVelocity, 1f / cameraSpeed);
        // The direction is eased as a vector and then turned into a rotation with LookRotation,
        // which takes world up as its up axis.
        CurrentRotation = Quaternion.LookRotation(Vector3.SmoothDamp(CurrentRotation * Vector3.forward, DesiredDirection.normalized, ref currentDirectionVelocity, 1f / cameraSpeed));
        CurrentFov = Mathf.SmoothDamp(CurrentFov, DesiredFov, ref currentFovVelocity, 1f / cameraSpeed);

        transform.position = shakeOffset + CurrentPosition;
        transform.rotation = CurrentRotation;
        Camera.fieldOfView = CurrentFov;
    }
}
