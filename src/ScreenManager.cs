/*
 * Owns the full-screen black fade and the UI screens placed on one canvas. Screens are loaded from
 * Resources, instantiated under ScreenCanvas, keyed by the hash of their name and ordered as
 * siblings by their own comparison. They are ticked only while the fade is fully up. The fade is a
 * four-state machine driven by unscaled transitions, and the loading-screen helpers place its
 * fades around the loading screen's show and hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour
{
	public enum FadeState
	{
		FadingDown,
		FadingUp,
		Down,
		Up
	}

	public const float DefaultFadeTime = 0.25f;

	public static ScreenManager Instance { get; private set; }
	public Canvas ScreenCanvas;
	public Image FadeSprite;
	public Camera ScreenCamera;

	public LoadingScreen LoadingScreen;
	public ScreenBackground ScreenBackground;

	public FadeState CurrentFadeState { get; set; }
	public bool PointerDown { get; set; }
	public bool PointerPressed { get; set; }

	/// <summary>
	/// An entry is added as soon as its instance is created, before the screen reports IsLoaded.
	/// </summary>
	private Dictionary<int, Screen> screens;
	/// <summary>
	/// Names whose prefab is still loading, so a second request for one is a duplicate too.
	/// </summary>
	private HashSet<int> loadingScreens = new HashSet<int>();

	private Coroutine pointerPressedCoroutine;

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);

		screens = new Dictionary<int, Screen>();
		// The enum's default is FadingDown, which FadeDown would treat as already fading and skip,
		// so the state is set to Up first to make the instant fade to black take effect.
		CurrentFadeState = FadeState.Up;
		FadeDown(0f);
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void Update()
	{
		// Any state other than Up, including fully Down, suspends every screen update.
		if (IsFading())
		{
			return;
		}

		foreach (KeyValuePair<int, Screen> entry in screens)
		{
			Screen screen = entry.Value;
			if (screen.Enabled
				&& screen.IsLoaded)
			{
				screen.ScreenUpdate();
			}
		}
	}


	public bool IsFading()
	{
		return CurrentFadeState != FadeState.Up;
	}

	public Screen GetScreen(int screenNameHash)
	{
		Screen screen = null;
		screens.TryGetValue(screenNameHash, out screen);
		return screen;
	}

	public void LoadScreen(Type screenType, string screenName, Action<Screen> screenLoaded)
	{
		StartCoroutine(LoadScreenCoroutine(screenType, screenName, screenLoaded));
	}

	private IEnumerator LoadScreenCoroutine(Type screenType, string screenName, Action<Screen> screenLoaded)
	{
		// The duplicate check runs before the asynchronous load; a name still loading counts as
		// already there, so two overlapping requests for one name cannot both get past it.
		int screenNameHash = screenName.ToHash(true);
		
		if (screens.ContainsKey(screenNameHash) || !loadingScreens.Add(screenNameHash))
		{
			Debug.Log($"Screen with name {screenName} already exists.");
			yield break;
		}

		System.String screenTypeName = screenType.ToString();
		// The type's string form is used as both the folder name and the asset name.
		ResourceRequest loadRequest = Resources.LoadAsync($"Screens/{screenTypeName}/{screenTypeName}");
		yield return loadRequest;

		Screen screen = CreateScreen(screenName, screenNameHash, loadRequest.asset as GameObject);
		// The name leaves the loading set only after the instance is registered in screens, so the
		// duplicate check keeps covering it.
		loadingScreens.Remove(screenNameHash);
		// The callback waits until the screen reports IsLoaded, which may be several frames after
		// ScreenAwake.
		while (!screen.IsLoaded)
		{
			yield return null;
		}

		screenLoaded?.Invoke(screen);
	}

	private Screen CreateScreen(string screenName, int screenNameHash, GameObject screenPrefab)
	{
		RectTransform prefabRect = screenPrefab.transform as RectTransform;

		GameObject screenGameObject = Instantiate(screenPrefab);
		RectTransform screenRect = screenGameObject.transform as RectTransform;
		screenGameObject.name = screenName;

		// SetParent keeps the world position by default, so the prefab's anchored position,
		// offsets and scale are copied back to restore its layout under the canvas.
		screenRect.SetParent(ScreenCanvas.transform);
		screenRect.anchoredPosition3D = prefabRect.anchoredPosition3D;
		screenRect.offsetMin = prefabRect.offsetMin;
		screenRect.offsetMax = prefabRect.offsetMax;
		screenRect.localScale = prefabRect.localScale;

		Screen screen = screenGameObject.GetComponent<Screen>();
		screen.NameHash = screenNameHash;

		screens[screenNameHash] = screen;
		UpdateSortOrder();

		screen.ScreenAwake();

		return screen;
	}

	private void UpdateSortOrder()
	{
		Screen[] screenArray = new Screen[screens.Count];
		screens.Values.CopyTo(screenArray, 0);
		// Array.Sort uses Screen's own comparison; each screen's sorted position becomes its
		// sibling index, and later siblings draw on top on a UI canvas.
		Array.Sort(screenArray);

		for (int i = 0; i < screenArray.Length; i++)
		{
			screenArray[i].transform.SetSiblingIndex(i);
		}
	}

	public void UnloadScreen(Screen screen)
	{
		if (screen == null)
		{
			return;
		}

		screens.Remove(screen.NameHash);
		Destroy(screen.gameObject);
	}

	public Coroutine FadeUp(float fadeTime = DefaultFadeTime)
	{
		// Returns null when already up or fading up, or for a zero time, so a caller yielding the
		// result simply resumes next frame.
		if (CurrentFadeState == FadeState.Up || CurrentFadeState == FadeState.FadingUp)
		{
			return null;
		}

		if (fadeTime == 0f)
		{
			CurrentFadeState = FadeState.Up;
			FadeSprite.color = Color.clear;
			FadeSprite.enabled = false;

			return null;
		}

		FadeSprite.enabled = true;
		CurrentFadeState = FadeState.FadingUp;
		// Runs on unscaled time, so it completes even while Time.timeScale is zero; the sprite is
		// disabled only once it is fully clear.
		return TransitionManager.StartTransitionUnscaled((color) =>
		{
			FadeSprite.color = (Color)color;
		}, new object[] { Color.black, Color.clear }, fadeTime, TransitionManager.TransitionSmooth, 1, 0f, () =>
		{
			CurrentFadeState = FadeState.Up;
			FadeSprite.enabled = false;
		});
	}

	public Coroutine FadeDown(float fadeTime = DefaultFadeTime)
	{
		if (CurrentFadeState == FadeState.Down || CurrentFadeState == FadeState.FadingDown)
		{
			return null;
		}

		// The sprite stays enabled after fading down so the black keeps covering the canvas.
		FadeSprite.enabled = true;
		if (fadeTime == 0f)
		{
			CurrentFadeState = FadeState.Down;
			FadeSprite.color = Color.black;
			return null;
		}
		else
		{
			CurrentFadeState = FadeState.FadingDown;
			return TransitionManager.StartTransitionUnscaled((color) =>
			{
				FadeSprite.color = (Color)color;
			}, new object[] { Color.clear, Color.black }, fadeTime, TransitionManager.TransitionSmooth, 1, 0f, () =>
			{
				CurrentFadeState = FadeState.Down;
			});
		}
	}

	public void OnPointerDown()
	{
		PointerDown = true;
		pointerPressedCoroutine = StartCoroutine(PointerPressedCoroutine());
	}

	/// <summary>
	/// StartCoroutine runs this up to its first yield at once, so PointerPressed is true in the
	/// frame of the press and false from the next frame.
	/// </summary>
	private IEnumerator PointerPressedCoroutine()
	{
		PointerPressed = true;
		yield return null;
		PointerPressed = false;
		pointerPressedCoroutine = null;
	}

	public void OnPointerUp()
	{
		PointerDown = false;
		// A release within the press frame stops the pending coroutine and clears the press flag
		// immediately.
		if (pointerPressedCoroutine != null)
		{
			StopCoroutine(pointerPressedCoroutine);
			pointerPressedCoroutine = null;
			PointerPressed = false;
		}
	}

	public void ButtonLoadingScreeBuyTickets_OnClick()
	{
	}

	public Coroutine ShowLoadScreen(LoadingScreen.Type type)
	{
		return StartCoroutine(ShowLoadScreenCoroutine(type));
	}

	private IEnumerator ShowLoadScreenCoroutine(LoadingScreen.Type type)
	{
		LoadingScreen.Show(type);
		yield return FadeUp(ScreenManager.DefaultFadeTime);
	}

	public Coroutine HideLoadScreen()
	{
		return StartCoroutine(HideLoadScreenCoroutine());
	}

	private IEnumerator HideLoadScreenCoroutine()
	{
		LoadingScreen.LoadComplete();

		while (!LoadingScreen.CanHide)
		{
			yield return null;
		}

		// The fade back to black completes before Hide, so the loading screen is removed while
		// covered.
		yield return FadeDown(ScreenManager.DefaultFadeTime);

		LoadingScreen.Hide();
	}
}
