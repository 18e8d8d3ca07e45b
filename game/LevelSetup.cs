/*
 * Component with no members; ExecuteInEditMode makes it also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelSetup : MonoBehaviour {
}
