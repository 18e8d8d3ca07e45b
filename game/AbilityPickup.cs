/*
 * Pickup that grants an ability: it plays a sound, reports the pickup to analytics when a scene is
 * loaded, then either fires the ability at once or adds charges to the abilities controller.
 */
using UnityEngine;

/// <summary>
///     Pickup which gives feathers.
/// </summary>
[AddComponentMenu("Gameplay/Ability Pickup")]
internal class AbilityPickup : PickupScript
{
    public bool isInstant = false;
    public bool isPaytowinOnly = false;
    public EAbility ability = EAbility.Stop;
    public AudioClip clip;
    public int count = 1;
    public Vector3 direction = Vector3.up;

    /// <summary>
    /// Pay-to-win-only pickups skip the base save, and Load skips the base restore under the same
    /// test, so the two stay in step.
    /// </summary>
    protected override void Save(ResetableObjectState s)
    {
        if (!isPaytowinOnly)
        {
            base.Save(s);
        }
    }

    protected override void Load(ResetableObjectState s)
    {
        if (!isPaytowinOnly)
        {
            base.Load(s);
        }
    }


    protected override void Pickup()
    {
        base.Pickup();
        
        AudioManager.PlaySoundAtPosition(clip, transform.position);

        if (SceneManager.Instance.CurrentScene != null)
        {
            Statistics.Analytics.GetAbility(
                transform.position, ability,
                SceneManager.Instance.CurrentScene.tierIndex,
                SceneManager.Instance.CurrentScene.levelIndex);
        }

        // Other instant pickups always fire. Pay-to-win-only pickups fire only in pay-to-win mode.
        // All other pickups add count charges instead, so count 1 gives one more use.
        if (isInstant || isPaytowinOnly)
        {
            if (GameScript.Instance.IsPaytowin || !isPaytowinOnly)
            {
                GameScript.Instance.abilitiesController.ActivateInstantAbility(ability, direction);
            }
        }
        else
        {
            GameScript.Instance.abilitiesController.AbilityPickedUp(ability, count);
        }
    }

    private void OnDrawGizmos()
    {
        // The icon name is built from the enum value's name, so the default Stop ability uses
        // AbilityStop.png.
        Gizmos.DrawIcon(transform.position, "Ability" + ability + ".png");
    }

    protected override bool IsPickable()
    {
        if (isPaytowinOnly && !GameScript.Instance.IsPaytowin)
        {
            return false;
        }
        return base.IsPickable();
    }
}
