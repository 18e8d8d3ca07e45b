using UnityEngine;
using System;

namespace EggRun
{
    /// <summary>
    /// The player's egg: it changes lane, jumps off the ground, takes coins and magnets, tells
    /// GameController when it reaches a new part or hits a wall, and breaks when killed.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class EggCharacterSimple : EggRunBaseCharacter
    {
        public Action<LevelPart> OnCollisionPart;
        public Action OnCollisionWall;

        private float targetLineZ;
        /// <summary>
        /// Ground colliders (anything not tagged as a wall) the egg touches; it can jump while this is
        /// above zero.
        /// </summary>
        private int groundContacts;
        private LevelPart lastPart;
        private float magnetTimeLeft;

        public override void Prepare()
        {
            base.Prepare();
            targetLineZ = transform.position.z;
        }

        public override void Sleep()
        {
            base.Sleep();
            rigidbody.Sleep();
        }

        public override void WakeUp()
        {
            base.WakeUp();
            rigidbody.WakeUp();
        }

        /// <summary>
        /// The egg moves sideways to the lane's z while it runs.
        /// </summary>
        public void ChangeLine(Transform line)
        {
            targetLineZ = line.position.z;
        }

        public void Jump()
        {
            if (groundContacts <= 0)
                return;

            Vector3 velocity = rigidbody.velocity;
            velocity.y = MiniGameConstants.EggRun.JUMP_SPEED;
            rigidbody.velocity = velocity;

            animator.SetTrigger("Jump");
        }

        public void Kill()
        {
            isMoving = false;
            rigidbody.velocity = Vector3.zero;
            rigidbody.isKinematic = true;

            animator.SetTrigger("Death");
        }

        public void ClearDelegates()
        {
            OnCollisionPart = null;
            OnCollisionWall = null;
        }

        public void StartMagnet()
        {
            magnetTimeLeft = MiniGameConstants.EggRun.MAGNET_TIME;
        }

        protected override void Update()
        {
            base.Update();

            if (!isMoving)
                return;

            Vector3 position = transform.position;
            position.z = Mathf.MoveTowards(position.z, targetLineZ, MiniGameConstants.EggRun.LINE_CHANGE_SPEED * GameTime.DeltaTime);
            transform.position = position;

            if (magnetTimeLeft > 0)
            {
                magnetTimeLeft -= GameTime.DeltaTime;
                PullCoins();
            }
        }

        /// <summary>
        /// Moves the coins around the egg towards it; the egg takes them when they reach it.
        /// </summary>
        private void PullCoins()
        {
            foreach (Collider near in Physics.OverlapSphere(transform.position, MiniGameConstants.EggRun.MAGNET_RADIUS))
            {
                Coin coin = ObjectPool.Instance.CheckIsCoin(near.gameObject);
                if (coin == null)
                    continue;

                coin.transform.position = Vector3.MoveTowards(coin.transform.position, transform.position,
                    MiniGameConstants.EggRun.MAGNET_COIN_SPEED * GameTime.DeltaTime);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            Coin coin = ObjectPool.Instance.CheckIsCoin(other.gameObject);
            if (coin == null)
                return;

            coin.gameObject.SetActive(false);
            GameController.Instance.AddCoin();
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.collider.CompareTag(Constants.Tags.WALL))
            {
                if (OnCollisionWall != null)
                {
                    OnCollisionWall();
                }
                return;
            }

            groundContacts++;

            LevelPart part = collision.collider.GetComponentInParent<LevelPart>();
            if (part != null && part != lastPart)
            {
                lastPart = part;
                if (OnCollisionPart != null)
                {
                    OnCollisionPart(part);
                }
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            if (collision.collider.CompareTag(Constants.Tags.WALL))
                return;

            groundContacts--;
        }
    }
}
