/*
 * Payload for picking up an ability in a level. It splits the position vector into posx, posy and
 * posz, sends the tier as location and carries no player stars.
 */
using System;
using UnityEngine;

namespace Statistics.Parameters
{
    [Serializable]
    internal class GetAbilityParameters:BaseParameters
    {
        public int ability_id;
        public float posx;
        public float posy;
        public float posz;
        public int location;
        public int location_level;

		public GetAbilityParameters(Vector3 position, EAbility ability, int tier, int level)
		{
			posx = position.x;
			posy = position.y;
			posz = position.z;
			ability_id = (int) ability;
			location = tier;
			location_level = level;
		}
    }
}
