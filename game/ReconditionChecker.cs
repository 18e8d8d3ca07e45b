/*
 * Abstract base for checkers that report a new state; subclasses call InvokeStateUpdate to pass
 * themselves to OnStateUpdate subscribers.
 */
using System;
using UnityEngine;

public abstract class ReconditionChecker : MonoBehaviour
{
    public abstract bool HasNewState();

    protected abstract string KeyCurrent { get; }

    public event Action<ReconditionChecker> OnStateUpdate;

    public int PageIndex { get; set; }

    protected void InvokeStateUpdate()
    {
        if (OnStateUpdate != null)
            OnStateUpdate(this);
    }
}
