/*
 * Boots the game from its first scene and stays alive for the whole session. Awake registers the
 * singleton and starts a coroutine. The coroutine instantiates each manager prefab, sends any
 * queued profile messages, loads data tables, audio and two atlases, shows the menu background,
 * waits three frames and loads the structure scene. OnDestroy removes the managers again.
 * FadeDownMusicTrack fades the inspector music to silence and then hands it back to the audio
 * manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    // inspector proprs
    public AudioSource musicTrack;

    private GameObject[] managerObjects;
    /// <summary>
    /// Resource paths are instantiated in array order. The calls after the loop read each manager's
    /// static Instance, which, as ProfileManager and NetworkManager show, is set in Awake during
    /// Instantiate.
    /// </summary>
    private string[] managers = new string[]
    {
        "Managers/TransitionManager",
        "Managers/SceneManager",
        "Managers/ScreenManager",
        "Managers/ProfileManager",
        "Managers/PlayerDatabase",
        "Managers/TournamentDatabase",
        "Managers/AtlasManager",
        "Managers/AudioManager",        
        "Managers/NetworkManager"
    };
    
    void Awake()
    {
        // global singleton
        Instance = this;

        DontDestroyOnLoad(gameObject);

        StartCoroutine(AwakeCoroutine());
    }

    private IEnumerator AwakeCoroutine()
    {
        Application.targetFrameRate = 30;
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // create global manager objects
        int managerCount = managers.Length;
        managerObjects = new GameObject[managerCount];
        for (int i = 0; i < managerCount; i++)
        {
            GameObject managerPrefab = Resources.Load<GameObject>(managers[i]);
            GameObject managerObject = Instantiate(managerPrefab);
            // Instantiate appends "(Clone)" to the name, so the prefab name is restored.
            managerObject.name = managerPrefab.name;
            managerObjects[i] = managerObject;
        }

        ProfileManager profileManager = ProfileManager.Instance;
        Profile profile = profileManager.Profile;
        // Every prefab exists by this point, so NetworkManager, last in the list, is ready when
        // queued messages go out.
        profile.TrySendMessages();

        PlayerDatabase playerDatabase = PlayerDatabase.Instance;
        playerDatabase.LoadTable("players");

        TournamentDatabase tournamentDatabase = TournamentDatabase.Instance;
        tournamentDatabase.LoadTable("tournament_official");
		
        AudioManager audioManager = AudioManager.Instance;
        audioManager.Initialise(30);
        audioManager.LoadClipGroup("Global");

        // atlases
        AtlasManager atlasManager = AtlasManager.Instance;
        // Each atlas load is awaited in turn before the background is shown.
        yield return atlasManager.LoadAtlas("AtlasTeamLogos", null);
        yield return atlasManager.LoadAtlas("AtlasLeagueLogos", null);

        // UI background
        ScreenManager screenManager = ScreenManager.Instance;
        ScreenBackground screenBackground = screenManager.ScreenBackground;
        screenBackground.Initialise();
        screenBackground.Enable();

        TriangulationData[][][] triangulationData = BatsmanStrokeTriangulationData.TriangulationData;

        // Three frames pass before the scene is requested.
        yield return null;
        yield return null;
        yield return null;

        SceneManager sceneManager = SceneManager.Instance;
        sceneManager.LoadScene("SceneStructure", 0.25f, null, LoadingScreen.Type.Normal);        
    }
    
	void OnDestroy()
	{
        for (int i = 0; i < managerObjects.Length; i++)
        {
            Destroy(managerObjects[i]);
        }

        managerObjects = null;

        Instance = null;
	}

    /// <summary>
    /// Runs as the fade's finishing callback. It clears musicTrack, so a later fade finds nothing
    /// to do.
    /// </summary>
    private void ReleaseMusicTrack()
    {
        AudioManager audioManager = AudioManager.Instance;
        if (audioManager != null && musicTrack != null)
        {
            audioManager.ReleaseSound(musicTrack);
            musicTrack = null;
        }
    }

    public void FadeDownMusicTrack()
    {
        TransitionManager transitionManager = TransitionManager.Instance;
        // The transition manager, the audio manager and the track must all exist; otherwise no
        // fade starts.
        if (transitionManager == null) return;

        AudioManager audioManager = AudioManager.Instance;
        if (audioManager == null) return;

        if (musicTrack == null) return;

        // fade down music
        TransitionManager.StartTransition(
            delegate (object volume)
            {
                musicTrack.volume = (float)volume;
            },
            new object[] { musicTrack.volume, 0.0f },
            1.0f,
            TransitionManager.TransitionLinear,
            1,
            0.0f,
            ReleaseMusicTrack
        );
    }
}
