using UnityEngine;

/// <summary>
/// Coins paid for a mini-game: the points times the game's coefficient, a bonus for reaching the
/// best score, and never more than is left of the day's cap shared by all mini-games.
/// </summary>
public static class MiniGameRewardCalculator
{
    /// <summary>
    /// Example: 40 points at coefficient 1 that reach the best score give 50, but only 20 once 280
    /// of the day's 300 are paid, and 0 after that.
    /// </summary>
    public static int Calculate(int points, float bestScore, float rewardCoefficient, int rewardTotalForToday)
    {
        int reward = Mathf.FloorToInt(points * rewardCoefficient);

        if (points >= bestScore)
        {
            reward += MiniGameConstants.BEST_SCORE_REWARD_BONUS;
        }

        int leftForToday = Mathf.Max(0, MiniGameConstants.MAX_REWARD_PER_DAY - rewardTotalForToday);
        return Mathf.Min(reward, leftForToday);
    }
}
