/*
 * Keeps a shared list of news entries parsed from JSON stored in PlayerPrefs. Update saves new
 * JSON, rebuilds the list and fires Changed. The static constructor builds the list from
 * previously saved JSON, so the entries are available across restarts.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class News
{
	public const string PLAYERPREFS_NEWS = "news";
	
	public class Entry
	{
		public string date;
		public string link;
		public string story;
		public string title;
	}
	
	public delegate void ChangeHandler();
	public static ChangeHandler Changed;
	
	private static List<Entry> entries;
	
	public static void Update(string json)
	{
		PlayerPrefs.SetString(PLAYERPREFS_NEWS, json);
		RebuildEntries();
		
		if (Changed != null)
			Changed();
	}
	
	private static void RebuildEntries()
	{
		string inputJson = PlayerPrefs.GetString(PLAYERPREFS_NEWS, string.Empty);
		
		// The list is cleared first, so empty or unparsable input leaves Entries empty rather than
		// stale.
		entries.Clear();
		if (string.IsNullOrEmpty(inputJson))
			return;

		Hashtable htInput = MiniJsonExtensions.hashtableFromJson(inputJson);
		ArrayList newsData = htInput != null ? htInput[PLAYERPREFS_NEWS] as ArrayList : null;
		if (newsData == null)
			return;
		
		foreach (Hashtable node in newsData)
		{
			Entry newsEntry = new Entry();
			newsEntry.date = node["date"] as string;
			newsEntry.link = node["link"] as string;
			newsEntry.story = node["story"] as string;
			// Missing or non-string fields become null through the as casts.
			newsEntry.title = node["title"] as string;
			
			entries.Add(newsEntry);
		}
	}
	
	public static List<Entry> Entries{
		get{
			return entries;
		}
	}
	
	static News()
	{
		entries = new List<Entry>();

		RebuildEntries();
	}
}
