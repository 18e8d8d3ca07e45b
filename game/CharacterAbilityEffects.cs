using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the abilities do to the egg it sits on: the strength of jump and thrust, the physics
/// material and mass of the floating and the iron egg, and the particle effect shown on use.
/// The egg's own material and mass, read at Awake, are the normal ones.
/// </summary>
public class CharacterAbilityEffects : MonoBehaviour
{
    [Serializable]
    public class AbilityEffect
    {
        public EAbility ability;
        public GameObject prefab;
    }

    [SerializeField] private float jumpSpeed = 8f;
    [SerializeField] private float thrustSpeed = 10f;
    /// <summary>
    /// Relative speed of a knock that bursts the lifebuoy.
    /// </summary>
    [SerializeField] private float floatBreakSpeed = 5f;
    [SerializeField] private PhysicMaterial floatMaterial;
    [SerializeField] private float floatMass = 1f;
    [SerializeField] private PhysicMaterial ironMaterial;
    [SerializeField] private float ironMass = 5f;
    [SerializeField] private List<AbilityEffect> effects = new List<AbilityEffect>();

    private PhysicMaterial normalMaterial;
    private float normalMass;
    private readonly List<GameObject> playing = new List<GameObject>();

    public float JumpSpeed { get { return jumpSpeed; } }
    public float ThrustSpeed { get { return thrustSpeed; } }
    public float FloatBreakSpeed { get { return floatBreakSpeed; } }

    void Awake()
    {
        normalMaterial = collider.sharedMaterial;
        normalMass = rigidbody.mass;
    }

    internal PhysicMaterial GetMaterial(AbilitiesController.EMaterial material)
    {
        switch (material)
        {
            case AbilitiesController.EMaterial.Float:
                return floatMaterial;
            case AbilitiesController.EMaterial.Iron:
                return ironMaterial;
            default:
                return normalMaterial;
        }
    }

    internal float GetMass(AbilitiesController.EMaterial material)
    {
        switch (material)
        {
            case AbilitiesController.EMaterial.Float:
                return floatMass;
            case AbilitiesController.EMaterial.Iron:
                return ironMass;
            default:
                return normalMass;
        }
    }

    /// <summary>
    /// The ability's effect follows the egg until it is removed or destroys itself.
    /// </summary>
    public void PlayEffect(EAbility ability)
    {
        foreach (AbilityEffect effect in effects)
        {
            if (effect.ability == ability)
            {
                GameObject instance = gameObject.InstantiateAsChild(effect.prefab);
                instance.GetOrAddComponent<DestroyAfterParticlesEnded>();
                playing.Add(instance);
            }
        }
    }

    /// <summary>
    /// Called on death and teleport, when the egg jumps elsewhere.
    /// </summary>
    public void RemoveEffects()
    {
        foreach (GameObject effect in playing)
        {
            if (effect != null)
            {
                Destroy(effect);
            }
        }
        playing.Clear();
    }
}
