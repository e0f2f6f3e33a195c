/*
 * Animates a value through a list of points by easing a progress value and interpolating between
 * neighbouring points, passing each frame's result to a callback. Transitions run as coroutines on
 * the single surviving Instance, so it must be set, and they stop if it is destroyed.
 * StopAllTransitions stops every one, and a stopped transition never calls its finished callback.
 * The static easing functions map progress from 0 to 1 onto eased progress.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TransitionManager : MonoBehaviour
{
	public static TransitionManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public static float TransitionLinear(float t)
	{
		return t;
	}

	public static float TransitionSmooth(float t)
	{
		return Mathf.SmoothStep(0f, 1f, t);
	}

	public static float TransitionSquared(float t)
	{
		return t * t;
	}

	public static float TransitionSquareRoot(float t)
	{
		return Mathf.Sqrt(t);
	}

	/// <summary>
	/// Two smoothed halves meet at 0.5 with zero speed, so motion eases to a pause at the midpoint;
	/// t 0.25 gives SmoothStep(0, 0.5, 0.5) = 0.25.
	/// </summary>
	public static float TransitionSmoothWrap(float t)
	{
		if (t <= 0.5f)
		{
			return Mathf.SmoothStep(0f, 0.5f, 2f * t);
		}
		else
		{
			return Mathf.SmoothStep(0.5f, 1f, 2f * (t - 0.5f));
		}
	}

	/// <summary>
	/// Unscaled transitions use real time for both the delay and each step, so they advance while
	/// Time.timeScale is zero.
	/// </summary>
	public static Coroutine StartTransitionUnscaled(Action<object> update, object[] points, float duration, Func<float, float> transitionCallback, int playCount = 1, float delay = 0f, Action finished = null)
	{
		return Instance.StartCoroutine(TransitionCoroutine(update, points, duration, transitionCallback, playCount, delay, finished, true));
	}

	public static Coroutine StartTransition(Action<object> update, object[] points, float duration, Func<float, float> transitionCallback, int playCount = 1, float delay = 0f, Action finished = null)
	{
		return Instance.StartCoroutine(TransitionCoroutine(update, points, duration, transitionCallback, playCount, delay, finished, false));
	}

	public static void StopTransition(Coroutine coroutine)
	{
		if (coroutine != null)
		{
			Instance.StopCoroutine(coroutine);
		}
	}

	public static void StopAllTransitions()
	{
		Instance.StopAllCoroutines();
	}

	private static IEnumerator TransitionCoroutine(Action<object> update, object[] points, float duration, Func<float, float> transitionCallback, int playCount, float delay, Action finished, bool unscaledTime)
	{
		if (delay > 0f)
		{
			yield return unscaledTime ? new WaitForSecondsRealtime(delay) : (object)new WaitForSeconds(delay);
		}

		int playIndex = 0;
		// Null or single-point lists end the transition without calling update or finished.
		if (points == null)
		{
			yield break;
		}

		int pointCount = points.Length;
		if (pointCount < 2)
		{
			yield break;
		}

		int segmentCount = pointCount - 1;
		// A playCount of 0 repeats forever, so finished is never reached.
		while (playCount == 0 || playIndex < playCount)
		{
			float progress = 0f;
			while (progress < 1f)
			{
				// A zero duration jumps to the end value in a single frame.
				if (duration == 0)
				{
					progress = 1f;
				}
				else
				{
					progress += (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) / duration;
				}

				float transitionProgress = transitionCallback(progress);

				// With three points segmentCount is 2, so eased progress 0.75 gives lerpValue 1.5:
				// segment 1 at progress 0.5, halfway between points[1] and points[2].
				float lerpValue = transitionProgress * segmentCount;

				int segmentIndex = (int)lerpValue;
				float segmentProgress = lerpValue - segmentIndex;

				// Eased progress of 1 or more gives segmentIndex 2 with three points, which is
				// clamped to segment 1 at progress 1, so the last step lands exactly on the final
				// point.
				if (segmentIndex >= segmentCount)
				{
					segmentIndex = segmentCount - 1;
					segmentProgress = 1f;
				}

				object from = points[segmentIndex];
				object to = points[segmentIndex + 1];

				object lerpedObject = null;

				// The first point's type picks the interpolation and the next point is cast to
				// that same type; any other type passes null to update.
				if (from is float fromFloat)
				{
					float toFloat = (float)to;
					lerpedObject = Mathf.Lerp(fromFloat, toFloat, segmentProgress);
				}
				else if (from is Vector2 fromVector)
				{
					Vector2 toVector = (Vector2)to;
					lerpedObject = Vector2.Lerp(fromVector, toVector, segmentProgress);
				}
				else if (from is Vector3 fromVector3)
				{
					Vector3 toVector = (Vector3)to;
					lerpedObject = Vector3.Lerp(fromVector3, toVector, segmentProgress);
				}
				else if (from is Vector4 fromVector4)
				{
					Vector4 toVector = (Vector4)to;
					lerpedObject = Vector4.Lerp(fromVector4, toVector, segmentProgress);
				}
				else if (from is Quaternion fromQuaternion)
				{
					Quaternion toQuaternion = (Quaternion)to;
					lerpedObject = Quaternion.Lerp(fromQuaternion, toQuaternion, segmentProgress);
				}
				else if (from is Color fromColor)
				{
					Color toColor = (Color)to;
					lerpedObject = Color.Lerp(fromColor, toColor, segmentProgress);
				}

				try
				{
					update(lerpedObject);
				}
				catch (Exception e)
				{
					Debug.Log(e.Message);
					yield break;
				}

				yield return null;
			}

			playIndex++;
		}

		finished?.Invoke();
	}
}
