/*
 * Holds a level result of score, time and a one-hit flag, reads it from JSON and writes it back
 * through MiniJSON, and counts stars from score thresholds.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class ScoreStatus
{
	public int score;
	public int time;
	public bool passedInOneHit;
	
	public ScoreStatus (int score, int time, bool oneHit)
	{
		this.score = score;
		this.time = time;
		this.passedInOneHit = oneHit;
	}
	
	public ScoreStatus (string json)
	{
		score = 0;
		// Empty or null JSON leaves these defaults, and the time key is optional, so time stays
		// int.MaxValue when absent.
		time = int.MaxValue;
		passedInOneHit = false;
		
		if (string.IsNullOrEmpty (json)) return;
		
		Hashtable table = MiniJSON.jsonDecode (json) as Hashtable;
		score = Mathf.Max (int.Parse (table ["score"].ToString ()), 0);
		if (table.ContainsKey ("bestScoreOnLevel"))
		{
			// The kept score is the larger of score and bestScoreOnLevel, each floored at 0.
			score = Mathf.Max (score, Mathf.Clamp (int.Parse (table ["bestScoreOnLevel"].ToString ()), 0, int.MaxValue));
		}
		if (table.ContainsKey ("time"))
		{
			time = Mathf.Clamp (int.Parse (table ["time"].ToString ()), 0, int.MaxValue);
		}
		if (table.ContainsKey ("passedInOneHit"))
		{
			// Reads back the True or False text written by ToJSON; on a parse failure TryParse
			// sets passedInOneHit to false.
			bool.TryParse (table ["passedInOneHit"].ToString (), out passedInOneHit);
		}
	}
	
	public string ToJSON ()
	{
		Hashtable resultTable = new Hashtable ();
		resultTable ["score"] = score.ToString (CultureInfo.InvariantCulture);
		resultTable ["time"] = time.ToString (CultureInfo.InvariantCulture);
		resultTable ["passedInOneHit"] = passedInOneHit.ToString(); 
		
		return MiniJSON.jsonEncode (resultTable);
	}

	internal int Stars (int[] pointsForStars)
	{
		int newStars = 0;
		// Stops at the first threshold the score misses, so thresholds {100, 200, 300} with score
		// 250 give 2.
		while (pointsForStars.Length > newStars)
		{
			if (score < pointsForStars [newStars]) break;
			++newStars;
		}
		return newStars;
	}
}
