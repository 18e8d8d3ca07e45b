/*
 * Moves a bird along its negative local X axis every frame until a collider tagged Rabbit enters
 * its trigger. On that hit it plays a random collision clip, sets the animator's Plane flag and
 * starts Fall. Fall tilts the bird and carries it to a point behind and below, then recycles it.
 * Subclasses supply only Speed. OnEnable resets rotation, the Plane flag, the flying flag and any
 * running coroutine, so a re-enabled bird starts fresh.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RabbitFlight
{
    public abstract class Bird : MonoBehaviour
    {
        [SerializeField] protected AudioSource _collisionSource;
        [SerializeField] protected AudioClip[] _collisionSounds;
        [SerializeField] protected Animator _animator;

        [SerializeField] protected float _minRotateX = 10;
        [SerializeField] protected float _maxRotateX = 60;
        [SerializeField] protected float _minRotateY = 5;
        [SerializeField] protected float _maxRotateY = 10;
        [SerializeField] protected float _minRotateZ = 10;
        [SerializeField] protected float _maxRotateZ = 45;
        /// <summary>
        /// The x offset is added to the start x, while y is replaced outright: with the defaults, a
        /// bird hit at (300, 80, 10) falls toward (100, 20, 10).
        /// </summary>
        [SerializeField] protected float _fallPositionXOffset = -200;
        [SerializeField] protected float _fallPositionY = 20;
        [SerializeField] protected float _fallDistanceThreshold = 0.5f;

        protected Transform _transform;

        private bool isFlying = false;

        protected abstract float Speed { get; }

        #region Main

        protected void Awake()
        {
            _transform = transform;
        }

        protected void OnEnable()
        {
            _transform.localEulerAngles = Vector3.zero;
            _animator.SetBool("Plane", false);
            isFlying = true;
            StopAllCoroutines();
        }

        private void Update()
        {
            if(isFlying) {
                // Translate works in local space by default, so the motion follows the bird's
                // current rotation; each frame covers Speed × GameTime.DeltaTime, e.g. 20 × 0.02 =
                // 0.4 units.
                _transform.Translate(-Speed * GameTime.DeltaTime, 0, 0);
            }
        }

        #endregion

        #region Animation

        protected IEnumerator Fall()
        {
            Vector3 startPosition = _transform.position;
            Vector3 targetPosition = startPosition;
            targetPosition.x += _fallPositionXOffset;
            targetPosition.y = _fallPositionY;

            // Fall progress is timed with Time.time rather than GameTime, e.g. 2.5 s into a 5 s
            // fall gives fracComplete 0.5.
            float startTime = Time.time;

            _transform.Rotate(UnityEngine.Random.Range(_minRotateX, _maxRotateX),
                                UnityEngine.Random.Range(_minRotateY, _maxRotateY),
                                UnityEngine.Random.Range(_minRotateZ, _maxRotateZ));

            while(Vector3.Distance(_transform.position, targetPosition) > _fallDistanceThreshold) {
                float fracComplete = (Time.time - startTime) / Config.Instance.BirdFallSeconds;
                // Slerp treats both positions as vectors from the world origin, so the path arcs.
                // A fraction above 1 is clamped, so the bird lands on the target and the loop
                // ends.
                _transform.position = Vector3.Slerp(startPosition, targetPosition, fracComplete);
                yield return null;
            }
            transform.Recycle();
        }

        #endregion

        protected void OnTriggerEnter(Collider other)
        {
            if(other.CompareTag("Rabbit")) {
                // The int overload of Random.Range excludes its upper bound, so any clip index can
                // come up; the array needs at least one clip or the indexing throws.
                _collisionSource.clip = _collisionSounds[UnityEngine.Random.Range(0, _collisionSounds.Length)];
                _collisionSource.Play();
                _animator.SetBool("Plane", true);
                // isFlying is cleared before Fall starts so that Update's Translate does not move
                // the bird while the Slerp sets its position.
                isFlying = false;
                StartCoroutine("Fall");
            }
        }
    }
}
