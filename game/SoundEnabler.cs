/*
 * Component that offers a public SwitchMusic callback taking no arguments.
 */
using UnityEngine;

public class SoundEnabler : UnityEngine.MonoBehaviour
{
	public void SwitchMusic ()
	{
	}
}
