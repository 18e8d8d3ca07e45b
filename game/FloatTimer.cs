/*
 * Moves a value between start and finish at a signed speed and clamps it to that range. Completion
 * is judged at the bound the speed heads toward. Update advances the value by dt times speed,
 * while the Set methods change speed, finish or position directly.
 */
using System;
using UnityEngine;

[Serializable]
public class FloatTimer
{
    public FloatTimer(float finish)
        : this(0, finish)
    { }

    float value;

    public FloatTimer(float start, float finish)
    {
        speed = 1;
        value = start;
        this.start = start;
        this.finish = finish;
		
		
    }

    float speed;
    float start;
    float finish;

    public bool isFinished()
    {
        // Exact equality works here because Update and SetPercent clamp the value exactly onto a
        // bound.
        if (speed > 0)
            return value == finish;
        else if (speed < 0)
            return value == start;
        else
            return value == finish || value == start;
    }

    public bool isFinished(float delta, bool finishAtZeroSpeed = false)
    {
        // This is a tolerance check: value 9.95 with finish 10 and delta 0.1 counts as finished
        // while speed is positive. At zero speed, either bound counts only when finishAtZeroSpeed
        // is set.
        bool fromFinish = Mathf.Abs(value - finish) <= Mathf.Abs(delta);
        bool fromStart = Mathf.Abs(value - start) <= Mathf.Abs(delta);
        if (speed > 0)
            return fromFinish;
        else if (speed < 0)
            return fromStart;
        else
            return finishAtZeroSpeed && (fromFinish || fromStart);

    }

    public bool atStart()
    {
        return value == start;
    }

    public bool atFinish()
    {
        return value == finish;
    }

    public void Finish()
    {
        value = finish;
    }

    public float Percent
    {
        // For example, start 2, finish 6 and value 3 give 0.25. Equal start and finish divide by
        // zero.
        get { return (value - start) / (finish - start); }
    }

    public float Value
    {
        get { return value; }
    }

    public float Delta
    {
        get { return finish - start; }
    }

    public void Update(float dt)
    {
        // Clamping assumes start ≤ finish; a negative speed runs the value back toward start.
        value = Mathf.Clamp(value + dt * speed, start, finish);
    }

    internal void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    internal void SetFinish(float finish)
    {
        this.finish = finish;
    }

    internal void SetPercent(float p)
    {
        value = Mathf.Clamp(start + (finish - start) * p, start, finish);
    }

    public void Restart()
    {
        value = start;
    }
}
