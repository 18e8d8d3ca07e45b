using UnityEngine;

/// <summary>
/// Persistent clock of real time: how much real time passed since the last frame, for what must keep
/// moving while the game's time scale is 0 (pause, slow motion).
/// </summary>
public class TimeManager : MonoBehaviour
{
	public static TimeManager Instance { get; private set; }

	float lastRealTime;
	float deltaRealTime;
	int frame = -1;

	/// <summary>
	/// The real seconds between the previous frame and this one, the same for every caller in a frame.
	/// </summary>
	public float DeltaRealTime
	{
		get
		{
			Measure();
			return deltaRealTime;
		}
	}

	void Awake()
	{
		if (Instance)
		{
			Destroy(this);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this);
		lastRealTime = Time.realtimeSinceStartup;
		frame = Time.frameCount;
	}

	void Update()
	{
		Measure();
	}

	void Measure()
	{
		if (frame == Time.frameCount)
		{
			return;
		}
		frame = Time.frameCount;
		float now = Time.realtimeSinceStartup;
		deltaRealTime = now - lastRealTime;
		lastRealTime = now;
	}
}
