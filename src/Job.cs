/*
 * Wraps a completion predicate with an optional callback, and gives coroutine iterators that yield
 * each frame until one job or a list of jobs is finished. IsFinished runs the callback every time
 * the predicate returns true, so repeated calls repeat it. WaitForJobs sets finished entries to
 * null so each job's callback runs once there, counts nulls as finished, and clears the caller's
 * list at the end. The job count is read once, so jobs added to the list while waiting are not
 * checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Job
{
    private Func<bool> completeCondition;
    private Action completeCallback;

    public Job(Func<bool> completeCondition, Action completeCallback = null)
    {
        this.completeCondition = completeCondition;
        this.completeCallback = completeCallback;
    }

    public static IEnumerator WaitForJob(Job job)
    {
        while (true)
        {
            if (job == null)
            {
                break;
            }

            if (job.IsFinished())
            {
                break;
            }

            yield return null;
        }
    }

    public static IEnumerator WaitForJobs(List<Job> jobs)
    {
        int jobCount = jobs.Count;
        while (true)
        {
            int completeCount = 0;
            for (int i = 0; i < jobCount; i++)
            {
                Job job = jobs[i];
                if (job == null)
                {
                    completeCount += 1;
                    continue;
                }

                if (job.IsFinished())
                {
                    jobs[i] = null;
                    completeCount += 1;
                }
            }

            if (completeCount == jobCount)
            {
                break;
            }

            yield return null;
        }

        jobs.Clear();
    }

    public bool IsFinished()
    {
        bool isFinished = completeCondition();
        if (isFinished)
        {
            completeCallback?.Invoke();
        }
        return isFinished;
    }
}
