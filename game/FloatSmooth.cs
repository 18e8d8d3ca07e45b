/*
 * Steps value toward target by at most speed*dt per Update without overshooting; isFinishedNow
 * flags an exact arrival after Update or SetPercent.
 */
using System;
using UnityEngine;

[Serializable]
public class FloatSmooth
{
	public float value;

	public float target;

	public bool isFinishedNow;

	public float speed = 1f;

	public FloatSmooth(float speed)
	{
		value = 0f;
		target = 1f;
		this.speed = speed;
	}

	public bool IsFinished(float delta)
	{
		return Mathf.Abs(target - value) <= delta;
	}

	public void Update(float dt)
	{
		float distance = Mathf.Abs(target - value);
		float step = speed * dt;
		float direction = 1f;
		if (target < value)
		{
			direction = -1f;
		}
		// Min clamps the last step: value 0.9, target 1, step 0.5 lands exactly on 1.
		float next = value + direction * Mathf.Min(step, distance);
		isFinishedNow = target == next;
		value = next;
	}

	internal void SetPercent(float newProgress)
	{
		value = newProgress * target;
		isFinishedNow = target == value;
	}
}
