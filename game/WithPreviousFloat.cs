/*
 * Holds a float's previous and current values, both seeded from one value, for interpolation and
 * range tests between them.
 */
using UnityEngine;

internal class WithPreviousFloat : WithPrevious<float>
{
	public WithPreviousFloat(float value)
	{
		curr = (prev = value);
	}

	public float Lerp(float v)
	{
		return Mathf.Lerp(prev, curr, v);
	}

	public bool Inside(float value)
	{
		if (curr > prev)
		{
			return value >= prev && value <= curr;
		}
		return value >= curr && value <= prev;
	}

	public float Percent(float value)
	{
		if (curr == prev)
		{
			return 0f;
		}
		if (curr > prev)
		{
			// Measured from curr, not prev: prev 0, curr 10, value 2 gives 0.8.
			return (curr - value) / (curr - prev);
		}
		return (prev - value) / (prev - curr);
	}
}
