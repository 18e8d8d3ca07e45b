/*
 * Statistics payload for a failed punch: the world position split into three floats, the tier
 * stored as location, the level stored as location_level, plus the base fields.
 */
using UnityEngine;
namespace Statistics.Parameters
{
    class FailPunchParameters : BaseParameters
    {
        public FailPunchParameters(Vector3 position, int tier, int level)
        {
            this.posx = position.x;
            this.posy = position.y;
            this.posz = position.z;
            this.location = tier;
            this.location_level = level;
        }

        public float posx;
        public float posy;
        public float posz;
        public int location;
        public int location_level;
    }
}
