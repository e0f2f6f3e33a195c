/*
 * Serializable per-stroke settings (name, degree range, reference clip, power, direction) plus a
 * hash, duration and frame count kept out of serialization.
 */
using UnityEngine;

[System.Serializable]
public class BattingStrokeData {
   	[SerializeField]
	public string LuaName;
	[SerializeField]
	public float [] Range;
	[SerializeField]
	public AnimationClip ReferenceClip;
	[SerializeField]
	public float Power;
	[SerializeField]
	public Vector3 Direction;

	[System.NonSerialized]
	public int NameHash;

	[System.NonSerialized]
	public float Duration;

	[System.NonSerialized]
	public float FrameCount;

	/// <summary>
	/// Both bounds are inclusive and can be stored in either order: {30, -10} accepts -10 through
	/// 30.
	/// </summary>
	public bool RangeCheck(float degrees) {
		float min = Mathf.Min (Range [0], Range [1]);
		float max = Mathf.Max (Range [0], Range [1]);
		return (degrees >= min) && (degrees <= max);
	}
}
