/*
 * Game zone that sorts ascending by its priority field and announces each firing through an event
 * carrying itself.
 */
using System;
using UnityEngine;

public class ArrowGameZone : GameZone, IComparable<ArrowGameZone>
{
    public int priority;

    public event Action<ArrowGameZone> OnFireEvent;

    public override void FireEvent()
    {
        base.FireEvent();
        if (OnFireEvent != null)
        {
            OnFireEvent(this);
        }
    }

    public int CompareTo(ArrowGameZone other)
    {
        return this.priority - other.priority;
    }
}
