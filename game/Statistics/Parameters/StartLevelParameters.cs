/*
 * Level-start payload that holds only the tier, level and stars from InLevelParameters.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class StartLevelParameters : InLevelParameters
    {
        public StartLevelParameters(int tier, int level, int totalStars) : base(tier, level, totalStars)
        {
        }
    }
}
