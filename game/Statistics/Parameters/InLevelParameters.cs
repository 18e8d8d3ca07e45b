/*
 * Base for in-level payloads: it adds location (the tier) and location_level (the level) to the
 * player stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class InLevelParameters : StatParameters
    {
        public int location;
        public int location_level;

        public InLevelParameters(int tier, int level, int playerStars)
            : base(playerStars)
        {
            location = tier;
            location_level = level;
        }
    }
}
