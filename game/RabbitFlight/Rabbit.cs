/*
 * Flying rabbit body. StartJump records the launch height and plays the fire animation.
 * StartFlight sets the launch velocity and turns on gravity and the collider. While the rabbit
 * flies, Update caps its speed and ends the flight with RabbitStopped once the body is at rest.
 * PushVertical and AddVelocity adjust the body in flight, each bounded by Config limits. Contacts
 * are passed on through Collided and CollidedExit, which the camera listens to, and they also
 * trigger animation changes by tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RabbitFlight
{
    public class Rabbit : MonoBehaviour
    {
        float _initialHeight;
        [SerializeField]
        Rigidbody _rigidbody;

        bool _rabbitFly;

        public event Action<Collider> Collided = delegate { };
        public event Action RabbitStopped = delegate { };

        [SerializeField]
        Animator _rabbitAnimator;

        [SerializeField]
        AudioSource _flightSound;

        Vector3 velocity;
        
        public event Action<Collider> CollidedExit = delegate { };
        /// <summary>
        /// Raises CollidedExit through a local copy, so the field cannot change between the check
        /// and the call.
        /// </summary>
        protected virtual void FireCollidedExit(Collider collidedObject)
        {
            var handler = CollidedExit;
            if (handler != null) handler(collidedObject);
        }

        //animation
        public enum RabbitAnimation
        {
            Fire,
            Fall,
            Bird,
            Fly
        }

        public Animator RabbitAnimator { get { return _rabbitAnimator; } }

        public void StartJump(float animationSpeed)
        {
            // Trigger names come from the enum member names, so they must match the Animator
            // parameters.
            RabbitAnimator.SetTrigger(RabbitAnimation.Fire.ToString());
            RabbitAnimator.speed = animationSpeed;
            // Reference height for the MaxRabbitHeight check in PushVertical.
            _initialHeight = _rigidbody.position.y;
        }

        public void StartFlight(float angle, float force)
        {
            RabbitAnimator.speed = 1;
            _flightSound.Play();
            // Rotates transform.right by angle degrees around world z; with right along x, angle
            // 45 and force 10 give about (7.07, 7.07, 0).
            Quaternion rotationQuantion = Quaternion.AngleAxis(angle, Vector3.forward);
            Vector3 direction = rotationQuantion * transform.right;
            direction.Normalize();
            velocity = direction * force;
            _rigidbody.velocity = velocity;
            _rigidbody.useGravity = true;

            _rabbitFly = true;

            collider.enabled = true;

            StopCoroutine(RandomHeadAround());
            StartCoroutine(RandomHeadAround());
        }

        IEnumerator RandomHeadAround()
        {
            while (true)
            {
                // The integer Range excludes its maximum, so the wait is 15 to 29 seconds.
                int random = Random.Range(15, 30);
                yield return new WaitForSeconds(random);
                RabbitAnimator.SetTrigger("HeadAround");
            }
        }
        Vector3 CalculateVelocity(float worldAngle, float power)
        {
            Quaternion rotationQuantion = Quaternion.AngleAxis(worldAngle, Vector3.forward);
            var direction = rotationQuantion * Vector3.right;
            return direction * power;
        }

        public bool PushVertical(float yDelta, float power)
        {
            // если находимся выше установленой высоты то падаем
            if (yDelta > 0)
            {
                // Climbing is refused more than MaxRabbitHeight above the StartJump height;
                // descending is always allowed.
                if (_rigidbody.position.y - _initialHeight > Config.Instance.MaxRabbitHeight)
                {
                    return false;
                }
            }

            // если скорость преодоления инерции остановки превышает 0, то останавливаем нашего кролика. Альтернативно - делаем скорость равной 0. Трудно сказать, что будет лучше.
            if (yDelta > 0 && _rigidbody.velocity.y < 0 || yDelta < 0 && _rigidbody.velocity.y > 0)
            {
                var velocity = _rigidbody.velocity;
                velocity.y = 0;
                _rigidbody.velocity = velocity;
            }
            // поднимаемся вверх
            if (yDelta > 0)
            {
                _rigidbody.velocity += Vector3.up * power;
            }
            else
            {
                _rigidbody.velocity -= Vector3.up * power;
            }
            return true;
        }

        public void AddVelocity(float powerUp, float powerForward)
        {
            // x is forward and y is up. Each part is dropped once the body is already faster than
            // its cap in that direction, and the Vector2 becomes (x, y, 0) for AddForce.
            Vector2 powerResult = new Vector2(powerForward, powerUp);
            if(_rigidbody.velocity.x > Config.Instance.MaxForwardMagnitude)
            {
                powerResult.x = 0;
            }
            if( _rigidbody.velocity.y > Config.Instance.MaxUpMagnitude)
            {
                powerResult.y = 0;
            }
            // тяга
            _rigidbody.AddForce(powerResult);
        }

        public void ReduceSpeedByPercents(int percents)
        {
            // Example: 30 leaves 70% of the velocity, and 100 stops the body.
            var velocityOne = _rigidbody.velocity / 100f;
            _rigidbody.velocity = velocityOne * (100 - percents);
        }

        public void Update()
        {
            if (_rabbitFly)
            {
                //ограничивает скорость при полёте для более реалистичного полёта
                _rigidbody.velocity = Vector3.ClampMagnitude(_rigidbody.velocity, Config.Instance.MaxForwardMagnitude);

                // Flight ends only when the velocity is exactly zero; clearing _rabbitFly makes
                // RabbitStopped fire once per flight.
                if (_rigidbody.velocity == Vector3.zero)
                {
                    _rabbitFly = false;
                    _flightSound.Stop();
                    RabbitStopped();
                }
            }
            else
            {
                // On the ground any roll around z is removed every frame.
                var angles = transform.eulerAngles;
                angles.z = 0;
                transform.eulerAngles = angles;
            }
        }

        public void OnTriggerEnter(Collider collidedObject)
        {
            // Collided is raised for every trigger before the tag-specific animation.
            Collided(collidedObject);
            switch (collidedObject.tag)
            {
                case "SmallBird":
                case "BigBird":
                    RabbitAnimator.SetTrigger(RabbitAnimation.Bird.ToString());
                    break;
            }

        }

        private void OnCollisionEnter(Collision collision)
        {
            Collided(collision.collider);
            switch (collision.collider.tag)
            {
                case "Ground":
                    RabbitAnimator.SetTrigger(RabbitAnimation.Fall.ToString());
                    break;
            }

        }
        private void OnCollisionExit(Collision collision)
        {
            // Leaving the ground plays the Fly animation and tells listeners, so the camera can
            // switch back to its flight view.
            FireCollidedExit(collision.collider);
            switch (collision.collider.tag)
            {
                case "Ground":
                    RabbitAnimator.SetTrigger(RabbitAnimation.Fly.ToString());
                    break;
            }
        }
    }
}
