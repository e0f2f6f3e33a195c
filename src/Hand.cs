/// <summary>
/// Batsman.HandIndex is (int)BattingHand, and index 1 holds the mirrored left-handed strokes, so
/// Right must be 0.
/// </summary>
public enum Hand
{
    Right,
    Left
}
