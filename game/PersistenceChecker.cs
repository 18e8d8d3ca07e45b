/*
 * On start, destroys objectToDestroy when Persistence already records the waypoint index of this
 * object's save zone as passed.
 */
using UnityEngine;

[RequireComponent(typeof(PersistentSaveZone))]
public class PersistenceChecker : MonoBehaviour
{
    public GameObject objectToDestroy;

    void Start()
    {
        PersistentSaveZone saveZone = GetComponent<PersistentSaveZone>();
	    if (Persistence.IsWaypointPassed(saveZone.index))
	    {
	        Destroy(objectToDestroy);
	    }
	}
}
