/*
 * Reports how far right of the starting point the rabbit has moved, in steps of ten world units,
 * floored and never negative. It is 0 when either transform is unset.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class DistanceCounter : MonoBehaviour
    {
        [SerializeField]
        private Transform _startingPoint;

        [SerializeField]
        private Transform _rabbit;

        public int TotalDistance
        {
            get
            {
                if (_rabbit == null)
                {
                    return 0;
                }

                if (_startingPoint == null)
                {
                    return 0;
                }

                // A 125-unit lead gives floor(12.5) = 12. Being left of the start clamps to 0.
                var diff = Mathf.FloorToInt((_rabbit.position.x - _startingPoint.position.x) * 0.1f);
                return diff < 0 ? 0 : diff;
            }
        }
    }
}
