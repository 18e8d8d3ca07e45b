/*
 * Send starts a coroutine that turns every ButtonMessage off for pauseTime seconds and then back
 * on; a pauseTime of zero or less does nothing.
 */
using System.Collections;

using UnityEngine;

class ButtonsDisableForTime : MonoBehaviour
{
    public float    pauseTime;

    bool hasDisabled;

    public void Send()
    {
        StartCoroutine( SendCoroutine() );
    }

    System.Collections.IEnumerator SendCoroutine() 
    {
        if ( pauseTime > 0 ) {
            hasDisabled =   true;
            ButtonMessage.Enable(false);
            yield return new WaitForSeconds( pauseTime );
            ButtonMessage.Enable(true);
            hasDisabled =   false;
        }
    }

    /// <summary>
    /// A destroyed object's coroutine stops mid-wait, so hasDisabled lets OnDestroy turn the
    /// buttons back on.
    /// </summary>
    void OnDestroy()
    {
        if ( hasDisabled ){
            ButtonMessage.Enable(true);
        }
    }
}
