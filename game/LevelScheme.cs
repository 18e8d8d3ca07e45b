/*
 * Component holding one public integer, settable in the Inspector.
 */
using UnityEngine;

public class LevelScheme : MonoBehaviour {
	public int levelScheme;
}
