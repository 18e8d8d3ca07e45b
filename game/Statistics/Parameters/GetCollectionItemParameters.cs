/*
 * Payload for collecting a collection item in a level: collection and item ids, the slot number
 * and the pickup position, plus location, level and stars.
 */
using System;
using UnityEngine;

namespace Statistics.Parameters
{
    [Serializable]
    internal class GetCollectionItemParameters : InLevelParameters
    {
        public int collectionId;
        public int collectionItemId;
        public int positionNumber;
        public float posx;
        public float posy;
        public float posz;

        public GetCollectionItemParameters(int collectionId, int collectionItemId, int positionNumber, Vector3 pos, int location, int level, int stars)
            : base(location, level, stars)
        {
            this.collectionId = collectionId;
            this.collectionItemId = collectionItemId;
            this.positionNumber = positionNumber;
            // The Vector3 is flattened into plain floats so that each axis serializes as its own
            // field.
            posx = pos.x;
            posy = pos.y;
            posz = pos.z;

        }
    }
}
