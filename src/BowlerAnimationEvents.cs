/*
 * Relays animation events from the bowler's animator to C# events. Each method raises its matching
 * event only if it has a subscriber, so an event that fires with nothing listening does nothing.
 * The names cover the run-in, the delivery, the release, and the fielding and throwing actions.
 * FootStep forwards its string argument unchanged.
 */
using UnityEngine;
using System;

public class BowlerAnimationEvents : MonoBehaviour {
    // This class is attached to the prefab Bowler so the functions can be
    // called from the state machine in the animator view

    // Public Events

    public event Action RunInCompleteEvent;
    public event Action BowlCompleteEvent;
    public event Action BallCaughtEvent;
    public event Action BallFieldedEvent;
    public event Action ReleaseBallEvent;
    public event Action BowlEvent;
    public event Action ThrowBallEvent;
    public event Action<string> FootStepEvent;

    // --------------------------------------------

    public void RunInComplete()
    {
        // The null check skips raising the event when there are no subscribers, because invoking a
        // null delegate would throw.
        if (RunInCompleteEvent != null)
        {
            RunInCompleteEvent();
        }
    }
    public void BowlComplete()
    {
        if (BowlCompleteEvent != null)
        {
            BowlCompleteEvent();
        }
    }
    public void BallCaught()
    {
        if (BallCaughtEvent != null)
        {
            BallCaughtEvent();
        }
    }
    public void BallFielded()
    {
        if (BallFieldedEvent != null)
        {
            BallFieldedEvent();
        }
    }
    public void ReleaseBall()
    {
        if (ReleaseBallEvent != null)
        {
            ReleaseBallEvent();
        }
    }
    public void Bowl()
    {
        if (BowlEvent != null)
        {
            BowlEvent();
        }
    }
    public void ThrowBall()
    {
        if (ThrowBallEvent != null)
        {
            ThrowBallEvent();
        }
    }

    public void FootStep(string type)
    {
        // The type string comes straight from the animation event, and subscribers receive it as
        // it is.
        if (FootStepEvent != null)
        {
            FootStepEvent(type);
        }
    }
}
