/*
 * Relays animation events to C# events: each public method is meant to be called by name from an
 * animation, and it raises its matching event only when something has subscribed. FootStep also
 * passes the event's string argument on to its subscribers.
 */
using UnityEngine;
using System;

public class BatsmanAnimationEvents : MonoBehaviour {
    // Public Events

    public event Action StrokeCompleteEvent;
    public event Action IdleEnterEvent;
    public event Action WalkInFinishedEvent;
    public event Action<string> FootStepEvent;

    // --------------------------------------------

    public void StrokeComplete()
    {
        if (StrokeCompleteEvent != null)
        {
            StrokeCompleteEvent();
        }
    }
    public void IdleEnter()
    {
        if (IdleEnterEvent != null)
        {
            IdleEnterEvent();
        }
    }
    public void WalkInFinished()
    {
        if (WalkInFinishedEvent != null)
        {
            WalkInFinishedEvent();
        }
    }

    public void FootStep(string type)
    {
        if (FootStepEvent != null)
        {
            FootStepEvent(type);
        }
    }
}
