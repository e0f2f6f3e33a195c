/*
 * Base class for UI screens whose visibility is driven by an Animator bool named Enabled.
 * ScreenAwake runs Load and waits for any jobs it queued in LoadJobs. It then marks the screen
 * loaded and disables it, so every screen starts hidden. CompareTo orders screens by SortOrder,
 * which lets a collection of screens be sorted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Screen : MonoBehaviour, System.IComparable
{
	public int SortOrder;
	public int NameHash { get; set; }
	public List<Job> LoadJobs { get; set; }
	public bool IsLoaded { get; set; }
	public bool Enabled { get; set; }
	private Animator animator;

	public void ScreenAwake()
	{
		StartCoroutine(AwakeCoroutine());
	}

	private IEnumerator AwakeCoroutine()
	{
		LoadJobs = new List<Job>();
		Load();

		if (LoadJobs.Count > 0)
			yield return StartCoroutine(Job.WaitForJobs(LoadJobs));
		else
			yield return null;

		IsLoaded = true;
		Disable();
	}

	protected virtual void Load()
	{
		// A subclass that overrides Load must call this base, or Enable, Disable and IsInState
		// will find no animator.
		animator = GetComponent<Animator>();
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual void Enable()
	{
		Enabled = true;
		animator.SetBool("Enabled", true);
	}

	public virtual void Disable()
	{
		Enabled = false;
		animator.SetBool("Enabled", false);
	}

	public virtual void ScreenUpdate()
	{
	}

	public virtual void Pause(bool paused)
	{
	}

	public int CompareTo(object obj)
	{
		var other = obj as Screen;

		// Ascending SortOrder: a screen with SortOrder 1 sorts before one with SortOrder 2.
		return SortOrder.CompareTo(other.SortOrder);
	}

	public bool IsInState(string name)
	{
		// Only animator layer 0 is checked.
		return animator.GetCurrentAnimatorStateInfo(0).IsName(name);
	}

	public static void EnableGroup(CanvasGroup canvasGroup)
	{
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		canvasGroup.alpha = 1f;
	}

	public static void DisableGroup(CanvasGroup canvasGroup)
	{
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		canvasGroup.alpha = 0f;
	}
}
