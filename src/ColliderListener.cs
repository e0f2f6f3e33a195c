/*
 * Forwards this GameObject's Unity collision and trigger callbacks to delegates that other code
 * assigns, so a separate object can react to contacts here without adding its own component.
 */
using System;
using UnityEngine;

public class ColliderListener : MonoBehaviour
{
    /// <summary>
    /// Each property holds one delegate value: plain assignment replaces any earlier handler, while
    /// += chains several.
    /// </summary>
    public Action<Collision> CollisionEnter {
        get;
        set;
    }
    public Action<Collision> CollisionStay {
        get;
        set;
    }
    public Action<Collision> CollisionExit {
        get;
        set;
    }

    public Action<Collider> TriggerEnter {
        get;
        set;
    }
    public Action<Collider> TriggerStay {
        get;
        set;
    }
    public Action<Collider> TriggerExit {
        get;
        set;
    }

    void OnCollisionEnter(Collision collision)
    {
        // With no handler assigned the callback does nothing; all six methods follow this same
        // pattern.
        if (this.CollisionEnter != null)
        {
            this.CollisionEnter(collision);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (this.CollisionStay != null)
        {
            this.CollisionStay(collision);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (this.CollisionExit != null)
        {
            this.CollisionExit(collision);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (this.TriggerEnter != null)
        {
            this.TriggerEnter(collider);
        }
    }

    void OnTriggerStay(Collider collider)
    {
        if (this.TriggerStay != null)
        {
            this.TriggerStay(collider);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (this.TriggerExit != null)
        {
            this.TriggerExit(collider);
        }
    }
}
