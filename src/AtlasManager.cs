/*
 * Loads atlas assets asynchronously from Resources, initialises each one and stores it in a
 * singleton dictionary keyed by the hash of the name it was requested with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtlasManager : MonoBehaviour
{
	public static AtlasManager Instance { get; set; }
	public Dictionary<int, Atlas> Atlases { get; set; }

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);

		Atlases = new Dictionary<int, Atlas>();
	}

	public Coroutine LoadAtlas(string name, System.Action<Atlas> atlasLoaded = null)
	{
		return StartCoroutine(LoadAtlasCoroutine(name, atlasLoaded));
	}

	private IEnumerator LoadAtlasCoroutine(string name, System.Action<Atlas> atlasLoaded)
	{
		var request = Resources.LoadAsync<Atlas>("Atlases/" + name);
		yield return request;

		var atlas = request.asset as Atlas;

		if (atlas)
		{
			atlas.Initialise();

			int nameHash = name.ToHash();
			// Loading the same name again overwrites the entry, and UnloadAtlas only drops it from
			// the dictionary by hashing the same string.
			Atlases[nameHash] = atlas;
		}
		else
		{
			Debug.Log("Failed to load atlas " + name);
		}

		// The callback also runs when loading fails and then receives null, so callers must check
		// the atlas before using it.
		if (atlasLoaded != null)
			atlasLoaded(atlas);
	}

	public void UnloadAtlas(string name)
	{
		int nameHash = name.ToHash();
		Atlases.Remove(nameHash);
	}

	private void OnDestroy()
	{
		Instance = null;
	}
}
