/*
 * Forwards animation event calls by name to the target via SendMessage.
 */
using UnityEngine;

public class AnimationMessanger : MonoBehaviour {

    [SerializeField]
    private Transform _target;
    public void callMethod(string methodName)
    {
        _target.SendMessage(methodName);
    }
}
