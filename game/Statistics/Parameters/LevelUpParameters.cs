/*
 * Payload for a player level-up; it carries only the player stars.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class LevelUpParameters : StatParameters
    {
        public LevelUpParameters(int playerStars) : base (playerStars)
        {

        }
    }
}
