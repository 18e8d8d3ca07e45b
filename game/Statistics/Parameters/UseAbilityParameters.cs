/*
 * Payload for using an ability in a level: the ability id, the time since the level started, and
 * the position and speed each split into three float fields, plus location, level and stars.
 */
using System;
using UnityEngine;

namespace Statistics.Parameters
{
    [Serializable]
    internal class UseAbilityParameters : InLevelParameters
    {
        public float timeFromStartLevel;
        public float posx;
        public float posy;
        public float posz;

        public float speedx;
        public float speedy;
        public float speedz;

        public int ability_id;

        public UseAbilityParameters(int abilityId, float timeFromStart, Vector3 pos, Vector3 speed,
            int location, int level, int playerStars) : base(location,level, playerStars)
        {
            ability_id = abilityId;
            timeFromStartLevel = timeFromStart;
            // Both vectors are flattened per axis, so each component serializes as its own number.
            posx = pos.x;
            posy = pos.y;
            posz = pos.z;
            speedx = speed.x;
            speedy = speed.y;
            speedz = speed.z;
        }
    }
}
