/*
 * Payload for finishing a mini-game: its id, the score reached and the reward paid, plus the
 * player stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class MiniGameCompleteParameters : StatParameters
    {
        public int minigameId;
        public int score;
        public int reward;
        public MiniGameCompleteParameters(int minigameId, int score, int reward, int stars) : base (stars)
        {
            this.minigameId = minigameId;
            this.score = score;
            this.reward = reward;
        }
    }
}
