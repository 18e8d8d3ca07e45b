/*
 * Spawns a short-lived effect at the rabbit for each collision reported by the rabbit's Collided
 * event. The collider's tag picks one of four prefabs and its destroy delay. The copy is placed at
 * the rabbit plus the Config effect offset, and Destroy removes it after that delay. Tags outside
 * the switch spawn nothing.
 */
using UnityEngine;

namespace RabbitFlight
{
    class EffectController : ControllerBase
    {
        [SerializeField] private GameObject _coinsCollisionEffect;
        [SerializeField] private float _coinsCollisionEffectDestroyDelay = 1f;
        [SerializeField] private GameObject _fuelCollisionEffect;
        [SerializeField] private float _fuelCollisionEffectDestroyDelay = 1f;
        [SerializeField] private GameObject _groundCollisionEffect;
        [SerializeField] private float _groundCollisionEffectDestroyDelay = 1f;
        [SerializeField] private GameObject _birdCollisionEffect;
        [SerializeField] private float _birdCollisionEffectDestroyDelay = 1f;

        private GameObject tempObject;
        private float effectDestroyDelay;

        public void OnDestroy()
        {
            // Unity's overloaded null check is also true for a rabbit that was already destroyed,
            // so unsubscribing is skipped in that case.
            if (_rabbit != null)
            {
                _rabbit.Collided -= OHandleRabbitCollided;
            }
        }

        public void Start()
        {
            _rabbit.Collided += OHandleRabbitCollided;
        }

        public void OHandleRabbitCollided(Collider collidedObject)
        {
            // Reset on every call so that an unmatched tag leaves tempObject null and skips the
            // spawn block.
            tempObject = null;
            switch (collidedObject.tag)
            {
                case "Ground":
                    tempObject = Instantiate(_groundCollisionEffect) as GameObject;
                    effectDestroyDelay = _groundCollisionEffectDestroyDelay;
                    break;
                case "Coin":
                    tempObject = Instantiate(_coinsCollisionEffect) as GameObject;
                    effectDestroyDelay = _coinsCollisionEffectDestroyDelay;
                    break;
                case "SmallBird":
                case "BigBird":
                    tempObject = Instantiate(_birdCollisionEffect) as GameObject;
                    effectDestroyDelay = _birdCollisionEffectDestroyDelay;
                    break;
                case "FuelBonus":
                    tempObject = Instantiate(_fuelCollisionEffect) as GameObject;
                    effectDestroyDelay = _fuelCollisionEffectDestroyDelay;
                    break;
            }

            if (tempObject != null)
            {
                // With the defaults, a rabbit at (100, 30, 0) gets its effect at (105, 30, 0).
                tempObject.transform.position = _rabbit.transform.position + 
                                                new Vector3(Config.Instance.EffectPositionOffsetX, Config.Instance.EffectPositionOffsetY, 0);

                Destroy(tempObject, effectDestroyDelay);
            }
        }
    }
}
