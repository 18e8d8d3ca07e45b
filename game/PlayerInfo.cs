using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Stores all scoring and status info during a game and saves/loads to stats (points, feathers, shots, stars).
/// </summary>
[Serializable]
public class PlayerInfo
{
    public PlayerInfo(ScoreStatus previous, BallBehavior ball)
    {
        this.previous = previous;
        this.ball = ball;
        // The ball's GameObject is expected to carry CharacterAbilityEffects; the same instance is
        // shared with the abilities controller.
        abilityEffects = ball.gameObject.GetComponent<CharacterAbilityEffects>();
        abilitiesController = new AbilitiesController(abilityEffects, ball);

        collectedFeathers = new List<int>();
    }


    internal AbilitiesController abilitiesController { get; private set; }

    internal CharacterAbilityEffects abilityEffects { get; private set; }
    /// <summary>
    /// This person's soccer ball!
    /// </summary>
    internal BallBehavior ball;

    /// <summary>
    /// List of feathers collected so far in this game as a combo. This should clear when something acts as a "resetter" for the combo.
    /// This is a list of the GameObject Instance IDs (not the feather IDs)
    /// </summary>
    public List<int> collectedFeathers;

	/// <summary>
	/// The ID of the item collected here.
	/// </summary>
	public int collectedItemId;

    /// <summary>
    /// The player's scoring information from their *last* game. Useful in comparison to this game.
    /// </summary>
    public ScoreStatus previous;

    /// <summary>
    /// The player's scoring information from just *this game*. As of the middle of a game, does not reflect score until 
    /// end-of-game "End()" is called.
    /// </summary>
    public ScoreStatus current;

    // Breakdown of sources of points
    public int pointsForSuperfeather;
    public int pointsForCombo;
    public int pointsForFeathers;

    /// <summary>
    /// A list of the coin rewards for each star.
    /// </summary>
    public int[] currentStarReward;

    /// <summary>
    /// A list of the points needed to receive a star. Is paralleled with currentStarReward.
    /// </summary>
    public int[] pointsForStars;

    /// <summary>
    /// Gets the total number of coins earned in this game thus far (not including coins from previous games).
    /// </summary>
    public int CoinsEarned
    {
        get
        {
            // With no star rewards assigned yet, no coins are earned.
            if (currentStarReward == null)
                return 0;

            int total = 0;
            for (int i = 0; i < currentStarReward.Length; i++)
                total += currentStarReward[i];
            return total;
        }
    }

    // In the case of looping, these count the number of progressive combos and feathers.
    public int comboCollected;

    /// <summary>
    /// The total number of stars the player has *just earned* in this game.
    /// </summary>
    public int stars;

    /// <summary>
    /// The total number of soccer shots taken in this game.
    /// </summary>
    public int shots;



    // Used to display a message during the results screen.
    public bool isNewStarBest;
    public bool isNewBestScore;

    public int bonusFeatherId;


    /// <summary>
    /// Values are saved without keys, so Load reads them back in write order; keep both methods in
    /// the same sequence.
    /// </summary>
    public void Save(ResetableObjectState s)
    {
        s.SaveInt(pointsForSuperfeather);
        s.SaveInt(pointsForCombo);
        s.SaveInt(pointsForFeathers);
        s.SaveIntList(collectedFeathers);
        s.SaveInt(collectedItemId);
        s.SaveInt(bonusFeatherId);
    }

    public void Load(ResetableObjectState s)
    {
        s.LoadInt(ref pointsForSuperfeather);
        s.LoadInt(ref pointsForCombo);
        s.LoadInt(ref pointsForFeathers);
        s.LoadIntList(ref collectedFeathers);
        s.LoadInt(ref collectedItemId);
        s.LoadInt(ref bonusFeatherId);
    }

    /// <summary>
    /// Zero means nothing collected, so ID 0 cannot denote a real feather or item.
    /// </summary>
    public bool IsSuperfeatherCollected { get { return bonusFeatherId != 0; } }
    public bool IsCollectionItemCollected { get { return collectedItemId != 0; } }

    /// <summary>
    /// Keyed by instance ID, so the same feather object counts once per combo; a repeat returns
    /// false.
    /// </summary>
    public bool CollectFeather(GameObject feather)
    {
        if (!collectedFeathers.Contains(feather.GetInstanceID()))
        {
            collectedFeathers.Add(feather.GetInstanceID());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts thresholds reached in order and stops at the first one not met, so pointsForStars
    /// must ascend. Reaching a threshold exactly counts. With thresholds {100, 200, 300}, 250
    /// points gives 2 and 300 gives 3.
    /// </summary>
    public int TotalStars(int tier, int level, float receivedPoints)
    {
        for (int i = 0; i < pointsForStars.Length; ++i)
        {
            if (receivedPoints < pointsForStars[i])
                return i;
        }

        return pointsForStars.Length;
    }

    internal void OnPayToWinStart()
    {
        // Emptying the combo list lets feathers already picked up count again.
        collectedFeathers.Clear();
    }
}
