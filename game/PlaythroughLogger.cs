/*
 * Records a level attempt as a timeline of shots and ability uses. StartLevel creates the current
 * Playthrough with device, session and scene data; AddShot and AddAbilityUse append to it,
 * DeleteLastShots trims its tail and FinishLevel stores the results. All of these go through
 * static PlaythroughLogger state, do nothing in replay mode, and only log when no playthrough has
 * been started. OnGUI draws an immediate-mode panel with load buttons and the loaded playthroughs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base timeline entry: when (time) and where (pos) an action happened.
/// </summary>
class PlayerAction
{
    public float time;
	public Vector3 pos;
}

/// <summary>
/// A shot, together with the force vector that was applied.
/// </summary>
class PlayerShot:PlayerAction
{
	public Vector3 power;

	public PlayerShot(float time, Vector3 pos, Vector3 power)
	{
	    this.time = time;
		this.pos = pos;
		this.power = power;
	}
}

/// <summary>
/// An ability activation.
/// </summary>
class PlayerAbility:PlayerAction
{
    public EAbility ability;

	public PlayerAbility(float time, Vector3 pos, EAbility ability)
	{
		this.time = time;
		this.pos = pos;
		this.ability = ability;
	}
}

// stat for one level play
class Playthrough
{
	public int appleIdHash;
	public string sid;
	public string deviceId;
	public DateTime playthroughStarted;
	public TimeZone playthroughTimezone;
	public int level;
	public int tier;
	public int score;
	public int stars;
	public float totalTime;
	public int feathersCollected;
	public List<PlayerAction> actions = new List<PlayerAction>();

    /// <summary>
    /// Captures identity and start time at construction; level and tier stay 0, with a warning
    /// logged, when there is no current scene.
    /// </summary>
    internal Playthrough()
	{
		appleIdHash = AppConfig.GET_BUNDLE_ID.GetHashCode();
		sid = ServerInteraction.Server.Sid;
		deviceId = SystemInfo.deviceUniqueIdentifier;
		playthroughStarted = DateTime.Now;
		playthroughTimezone = TimeZone.CurrentTimeZone;
        if (SceneManager.Instance == null)
        {
            Debug.LogWarning("(SceneManager.Instance == null)");
        }
        else if (SceneManager.Instance.CurrentScene == null)
        {
            Debug.LogWarning("(SceneManager.Instance.CurrentScene == null)");
        }
        else if(SceneManager.Instance.CurrentScene != null)
        {
            level = SceneManager.Instance.CurrentScene.levelIndex;
            tier = SceneManager.Instance.CurrentScene.tierIndex;
        }
		
		actions = new List<PlayerAction>();
	}
	
	internal void AddShot(float time,Vector3 pos, Vector3 power)
	{
		actions.Add(new PlayerShot(time, pos, power));
	}

	internal void AddAbility(float time, Vector3 pos, EAbility ability)
	{
		actions.Add(new PlayerAbility(time, pos, ability));
	}
	
	internal void Finalize(int stars, int score, float totalTime, int feathersCollected)
	{
		this.stars = stars;
		this.score = score;
		this.totalTime = totalTime;
		this.feathersCollected = feathersCollected;
	}
	
	internal void DrawGui()
	{
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label(deviceId);
		GUILayout.FlexibleSpace();
		GUILayout.Label(sid);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("t=" + totalTime);
		GUILayout.Label("s=" + score);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	internal string ToJson()
	{
		Hashtable h = new Hashtable();

		return MiniJSON.jsonEncode(h);
	}

	/// <summary>
	/// Removes the last n shots together with every ability entry recorded after the earliest of
	/// them. The loop walks back from the end and counts only shots: with [S1, A1, S2, A2] and n =
	/// 1 it stops at S2 after two steps and removes [S2, A2]. If there are fewer than n shots the
	/// whole list is removed, and n of 0 or less removes nothing.
	/// </summary>
	internal void DeleteLastShots(int n)
	{
		int offset = 0;

		while (n > 0)
		{
			offset++;
			// Walking past the start undoes the last step, so offset never exceeds the count.
			if (actions.Count < offset)
			{
				offset--;
				break;
			}

			int index = actions.Count - offset;

			if (actions[index] is PlayerShot)
			{
				n--;
			}
		}

		actions.RemoveRange(actions.Count - offset, offset);
	}
}

class PlaythroughLogger
{
	private static Playthrough current;
	private static List<Playthrough> loaded;

	public PlaythroughLogger()
	{
	}

	private static bool replayMode = false;

	/// <summary>
	/// Must be called from a Unity OnGUI pass because it uses GUILayout; everything is drawn in a
	/// column 600 pixels wide and as tall as the screen.
	/// </summary>
	public static void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0, 0, 600, Screen.height));

		DrawHeader();
		DrawLoaded();

		GUILayout.EndArea();
	}

	private static void DrawLoaded()
	{
		if (loaded == null)
		{
			return;
		}

		GUILayout.BeginVertical();
		foreach (var playthrough in loaded)
		{
			GUILayout.BeginHorizontal();
			playthrough.DrawGui();
			if (GUILayout.Button("replay"))
			{
				SelectForReplay(playthrough);
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
	}

	private static void DrawHeader()
	{
		GUILayout.BeginHorizontal(GUI.skin.box);
		GUILayout.Label("Load:", GUILayout.ExpandWidth(false));
		if (GUILayout.Button("best"))
		{
			LoadBestScores();
		}
		if (GUILayout.Button("fastest"))
		{
			LoadFastestScores();
		}
		if (GUILayout.Button("my"))
		{
			LoadMyScores();
		}
		GUILayout.EndHorizontal();
	}

	private static void SelectForReplay(Playthrough pt)
	{
	}

	private static void LoadMyScores()
	{
	}

	private static void LoadBestScores()
	{
	}

	private static void LoadFastestScores()
	{
	}

	/// <summary>
	/// Replaces any unfinished playthrough with a new one.
	/// </summary>
	public static void StartLevel()
	{
		if (replayMode)
		{
			return;
		}

		current = new Playthrough();
	}

	public static void AddShot(float time, Vector3 pos, Vector3 power)
	{
		if (replayMode)
		{
			return;
		}
		
		if (CurrentIsNullLeaveLogAnd())
		{
			return;
		}

		current.AddShot(time, pos, power);
	}

    public static void AddAbilityUse(float time, Vector3 pos, EAbility ability)
    {
        if (replayMode)
        {
            return;
        }

        if(CurrentIsNullLeaveLogAnd())
        {
            return;
        }

        current.AddAbility(time, pos, ability);
    }

	/// <summary>
	/// Unlike the other recorders, this does not check replay mode and quietly ignores a missing
	/// playthrough.
	/// </summary>
	internal static void DeleteLastShots(int c)
	{
		if (current != null)
		{
			current.DeleteLastShots(c);
		}
	}

	/// <summary>
	/// Writes the result fields into the current playthrough, which stays current until the next
	/// StartLevel.
	/// </summary>
	public static void FinishLevel(int stars, int score, float totalTime, int feathersCollected)
	{
		if (replayMode)
		{
			return;
		}
		
		if (CurrentIsNullLeaveLogAnd())
		{
			return;
		}

		current.Finalize(stars, score, totalTime, feathersCollected);
	}

	/// <summary>
	/// Logs and returns true when no playthrough has been started, so callers can return early.
	/// </summary>
	static bool CurrentIsNullLeaveLogAnd()
	{
	    if (current == null)
	    {
	        Debug.Log("(current == null)");
	        return true;
	    }
	    return false;
	}
}
