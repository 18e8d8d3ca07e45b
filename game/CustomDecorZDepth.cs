/*
 * Per-decoration depth range that DecorationsController uses in place of its defaults.
 */
using UnityEngine;

class CustomDecorZDepth : MonoBehaviour
{
    public float minZDepth;
    public float maxZDepth;
}
