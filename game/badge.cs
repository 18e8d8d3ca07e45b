/*
 * Component with no members that marks the objects it is attached to.
 */
using UnityEngine;

public class badge : MonoBehaviour
{
}
