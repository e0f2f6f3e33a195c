/// <summary>
/// A stroke chosen for the coming ball: which triangulation entry it came from, its animation and
/// the timing worked out for it. A value type, so a default stroke has a null Name and index 0.
/// </summary>
public struct BattingStroke
{
    public int TriangulationIndex;
    public int TimingIndex;
    public string Name;
    public int NameHash;

    /// <summary>
    /// Seconds from now until the ball reaches the stroke's contact plane.
    /// </summary>
    public float TimeToIntercept;

    /// <summary>
    /// Contact frame, clip length in seconds and clip frame count: Duration * Frame / FrameCount is
    /// the clip time to contact.
    /// </summary>
    public float Frame;
    public float Duration;
    public float FrameCount;

    public float AnimationSpeed;
    public float NormalizedStartTime;
}
