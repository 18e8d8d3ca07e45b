/*
 * Moves a fixed set of ground tiles forward so the ground keeps up with the rabbit, and sets the
 * sky's rotation speed from the rabbit's horizontal velocity. Tiles start GroundWidth apart in
 * list order, and the list is used as a ring.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RabbitFlight
{
    class SectionsController : ControllerBase 
    {
        [SerializeField]
        List<Transform> groundList;

        [SerializeField]
        RotationScript skyScript;

        /// <summary>
        /// Ring index of the leftmost tile, which is the next one to move forward.
        /// </summary>
        int firstGroundIndexPositionedInSpace = 0;

        /// <summary>
        /// Ring index of the tile whose x the rabbit must pass to trigger a move. It starts one
        /// after the leftmost.
        /// </summary>
        int groundIndexInUse = 1;

        void Start ()
        {
            for (var i = 0; i < groundList.Count; i++)
            {
                groundList[i].localPosition = Vector3.right * Config.Instance.GroundWidth * i;
            }
        }
        
        void Update()
        {
            // With three tiles at 0, W and 2W, passing W moves tile 0 to 3W and advances the two
            // indices to 1 and 2.
            if (_rabbit.transform.localPosition.x > groundList[groundIndexInUse].localPosition.x)
            {
                // This places the tile after the current rightmost tile, which is the one
                // positioned just before it in the list order.
                groundList[firstGroundIndexPositionedInSpace].localPosition =
                    groundList[(firstGroundIndexPositionedInSpace + groundList.Count - 1) % groundList.Count].localPosition + Vector3.right * Config.Instance.GroundWidth;

                firstGroundIndexPositionedInSpace++;
                if (firstGroundIndexPositionedInSpace > groundList.Count - 1)
                {
                    firstGroundIndexPositionedInSpace = 0;
                }

                groundIndexInUse++;
                if (groundIndexInUse > groundList.Count - 1)
                {
                    groundIndexInUse = 0;
                }
            }             
            
            // Recomputed every frame as the base speed plus a term linear in the rabbit's x
            // velocity.
            skyScript.rotationSpeed = Config.Instance.SkyRotationSpeed 
                + Config.Instance.SkyRotationSpeedDependency * _rabbit.rigidbody.velocity.x;
        }
    }
}
