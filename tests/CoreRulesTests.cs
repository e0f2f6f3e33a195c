/*
 * Unit tests, run by xUnit, for the game's core helpers. StateMachine and Wrap are called
 * directly. The other tests call TestGame.Setup first, build any manager they need on a new
 * GameObject, and then move simulated time forward with TestGame.Run, so coroutines, transitions
 * and scene loading advance frame by frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreRulesTests
{
    [Fact]
    public void StateMachineExitsThenEntersAndSkipsSelfOnlyWhenAsked()
    {
        var log = new List<string>();
        State a = null;
        a = new State(m => log.Add("enter a " + (m.CurrentState == a)), null, m => log.Add("exit a"));
        var b = new State(m => log.Add("enter b"), m => log.Add("update b"), null);
        var machine = new StateMachine(a);

        machine.ChangeState(a, false);
        machine.ChangeState(a);
        machine.ChangeState(b);
        machine.Update();

        // For this log, each enter callback must already see CurrentState set to the state being
        // entered, and the old state's exit must run before the new state's enter.
        Assert.Equal(new[] { "enter a True", "exit a", "enter a True", "exit a", "enter b", "update b" }, log);
    }

    private class Runner : MonoBehaviour
    {
    }

    [Fact]
    public void WaitForJobsEndsWhenAllAreDoneAndCallsEachCallbackOnce()
    {
        TestGame.Setup();
        bool first = false, second = false;
        int callbacks = 0;
        var jobs = new List<Job> { new Job(() => first, () => callbacks++), new Job(() => second, () => callbacks++) };
        Coroutine wait = new GameObject("Runner").AddComponent<Runner>().StartCoroutine(Job.WaitForJobs(jobs));

        first = true;
        TestGame.Run(0.2f);
        // With only the first job done, both jobs are still in the list, so WaitForJobs does not
        // drop a job the moment it finishes.
        Assert.Equal(2, jobs.Count);
        second = true;
        TestGame.Run(0.1f);

        Assert.Equal(2, callbacks);
        Assert.Empty(jobs);
    }

    [Fact]
    public void WrapBringsAValueBelowANonZeroMinIntoTheRange()
    {
        // The upper bound is exclusive and the width is max minus min: -1 in [0, 5) gives 4, 0 in
        // [1, 4) gives 0 + 3 = 3, and -1 in [1, 4) gives 2.
        Assert.Equal((4, 3, 2), ((-1).Wrap(0, 5), 0.Wrap(1, 4), (-1).Wrap(1, 4)));
        Assert.Equal((4.5f, 3.5f), ((-0.5f).Wrap(0f, 5f), 0.5f.Wrap(1f, 4f)));
    }

    [Fact]
    public void AnUnscaledTransitionWithADelayStillRunsWhileTimeIsStopped()
    {
        TestGame.Setup();
        new GameObject("TransitionManager").AddComponent<TransitionManager>();
        Time.timeScale = 0f;
        float value = 0f;

        TransitionManager.StartTransitionUnscaled(v => value = (float)v, new object[] { 0f, 1f }, 0.2f, TransitionManager.TransitionLinear, 1, 0.5f);
        // One second of frames outlasts the 0.2 and 0.5 seconds passed in, so the value reaches
        // its end point 1 even though timeScale is 0.
        TestGame.Run(1f);

        Assert.Equal(1f, value);
    }

    private class SceneWithPostLoadWork : Scene
    {
        public bool Ready;
        public bool PostLoadWorkDone;

        protected override void Load()
        {
            LoadJobs.Add(new Job(() => Ready));
        }

        protected override void LoadJobsComplete()
        {
            PostLoadWorkDone = true;
        }
    }

    [Fact]
    public void ASceneRunsItsPostLoadWorkOnceItsLoadJobsAreDoneBeforeItIsLoaded()
    {
        TestGame.Setup();
        new GameObject("SceneManager").AddComponent<SceneManager>();
        var scene = new GameObject("Scene").AddComponent<SceneWithPostLoadWork>();

        scene.SceneAwake();
        TestGame.Run(0.2f);
        // The load job is not done while Ready is false, so the post-load hook must not have run
        // yet.
        Assert.False(scene.PostLoadWorkDone);
        scene.Ready = true;
        TestGame.Run(0.2f);

        Assert.True(scene.PostLoadWorkDone);
        Assert.True(scene.IsLoaded);
    }
}
