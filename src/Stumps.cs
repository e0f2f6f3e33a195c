/*
 * Tests whether a ball's predicted path or its latest movement crosses a rectangle at the Bounds
 * transform, and on a hit knocks pieces loose with physics and starts a flash on two materials.
 * Awake records each child body's local pose so Reset can put everything back and make the bodies
 * kinematic again.
 */
using UnityEngine;

public class Stumps : MonoBehaviour
{
    public Transform Bounds;

    /// <summary>
    /// Zing drives elements 0 and 1, so the array needs at least two entries.
    /// </summary>
    public Material[] zingMaterials;

    private float previousBallDotPlane;

    private Rigidbody[] childRigidbodies;

    private Transform[] childTransforms;

    private Matrix4x4[] childTRS;

    public Vector2 GetSize()
    {
        // The target is Bounds' local X and Y scale plus 0.07 each way: a scale of (0.2, 0.7)
        // gives (0.27, 0.77), and hits are accepted within half of that on either side of the
        // Bounds position.
        return (Vector2)Bounds.localScale + 0.07f * Vector2.one;
    }

    private void Awake()
    {
        childRigidbodies = GetComponentsInChildren<Rigidbody>();
        childTransforms = new Transform[childRigidbodies.Length];
        childTRS = new Matrix4x4[childRigidbodies.Length];

        // Indices line up across the three arrays in GetComponentsInChildren order, which the
        // fixed indices in Explode depend on.
        for (int i = 0; i < childRigidbodies.Length; ++i)
        {
            Rigidbody body = childRigidbodies[i];
            Transform childTransform = body.transform;
            childTransforms[i] = childTransform;
            childTRS[i] = Matrix4x4.TRS(childTransform.localPosition, childTransform.localRotation, childTransform.localScale);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < childTransforms.Length; ++i)
        {
            Rigidbody body = childRigidbodies[i];
            Transform childTransform = body.transform;
            // Bodies go kinematic before the pose is restored, so physics no longer moves them.
            body.isKinematic = true;
            childTransform.SetTRS(childTRS[i]);
        }

        Zing(false);
    }

    public bool TestTrajectoryIntersection(BallTrajectory trajectory)
    {
        if (trajectory == null)
        {
            return false;
        }

        // The trajectory is evaluated at the stumps' own depth; if it has no position there, there
        // is no hit.
        var zPos = transform.position.z;

        Vector3 position;
        if (!trajectory.GetPositionAtZ(zPos, out position))
        {
            return false;
        }

        Vector3 bounds = Bounds.transform.position;

        var size = GetSize();
        // Converting to Vector2 drops Z, so only the X and Y offset from Bounds counts.
        Vector2 diff = position - bounds;

        bool intersection = Mathf.Abs(diff.x) <= (0.5f * size.x)
                            && Mathf.Abs(diff.y) <= (0.5f * size.y);

        return intersection;
    }

    public bool TestBallCollision(Ball ball)
    {
        var trajectory = ball.CurrentTrajectory;

        if (trajectory == null)
        {
            return false;
        }

        Vector3 boundsPosition = Bounds.transform.position;

        // The step from Position[0] to Position[1] is tested against the plane through Bounds that
        // faces transform.forward.
        Vector3 ballpos = ball.Position[0];
        Vector3 nextballpos = ball.Position[1];


        Vector3 intersection;
        if (Math3d.LinePlaneIntersection(out intersection, ballpos, (nextballpos - ballpos).normalized, transform.forward, boundsPosition))
        {
            // Collision occurred on segment

            // Is it on the correct line segment?
            Vector3 ballDirection = (nextballpos - ballpos);
            float maxDist = ballDirection.magnitude;
            ballDirection.Normalize();
            Vector3 diff = intersection - ballpos;
            float dot = Vector3.Dot(ballDirection, diff);
            // The plane hit must lie on the step itself: a negative projection is behind the
            // start, and one longer than the step lies past the end.
            if (dot < 0.0f || dot > maxDist)
            {
                return false;
            }

            Vector2 size = GetSize();
            Vector2 planeDiff = intersection - boundsPosition;



            bool collision = Mathf.Abs(planeDiff.x) <= (0.5f * size.x)
                             && Mathf.Abs(planeDiff.y) <= (0.5f * size.y);
            return collision;
        }

        return false;
    }

    public void Explode(Ball ball)
    {
        Vector3 impactSpeed = ball.Position[1] - ball.Position[0];
        // Force is the ball's step length per frame, times 10: a step of 0.5 over a 0.02 s frame
        // gives 25, then 250.
        float explosiveForce = impactSpeed.magnitude / Time.deltaTime;

        explosiveForce *= 10f;

        // Find the closest collider to the ball in one of the stumps

        float closestDistance = float.MaxValue;
        // Only indices from 2 upward are searched; if there are none, closestIndex stays 0.
        int closestIndex = 0;

        for (int i = 2; i < childRigidbodies.Length; i++)
        {
            var distance = Vector3.Distance(ball.Position[1], childRigidbodies[i].transform.position);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestIndex = i;
            }
        }

        // Release the bails, the closest stump and the middle stump and push them away

        for (int i = 0; i < childRigidbodies.Length; ++i)
        {
            // When index 3 is closest, every body is released; otherwise 0, 1, 3 and the closest
            // one are.
            if (i < 2 || i == closestIndex || closestIndex == 3 || i == 3)
            {
                Rigidbody body = childRigidbodies[i];
                body.isKinematic = false;
                // The blast is centred one unit below the ball's first position, with a radius of
                // 2.5.
                body.AddExplosionForce(explosiveForce, ball.Position[0] + Vector3.down, 2.5f);
            }
        }

        // If an outer stump was hit, tilt the other outer stump away
        if (closestIndex == 2 || closestIndex == 4)
        {
            // The other outer index is tilted 10 degrees about the camera's forward axis, with the
            // angle negated for index 4, pivoting at ground height beneath it.
            var otherIndex = closestIndex == 2 ? 4 : 2;
            var angle = 10f;

            if (otherIndex == 4)
            {
                angle *= -1f;
            }

            var center = childRigidbodies[otherIndex].transform.position;
            center.y = 0;
            childRigidbodies[otherIndex].transform.RotateAround(center, Camera.main.transform.forward, angle);
        }



        // play sfx
        AudioManager.Instance.AudioAdjustVolume(AudioManager.Instance.PlaySoundRandom("sfx_ball_stumpsimpact_0", 5), 1f);

        Zing(true);
    }

    public void Zing(bool state)
    {
        // true sets _FlashRate to 2.5 on both materials and false sets it to 0; Reset turns the
        // flash off.
        if (state)
        {
            zingMaterials[0].SetFloat("_FlashRate", 2.5f);
            zingMaterials[1].SetFloat("_FlashRate", 2.5f);
        }
        else
        {
            zingMaterials[0].SetFloat("_FlashRate", 0.0f);
            zingMaterials[1].SetFloat("_FlashRate", 0.0f);
        }
    }
}
