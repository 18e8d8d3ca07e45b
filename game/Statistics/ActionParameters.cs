/*
 * Statistics payload for a user action. The scene argument is stored as section, together with the
 * target, string key/value target parameters and the player's stars.
 */
using System.Collections.Generic;
using LitJson;

namespace Statistics
{
    class ActionParameters : Parameters.StatParameters
    {
        public ActionParameters(int scene, int target, Dictionary<string, string> targetParams, int playerStars)
            : base(playerStars)
        {
            this.section = scene;
            this.target = target;
            this.targetParams = targetParams;
        }

        public int section;
        public int target;

        [JsonAlias("target_params")]
        public Dictionary<string, string> targetParams = new Dictionary<string, string>();
    }
}
