/*
 * Runs a fade-and-load cycle for whole game scenes and ticks the active scene each frame once it
 * reports itself initialised. A load fades the old scene to black, runs the caller's callback and
 * destroys it. It then shows the loading screen, loads the Unity scene asynchronously and waits
 * until CurrentScene is assigned. The new scene is awoken, awaited until loaded, initialised after
 * the loading screen is hidden behind black, and finally faded up. The object survives scene loads
 * and dereferences ScreenManager.Instance on every load.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager : MonoBehaviour
{
	public static SceneManager Instance { get; private set; }
	public Scene CurrentScene { get; set; }

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void Update()
	{
		if (CurrentScene && CurrentScene.IsInitialised)
		{
			CurrentScene.SceneUpdate();
		}
	}

	/// <summary>
	/// fadeTime sets only the old scene's fade-down and the final fade-up; the loading screen's own
	/// fades always use ScreenManager.DefaultFadeTime.
	/// </summary>
	public void LoadScene(int sceneIndex, float fadeTime = 0.25f, Action fadeDownCallback = null, LoadingScreen.Type loadScreenType = LoadingScreen.Type.Normal)
	{
		StartCoroutine(LoadSceneCoroutine(sceneIndex, fadeTime, fadeDownCallback, loadScreenType));
	}

	public void LoadScene(string sceneName, float fadeTime = 0.25f, Action fadeDownCallback = null, LoadingScreen.Type loadScreenType = LoadingScreen.Type.Normal)
	{
		StartCoroutine(LoadSceneCoroutine(sceneName, fadeTime, fadeDownCallback, loadScreenType));
	}

	private IEnumerator LoadSceneCoroutine(int sceneIndex, float fadeTime, Action fadeDownCallback = null, LoadingScreen.Type loadScreenType = LoadingScreen.Type.Normal)
	{
		yield return StartCoroutine(DestroySceneCoroutine(fadeTime, fadeDownCallback));

		ScreenManager screenManager = ScreenManager.Instance;
		yield return screenManager.ShowLoadScreen(loadScreenType);
			
		AsyncOperation loadAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneIndex);
		yield return loadAsync;

		{
			yield return StartCoroutine(WaitForSceneLoad());
		}

		yield return screenManager.HideLoadScreen();

		// HideLoadScreen ends fully faded to black, so initialisation runs while nothing is
		// visible.
		CurrentScene.SceneInitialise();

		yield return null;
		yield return null;
		yield return null;

		yield return screenManager.FadeUp(fadeTime);
	}

	private IEnumerator LoadSceneCoroutine(string sceneName, float fadeTime, Action fadeDownCallback = null, LoadingScreen.Type loadScreenType = LoadingScreen.Type.Normal)
	{
		yield return StartCoroutine(DestroySceneCoroutine(fadeTime, fadeDownCallback));

		ScreenManager screenManager = ScreenManager.Instance;
		yield return screenManager.ShowLoadScreen(loadScreenType);

		AsyncOperation loadAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
		yield return loadAsync;

		{
			yield return StartCoroutine(WaitForSceneLoad());
		}

		yield return screenManager.HideLoadScreen();

		CurrentScene.SceneInitialise();

		yield return null;
		yield return null;
		yield return null;

		yield return screenManager.FadeUp(fadeTime);
	}

	private IEnumerator DestroySceneCoroutine(float fadeTime, Action fadeDownCallback = null)
	{
		ScreenManager screenManager = ScreenManager.Instance;

		if (CurrentScene)
		{
			if (screenManager.CurrentFadeState == ScreenManager.FadeState.Up
				|| screenManager.CurrentFadeState == ScreenManager.FadeState.FadingUp)
			{
				yield return screenManager.FadeDown(fadeTime);
			}
			else if (screenManager.CurrentFadeState == ScreenManager.FadeState.FadingDown)
			{
				while (screenManager.CurrentFadeState != ScreenManager.FadeState.Down)
				{
					yield return null;
				}
			}

			// The callback runs once the screen is black and before the old scene is destroyed.
			fadeDownCallback?.Invoke();

			Destroy(CurrentScene.gameObject);
			CurrentScene = null;

			// Unity destroys objects at the end of the frame, so waiting one frame lets the old
			// scene go before the loading screen appears.
			yield return null;
		}
		else
		{
			// With no current scene there is nothing to hide, so the screen snaps to black and the
			// callback runs in the same frame.
			screenManager.FadeDown(0f);
			fadeDownCallback?.Invoke();
		}
	}

	private IEnumerator WaitForSceneLoad()
	{
		// The teardown leaves CurrentScene null, so this loop ends only when the newly loaded
		// scene is assigned through the public setter.
		while (CurrentScene == null)
		{
			yield return null;
		}

		CurrentScene.SceneAwake();

		while (!CurrentScene.IsLoaded)
		{
			yield return null;
		}

		yield return null;
		yield return null;
	}
}
