using UnityEngine;

/// <summary>
/// Destroys its object once none of its particle systems has particles left.
/// </summary>
public class DestroyAfterParticlesEnded : MonoBehaviour
{
    void LateUpdate()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            if (ps.IsAlive())
                return;
        }
        Destroy(gameObject);
    }
}
