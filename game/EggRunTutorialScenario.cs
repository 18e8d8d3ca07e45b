/*
 * Tutorial scenario shown through Tutorial.Show as soon as it starts.
 */
using UnityEngine;

class EggRunTutorialScenario : TutorialScenario
{
	private void Start()
	{
		Tutorial.Show(this);
	}
}
