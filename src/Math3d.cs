using UnityEngine;

/// <summary>
/// Geometry helpers: projections, a line-plane intersection and a swept sphere against a moving
/// capsule.
/// </summary>
public static class Math3d
{
    /// <summary>
    /// The first contact of a sweep. SweepRatio is the fraction of the sphere's step at contact
    /// (0 when it started touching); NormalFromB is the world normal from the capsule to the sphere.
    /// </summary>
    public struct CollisionResult
    {
        public float SweepRatio;
        public Vector3 NormalFromB;
    }

    public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        Vector3 normal = planeNormal.normalized;
        return point - Vector3.Dot(point - planePoint, normal) * normal;
    }

    /// <summary>
    /// The closest point to point on the segment from lineStart to lineEnd.
    /// </summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 line = lineEnd - lineStart;
        float t = Mathf.Clamp01(Vector3.Dot(point - lineStart, line) / Vector3.Dot(line, line));
        return lineStart + t * line;
    }

    /// <summary>
    /// Intersects the infinite line through linePoint along lineVec with the plane. False when they
    /// are parallel.
    /// </summary>
    public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
    {
        intersection = Vector3.zero;
        float dot = Vector3.Dot(lineVec, planeNormal);

        if (dot == 0.0f)
        {
            return false;
        }

        intersection = linePoint + lineVec * (Vector3.Dot(planePoint - linePoint, planeNormal) / dot);
        return true;
    }

    /// <summary>
    /// Sweeps a sphere from sphereFrom to sphereTo against a capsule that moves from its previous
    /// pose to its current one in the same step. The capsule is Unity's default: along local y,
    /// centred on its origin, capsuleHeight long including the end caps. The sweep is done in the
    /// capsule's space, where it stands still: the start is taken in the previous pose and the end
    /// in the current one.
    /// </summary>
    public static bool FindCollisions(float sphereRadius, Vector3 sphereFrom, Vector3 sphereTo, float capsuleRadius, float capsuleHeight, Matrix4x4 capsulePreviousLocalToWorld, Matrix4x4 capsuleLocalToWorld, out CollisionResult result)
    {
        result = new CollisionResult();

        // A previous matrix that was never stored is all zero: it is taken as no motion.
        if (capsulePreviousLocalToWorld.GetColumn(3).w == 0.0f)
        {
            capsulePreviousLocalToWorld = capsuleLocalToWorld;
        }

        Vector3 start = capsulePreviousLocalToWorld.inverse.MultiplyPoint(sphereFrom);
        Vector3 move = capsuleLocalToWorld.inverse.MultiplyPoint(sphereTo) - start;
        float radius = capsuleRadius + sphereRadius / capsuleLocalToWorld.MultiplyVector(Vector3.right).magnitude;
        float halfSegment = Mathf.Max(0.0f, 0.5f * capsuleHeight - capsuleRadius);

        float t = float.MaxValue;

        if ((start - new Vector3(0.0f, Mathf.Clamp(start.y, -halfSegment, halfSegment), 0.0f)).sqrMagnitude <= radius * radius)
        {
            t = 0.0f;
        }
        else
        {
            // The capsule is a cylinder and two end spheres; the first entry into any of them is
            // the contact.
            float side = FirstEntry(new Vector3(start.x, 0.0f, start.z), new Vector3(move.x, 0.0f, move.z), radius);

            if (Mathf.Abs(start.y + side * move.y) <= halfSegment)
            {
                t = side;
            }

            t = Mathf.Min(t, FirstEntry(start - halfSegment * Vector3.up, move, radius));
            t = Mathf.Min(t, FirstEntry(start + halfSegment * Vector3.up, move, radius));
        }

        if (t > 1.0f)
        {
            return false;
        }

        Vector3 contact = start + t * move;
        Vector3 normal = contact - new Vector3(0.0f, Mathf.Clamp(contact.y, -halfSegment, halfSegment), 0.0f);

        result.SweepRatio = t;
        result.NormalFromB = capsuleLocalToWorld.MultiplyVector(normal).normalized;
        return true;
    }

    /// <summary>
    /// The first t in [0, 1] at which offset + t * move comes within radius of the origin, starting
    /// outside; float.MaxValue when it does not.
    /// </summary>
    private static float FirstEntry(Vector3 offset, Vector3 move, float radius)
    {
        float a = Vector3.Dot(move, move);
        float b = Vector3.Dot(offset, move);
        float discriminant = b * b - a * (Vector3.Dot(offset, offset) - radius * radius);

        if (a == 0.0f || discriminant < 0.0f)
        {
            return float.MaxValue;
        }

        float t = (-b - Mathf.Sqrt(discriminant)) / a;
        return t >= 0.0f && t <= 1.0f ? t : float.MaxValue;
    }
}
