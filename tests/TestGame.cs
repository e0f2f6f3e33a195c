using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host program does, through the engine stand-in's frame entry, in a fresh save folder.
/// </summary>
public static class TestGame
{
    public const float FrameTime = 1f / 30f;

    public static string ResourcesPath
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "Resources", "Datatables")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "Resources");
        }
    }

    public static string NewSaveFolder()
    {
        return Path.Combine(Path.GetTempPath(), "cricket-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>A fresh world with the resources (the shipped ones by default) and this save folder, without starting the game.</summary>
    public static void Setup(string saveFolder = null, string resources = null)
    {
        EngineHost.Setup(resources ?? ResourcesPath, saveFolder ?? NewSaveFolder());
    }

    /// <summary>Creates the start object carrying GameManager and runs until the menu scene is showing.</summary>
    public static void Start(string saveFolder = null, string resources = null)
    {
        Setup(saveFolder, resources);
        new GameObject("GameManager").AddComponent<GameManager>();
        RunUntil(() => SceneManager.Instance && SceneManager.Instance.CurrentScene && SceneManager.Instance.CurrentScene.IsInitialised
            && ScreenManager.Instance.CurrentFadeState == ScreenManager.FadeState.Up, 30f);
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++)
        {
            EngineHost.RunFrame(FrameTime);
        }
    }

    /// <summary>Runs frames until the condition holds, failing after that many seconds of game time.</summary>
    public static void RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0f; !condition(); t += FrameTime)
        {
            Assert.True(t < maxSeconds, "timed out");
            EngineHost.RunFrame(FrameTime);
        }
    }

    public static T Find<T>() where T : Component
    {
        foreach (T found in EngineHost.FindAll<T>())
        {
            return found;
        }
        return null;
    }
}
