/*
 * Spawns one copy of the assigned prefab each time Create is called.
 */
using UnityEngine;

public class CreateGoFromPrefab : MonoBehaviour
{
    public GameObject prefab;

    public void Create()
    {
        Instantiate(prefab);
    }
}
