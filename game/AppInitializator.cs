/*
 * Keeps one initializer alive across scene loads. The first instance adopts an existing
 * ApplicationManager or spawns the manager prefab under itself, and later copies destroy their
 * GameObject.
 */
using UnityEngine;

public class AppInitializator : MonoBehaviour {

    private static bool isInitialited;
    [SerializeField]
    private GameObject managerPrefab;
    public GameObject manager;
    public void Awake()
    {
        if (isInitialited)
        {
            Destroy(gameObject);
            return;
        }
        isInitialited = true;
        DontDestroyOnLoad(this);
        var app = FindObjectOfType<ApplicationManager>();
        if (app != null)
        {
            manager = app.gameObject;
        }
        else
        {
            manager = Instantiate(managerPrefab) as GameObject;
            // Parenting under this persistent object carries a spawned manager across scene loads
            // as well.
            manager.transform.parent = transform;
        }
    }
}
