/*
 * Base class for a scene's root behaviour. It registers itself as the current scene on Awake, and
 * SceneAwake then runs Load, waits for any jobs Load added to LoadJobs, calls LoadJobsComplete and
 * sets IsLoaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene : MonoBehaviour
{
	public List<Job> LoadJobs { get; set; }
	public bool IsLoaded { get; set; }
	public bool IsInitialised { get; set; }

	private void Awake()
	{
		SceneManager.Instance.CurrentScene = this;
	}

	public void SceneAwake()
	{
		StartCoroutine(AwakeCoroutine());
	}

	private IEnumerator AwakeCoroutine()
	{
		LoadJobs = new List<Job>();
		Load();

		if (LoadJobs.Count > 0)
			yield return StartCoroutine(Job.WaitForJobs(LoadJobs));

		// One extra frame passes before completion, even when there were no jobs.
		yield return null;

		LoadJobsComplete();
		IsLoaded = true;
	}

	protected virtual void Load()
	{
	}

	protected virtual void LoadJobsComplete()
	{
	}

	public virtual void SceneInitialise()
	{
		IsInitialised = true;
	}

	public virtual void SceneUpdate()
	{
	}

	protected virtual void OnDestroy()
	{
	}
}
