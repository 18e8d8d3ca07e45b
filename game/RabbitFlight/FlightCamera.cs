/*
 * Camera follower for the rabbit. Each physics step it smooth-damps its x and y toward the current
 * target plus a capped lead taken from the body's velocity, keeping its starting z. Ground
 * collisions reported by the rabbit switch to the ground target and FOV at once. Leaving the
 * ground switches back to the flight target and FOV after delay, with twice the smoothing time.
 * Each switch stops all running coroutines first, so only one FOV change runs and a pending switch
 * back is dropped.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RabbitFlight
{
    public class FlightCamera : MonoBehaviour
    {
        [SerializeField]
        Rabbit rabbit;
        [SerializeField]
        float _smoothTime = 1.0f;
        [SerializeField]
        float _fovChangeTime = 0.5f;

        [SerializeField]
        float _flightFovAngle = 55f;
        
        [SerializeField]
        Transform _target;

        [SerializeField]
        float _targetPointPositionX = 40f;

        [SerializeField]
        float delay = 0.5f;

        [SerializeField]
        Transform _targetGround;

        [SerializeField]
        float _groundFovAngle = 35f;
        
        [SerializeField]
        Rigidbody targetBody;
        [SerializeField]
        float velocityMultiplier = 1f;
        [SerializeField]
        float velocityMagnitudeMax = 100f;

        /// <summary>
        /// Running velocity that SmoothDamp keeps for the camera position between steps; the local
        /// of the same name in FixedUpdate is the lead offset.
        /// </summary>
        Vector3 velocity = Vector3.zero;

        Transform _transform;

        public float TargetPointPositionX
        {
            get
            {
                return _targetPointPositionX;
            }
            set
            {
                _targetPointPositionX = value;
            }
        }

        private void Awake()
        {
            _transform = transform;
            distance = transform.position.z;
            // The property starts equal to the target's current local z, so the target creeps
            // forward only after a larger value is set.
            _targetPointPositionX = _target.localPosition.z;
            currentTarget = _target;

            StartCoroutine(DampFov(_flightFovAngle, _target, 0, _fovChangeTime));

            rabbit.Collided += OnCollided;
            rabbit.CollidedExit += OnCollidedExit;
        }

        private void OnDestroy()
        {
            if( rabbit != null)
            {
                rabbit.Collided -= OnCollided;
                rabbit.CollidedExit -= OnCollidedExit;
            }
        }

        void OnCollidedExit( Collider otherCollider)
        {
            if( otherCollider.tag == "Ground")
            {
                StopAllCoroutines();
                StartCoroutine(DampFov(_flightFovAngle, _target, delay, _fovChangeTime * 2));
            }
        }

        void OnCollided( Collider otherCollider)
        {
            if( otherCollider.tag == "Ground")
            {
                StopAllCoroutines();
                StartCoroutine(DampFov(_groundFovAngle, _targetGround, 0f, _fovChangeTime));
            }
        }

        private void FixedUpdate()
        {
            if (_target.localPosition.z < _targetPointPositionX)
            {
                // The target advances 0.1 per physics step, so it can pass the limit by up to 0.1.
                _target.localPosition += Vector3.forward * 0.1f;
            }

            Vector3 velocity = Vector3.zero;
            if( targetBody != null && currentTarget != _targetGround)
            {
                velocity = targetBody.velocity;
                velocity.z = 0;
                velocity *= velocityMultiplier;
                // Comparing squared magnitudes avoids a square root. Example: a velocity of
                // (30,40) with a max of 25 is scaled to (15,20).
                if( velocity.sqrMagnitude > velocityMagnitudeMax * velocityMagnitudeMax)
                {
                    velocity = velocity.normalized * velocityMagnitudeMax;
                }
            }
            
            Vector3 newPosition = Vector3.SmoothDamp(transform.position, currentTarget.position + velocity, ref this.velocity, _smoothTime, float.PositiveInfinity, Time.fixedDeltaTime);

            // Depth never follows the target; it stays at the z read in Awake.
            newPosition.z = distance;
            _transform.position = newPosition;
        }

        Transform currentTarget;
        float distance;

        IEnumerator DampFov(float targetFov, Transform newTarget, float delay, float time)
        {
            Camera cam = this.camera;
            // Each run starts its FOV damping velocity at zero.
            float velocity = 0;
            
            // currentTarget changes only after the delay, so the camera keeps following the old
            // target until then.
            yield return new WaitForSeconds(delay);
            currentTarget = newTarget;
            while (cam.fieldOfView != targetFov)
            {
                cam.fieldOfView = Mathf.SmoothDamp(cam.fieldOfView, targetFov, ref velocity, time);
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
