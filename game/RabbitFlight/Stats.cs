/*
 * Keeps the coin count and reports the distance from the linked DistanceCounter, or 0 when there
 * is none. Every change to the count raises PointsChanged with the new total, so displays can
 * follow it.
 */
using System;
using UnityEngine;

namespace RabbitFlight
{
    public class Stats : MonoBehaviour
    {
        [SerializeField]
        DistanceCounter _distanceCounter;

        int _points;

        public int Coins
        {
            get
            {
                return _points;
            }
        }

        public int Distance
        {
            get
            {
                if (_distanceCounter != null)
                    return _distanceCounter.TotalDistance;
                else
                    return 0;
            }
        }

        public event Action<int> PointsChanged = delegate { };
        void FirePointChanged()
        {
            PointsChanged(_points);
        }

        /// <summary>
        /// Negative values lower the count; no bounds are enforced.
        /// </summary>
        public void AddPoints(int points)
        {
            _points += points;
            FirePointChanged();
        }

        public void IncreasePoints()
        {
            _points++;
            FirePointChanged();
        }

        public void ResetPoints()
        {
            _points = 0;
            FirePointChanged();
        }
    }
}
