using UnityEngine;

/// <summary>
/// Where and when a fielder meets the ball, and the catch animation that plays there.
/// </summary>
public struct CatchAnimationParameters
{
    /// <summary>
    /// Time along the ball's trajectory when the fielder's hands meet it.
    /// </summary>
    public float trajectoryInterceptTime;
    public Vector3 fieldPositionToRunTo;
    public float fielderRunDuration;
    public float runSpeed;
    public int animationNameHash;

    /// <summary>
    /// Catch height blend, 0 at the low hand point and 1 at the high one.
    /// </summary>
    public float animationBlendY;
    public float catchFrameTime;
    public Vector3 worldFacingDirection;
    public Vector3 planeIntersectionWorldSpace;

    /// <summary>
    /// The low and high catch points, drawn in the editor.
    /// </summary>
    public Vector3[] debugPoints;
}
