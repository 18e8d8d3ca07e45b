/*
 * Forwards a button's Send call to the assigned ScaleAnimation by calling its Scale method.
 */
using UnityEngine;

public class ButtonSendScale : MonoBehaviour
{
    public ScaleAnimation scaleAnimation;
    
    public void Send()
    {
        scaleAnimation.Scale();
    }
}
