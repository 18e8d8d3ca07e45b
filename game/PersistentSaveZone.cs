/*
 * Records its waypoint index as passed in Persistence when the attached action zone fires. It also
 * runs in edit mode, where Update replaces an unset index of -1 with the current count of save
 * zones in the scene.
 */
using UnityEngine;

[RequireComponent(typeof(ActionGameZone))]
[ExecuteInEditMode]
public class PersistentSaveZone : MonoBehaviour
{
    [SerializeField]
    private ActionGameZone gameZone;

	[SerializeField]
    public int index = -1;

	void Start ()
	{
		if (gameZone == null)
		{
            gameZone = GetComponent<ActionGameZone>();
		}
	    gameZone.OnFireEvent += OnFireEvent;
	}

	void OnFireEvent(ActionGameZone actionGameZone)
	{
		Persistence.SetWaypointPassed(index, true);
	}

	void Update()
	{
		if (index == -1)
		{
			index = FindObjectsOfType(typeof(PersistentSaveZone)).Length;
		}
	}
}
