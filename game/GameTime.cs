using UnityEngine;

internal class GameTime: MonoBehaviour
{
	// 1. Singleton.
	private static GameTime instance;
	
	// 2. Quick access to our playtime.
	private static float gameTime;

	public static bool isPaused { get; private set; }

	private static float nonPauseTimeScale = 1.0f;
	
	/// <summary>
	/// Accumulated playtime; it grows only in Update, by DeltaTime, so it stays unchanged while
	/// paused.
	/// </summary>
	public static float time
	{
		get
		{
			return gameTime;
		}
		
		private set
		{
			gameTime = value;
		}
	}

	/// <summary>
	/// Pausing sets Time.timeScale to 0, and resuming restores the last value given to
	/// SetTimeScale.
	/// </summary>
	internal static void Pause(bool pause)
	{
		isPaused = pause;
		Time.timeScale = isPaused ? 0 : nonPauseTimeScale;
	}

	internal static float TimeScale { get { return isPaused ? 0 : nonPauseTimeScale; } }
	/// <summary>
	/// Returns 0 while paused, otherwise the frame's unscaled delta scaled by the non-pause scale.
	/// </summary>
	internal static float DeltaTime { get { return isPaused ? 0 : Time.unscaledDeltaTime * nonPauseTimeScale; } }

	// 3. Creates an instance if none exists.
	public static void Create()
	{
		// 3.1. Checks, whether an instance exists.
		if(instance == null)
		{
			// 3.2. Search the scene for an instance.
			GameTime anInstance = FindObjectOfType<GameTime>();

			// 3.3. Check, whether we weren't able to find an instance.
			if(anInstance == null)
			{
				// 4. Create a new object.
				GameObject aContainer = new GameObject(typeof(GameTime).Name, new [] { typeof(GameTime) });
			
				// 5. Set the instance.
				instance = aContainer.GetComponent<GameTime>();
		
				// 6. Do not destroy it when changing game scenes.
				DontDestroyOnLoad(aContainer);
			}
			else
			{
				instance = anInstance;
			}
		}
	}
	
	// 7. Reset setup.
	private void Awake()
	{
		// 7.1. Checks, whether we are holding GameTime instance.
		if(instance == this)
		{
			// 7.2. Clear play time.
			time = 0;
        }
		// 7.3. Checks, whether we do not have GameTime instance present at the time.
		else if(instance == null)
		{
			// 7.4. Set the instance.
			instance = this;
		}
		else
		{
			// 7.5. Our instance is already there, delete this wonderful accidental instance.
			Destroy (gameObject);
		}
	}
	
	/**
		Update playtime over all game sessions.
	*/
	private void Update()
	{
		// 9. Update playtime.
		time += DeltaTime;
	}

	/**
	for easier pasuing/resuming effects of any pause-menus, etc. 
	**/
	public static void SetTimeScale (float timeScale){
		// DeltaTime and TimeScale use the new value at once, but Time.timeScale only picks it up
		// at the next Pause call.
		nonPauseTimeScale = timeScale;
	}
}
