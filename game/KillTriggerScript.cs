using UnityEngine;

/// <summary>
/// Trigger volume around the playfield: a ball that enters it is out of bounds and dies with this
/// volume's death sound.
/// </summary>
public class KillTriggerScript : MonoBehaviour
{
    public EGameSound deathSound = EGameSound.EggDeath;

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody == null)
        {
            return;
        }
        if (!LayerManager.IsBall(other.attachedRigidbody.gameObject))
        {
            return;
        }
        GameScript.Instance.OutOfBounds(deathSound);
    }
}
