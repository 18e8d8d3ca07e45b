/*
 * Base payload that carries the player stars, serialized under the JSON key "level".
 */
using System;
using LitJson;

namespace Statistics.Parameters
{
    [Serializable]
    internal class StatParameters : BaseParameters
    {
        [JsonAlias("level")]
        public int playerStars;

        public StatParameters(int playerStars)
        {
            this.playerStars = playerStars;
        }
    }
}
