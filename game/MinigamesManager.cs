using System.Collections.Generic;

/**
This is a singleton that keeps track of which minigame was the last one selected
*/
public static class MinigamesManager
{
	public enum EQuitSetting { MinigameSpread, NextLocation };
	
	/**
		Which minigame was the last one selected
	*/
	public static int LastMinigameLoadedIndex { get ; set; }	
	
	static Dictionary<int, EQuitSetting> minigamesQuitSetting;
	
	/// <summary>
	/// Seeds one entry per tier from 0 to DataScript.Tiers.Count - 1, all MinigameSpread; tiers
	/// outside that range never get an entry.
	/// </summary>
	static MinigamesManager()
	{
		minigamesQuitSetting = new Dictionary<int, EQuitSetting>();
		int howManyTiers = DataScript.Tiers.Count;
		for(int a = 0; a<howManyTiers; a++){
			minigamesQuitSetting.Add(a,EQuitSetting.MinigameSpread);
		}
	}
	
	/**
		Sets the quit safety value for a given tier
	*/
	public static void SetQuitSetting(int tier, EQuitSetting quitSetting)
	{
		// Unknown tiers are ignored rather than added.
		if (!minigamesQuitSetting.ContainsKey(tier)) { return; }

		minigamesQuitSetting[tier] = quitSetting;
	}
	
	/**
		Gets the quit safety value for a given tier
	*/
	public static EQuitSetting GetQuitSetting(int tier)
	{
		// Unknown tiers fall back to the same default the table is seeded with.
		if (!minigamesQuitSetting.ContainsKey(tier)) { return EQuitSetting.MinigameSpread; }
		else {
			return minigamesQuitSetting[tier];
		}
	}
}
