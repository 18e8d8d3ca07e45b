/*
 * Payload for claiming a daily bonus: the day number, the reward amount and the player's stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class GetDailyBonusParameters : StatParameters
    {
        public int day;
        public int reward;
        public GetDailyBonusParameters(int day, int reward, int stars) : base(stars)
        {
            this.day = day;
            this.reward = reward;
        }
    }
}
