/*
 * Scores one trick: Do returns the score for the current repetition from scoreForCount and adds it
 * to a running total. The constructor loads the table from TrickSaver, with built-in defaults on a
 * first run. SetScoreForCount and the setup GUI save it back whenever they change it.
 */
using UnityEngine;
using System;

[Serializable]
class Trick {
    [SerializeField]
    ETrick trick;
    [SerializeField]
    int count;
    [SerializeField]
    int score;
    [SerializeField]
    int[] scoreForCount = new int[] { 1, 2, 3, 4, 5 };
    [SerializeField]
    bool enable = true;

    public Trick(ETrick t) {
        this.trick = t;
        Reset();
        LoadFromPrefs();
    }

    private void LoadFromPrefs() {
        string keyPrefix = "ETrick" + Enum.GetName(typeof(ETrick), trick);
        string key = keyPrefix + "Count";
        // On a first run some tricks get their own defaults and the rest keep 1 to 5; nothing is
        // written until the table changes.
        if(!TrickSaver.HasKey(key)) {
            Debug.LogWarning("New trick " + keyPrefix);
            switch(trick) {
                case ETrick.ColllectionItem:
                    scoreForCount = new int[] { 1000 };
                    break;
                case ETrick.RedFeather:
                    scoreForCount = new int[] { 200 };
                    break;
                case ETrick.SpareHit:
                    scoreForCount = new int[] { 1000, 1200, 1500, 2000 };
                    break;
                case ETrick.MoveIt:
                    scoreForCount = new int[] { 500 };
                    break;
            }
            return;
        }
        // The length comes from the Count key, then each entry from a key with a two-digit suffix,
        // so index 3 of SpareHit reads ETrickSpareHit03. A missing entry reads as 0, the new
        // array's default.
        scoreForCount = new int[TrickSaver.Read(key, scoreForCount.Length)];
        for(int i = 0; i < scoreForCount.Length; i++) {
            string s = string.Format("{0:00}", i);
            scoreForCount[i] = TrickSaver.Read(keyPrefix + s, scoreForCount[i]);
        }
    }

    private void SaveToPrefs() {
        string keyPrefix = "ETrick" + Enum.GetName(typeof(ETrick), trick);
        string key = keyPrefix + "Count";
        TrickSaver.Write(key, scoreForCount.Length);
        for(int i = 0; i < scoreForCount.Length; i++) {
            string s = string.Format("{0:00}", i);
            TrickSaver.Write(keyPrefix + s, scoreForCount[i]);
        }
    }

    public void Reset() {
        count = 0;
        score = 0;
    }

    public int Do() {
        if(!enable) return 0;
        // Repetitions past the table reuse its last entry: with {1000, 1200, 1500, 2000} the fifth
        // and later calls each return 2000.
        int baseScore = scoreForCount[Math.Min(count, scoreForCount.Length - 1)];
        score += baseScore;
        ++count;
        return baseScore;
    }

    public void SetScoreForCount(params int[] score) {
        this.scoreForCount = score;
        SaveToPrefs();
    }

    internal int Score() {
        return score;
    }

    /// <summary>
    /// An immediate-mode row drawn every frame. An edited field is saved only when it parses as an
    /// integer; otherwise the next frame shows the stored value again.
    /// </summary>
    internal void drawGuiSetup() {
        GUILayout.BeginHorizontal();
        enable = GUILayout.Toggle(enable, Enum.GetName(typeof(ETrick), trick));
        bool removeOne = GUILayout.Button("-", GUILayout.Width(30));
        bool addOne = GUILayout.Button("+", GUILayout.Width(30));
        for(int i = 0; i < scoreForCount.Length; i++) {
            string oldScore = scoreForCount[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
            string newScore = GUILayout.TextField(oldScore, GUILayout.MinWidth(50));
            int val;
            if(string.CompareOrdinal(oldScore, newScore) != 0 && int.TryParse(newScore, out val)) {
                scoreForCount[i] = val;
                SaveToPrefs();
            }
        }
        // Button clicks are applied after the loop. Removal keeps at least one entry, and addition
        // repeats the last value.
        if(removeOne && scoreForCount.Length > 1) {
            int[] arr = new int[scoreForCount.Length - 1];
            Array.Copy(scoreForCount, arr, arr.Length);
            scoreForCount = arr;
            SaveToPrefs();
        } else if(addOne) {
            int[] arr = new int[scoreForCount.Length + 1];
            Array.Copy(scoreForCount, arr, scoreForCount.Length);
            arr[scoreForCount.Length] = arr[scoreForCount.Length - 1];
            scoreForCount = arr;
            SaveToPrefs();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }
}
