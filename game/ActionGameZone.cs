/*
 * Game zone that runs the base fire or reset logic first and then raises an event carrying itself,
 * so listeners such as save zones can react.
 */
using System;
using UnityEngine;

public class ActionGameZone : GameZone
{
    public event Action<ActionGameZone> OnFireEvent, OnResetEvent;

    public override void FireEvent()
    {
        base.FireEvent();
        if (OnFireEvent != null)
        {
            OnFireEvent(this);
        }
    }

    protected override void ResetState()
    {
        base.ResetState();
        if (OnResetEvent != null)
        {
            OnResetEvent(this);
        }
    }
}
