/*
 * Fuel-limited jet pack. Use is called with a time step and a vertical input; it burns fuel,
 * pushes the rabbit through AddVelocity and switches the flame and sound effects on. When the tank
 * is empty it switches them off instead. FuelChange is raised with the current percentage after
 * every Use and every refill.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RabbitFlight
{
    public class JetPack : MonoBehaviour
    {
        [SerializeField]
        Rabbit _rabbit;
        [SerializeField]
        GameObject _emitters;
        [SerializeField]
        AudioSource _flightSound;
        [SerializeField]
        AudioSource _jetPackSound;
        [SerializeField]
        AudioSource _refillSound;
        [SerializeField]
        bool _infiniteFuel;

        bool _effectsAreActive;

        public event Action<float> FuelChange = delegate { };

        public float FuelPercents
        {
            get;
            private set;
        }

        private void Awake()
        {
            FuelPercents = Config.Instance.FuelStartPercents;
        }

        public void Use(float deltaTime, float yDelta)
        {
            // With infinite fuel the level never drops, but an empty tank still blocks thrust.
            if( !_infiniteFuel)
                FuelPercents -= Config.Instance.FuelBurnPerSecondPercents * deltaTime;
            if( FuelPercents <= 0)
            {
                // Any negative fuel left by the last burn is clamped to zero.
                FuelPercents = 0;
                SetEffects(false);
                FuelChange(FuelPercents);
                return;
            }
            // Upward thrust scales with the vertical input; forward thrust does not.
            float modelPowerUp = Config.Instance.JetPackPowerUp * deltaTime * yDelta;

            float modelPowerForward = Config.Instance.JetPackPowerForward * deltaTime;

            _rabbit.AddVelocity(modelPowerUp, modelPowerForward);

            SetEffects(true);

            FuelChange(FuelPercents);
        }

        public void Stop()
        {
            SetEffects(false);
        }

        private void SetEffects(bool active)
        {
            // Skipping a repeated state keeps the sounds from restarting on every call.
            if( active == _effectsAreActive)
                return;

            if (active)
            {
                _effectsAreActive = true;
                
                _emitters.SetActive(true);
                _flightSound.Stop();
                _jetPackSound.Play();
            }
            else
            {
                _effectsAreActive = false;
                _emitters.SetActive(false);
                _flightSound.Play();
                _jetPackSound.Stop();
            }
        }

        public void AddBonusFuel()
        {
            _refillSound.Play();
            FuelPercents += Config.Instance.FuelBonusPercents;
            // Example: 90 plus a 20 bonus is capped at 100.
            if (FuelPercents > 100f)
                FuelPercents = 100f;
            FuelChange(FuelPercents);
        }

    }
}
