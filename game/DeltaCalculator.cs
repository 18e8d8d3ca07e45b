/*
 * Tracks the change between successive values and clamps each change into a min–max range, so one
 * sudden jump gives a bounded delta. The default constructor starts at value 0 with no effective
 * bounds.
 */
using System;

/// <summary>
/// Полезен для сглаживания неожиданных изменений значения в течение покадровой игры
/// </summary>
public class DeltaCalculator
{
    public DeltaCalculator()
    {
        lastDelta = 0f;
    }

    public DeltaCalculator(float value, float minDelta, float maxDelta)
    {
        this.value = value;
        this.maxDelta = maxDelta;
        this.minDelta = minDelta;

        lastDelta = 0f;
    }


    private float value;

    public float lastDelta { get; private set; }

    private float maxDelta = float.MaxValue;
    private float minDelta = float.MinValue;

    public void Update(float newValue)
    {
        float delta = newValue - value;
        value = newValue;
        // For example, with min -1, max 1 and value 0, Update(5) stores value 5 but sets lastDelta
        // to 1.
        lastDelta = Math.Min(maxDelta, Math.Max(minDelta, delta));
    }
}
