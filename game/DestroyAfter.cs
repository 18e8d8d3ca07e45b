/*
 * Destroys its game object lifeTime seconds after Start. SheduleDestuction adds a second coroutine
 * timer with its own delay, and whichever timer runs out first destroys the object.
 */
using System.Collections;
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    [SerializeField] protected float lifeTime = 5;

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    public void SheduleDestuction(float ttl)
    {
        StartCoroutine(DestroyAfterCoroutine(ttl));
    }

    protected IEnumerator DestroyAfterCoroutine(float ttl)
    {
        yield return new WaitForSeconds(ttl);
        Destroy(gameObject);
    }

}
