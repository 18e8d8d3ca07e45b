/*
 * Flies a collected coin from its start point to a target point and then credits its value. Init
 * must run before the first Update, because the stats and the end points come only from it.
 */
using UnityEngine;

namespace RabbitFlight
{
    public class TakenCoin : MonoBehaviour
    {
        float _startTime;
        Vector3 _startPosition;
        Vector3 _targetPosition;
        Stats _stats;
        [SerializeField]
        float _targetPositionThreshold = 0.1f;
        
        public void Init(Vector3 startPosition, Vector3 targetPosition, Stats stats)
        {
            _startPosition = startPosition;
            _targetPosition = targetPosition;
            _stats = stats;
        }

        private void Start()
        {
            _startTime = Time.time;
        }

        private void Update()
        {            
            float fracComplete = (Time.time - _startTime) / Config.Instance.TakenCoinFlySeconds;
            // Vector3.Slerp clamps the fraction to 1, so after TakenCoinFlySeconds the coin sits
            // on the target and the threshold check passes for any positive threshold.
            transform.position = Vector3.Slerp(_startPosition, _targetPosition, fracComplete);

            if (Vector3.Distance(transform.position, _targetPosition) < _targetPositionThreshold)
            {
                _stats.AddPoints(Config.Instance.coinValue);
                Destroy(this.gameObject);
            }
        }
    }
}
