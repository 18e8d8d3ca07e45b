/*
 * Payload for reaching an achievement tier: the achievement id and tier number, plus the location,
 * level and stars handled by InLevelParameters.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class GetAchievementParameters : InLevelParameters
    {
        public int achievement_id;
        public int achievement_level;

        public GetAchievementParameters(int achievementId, int achievementLevel, int location, int level,int stars) : base(location, level,stars)
        {
            achievement_id = achievementId;
            achievement_level = achievementLevel;

        }
    }
}
