/*
 * Button that, when tapped, sends a named Unity message to a chosen receiver. An explicit override
 * object comes first; otherwise receiverType picks the game singleton, the application singleton
 * or this GameObject. A global switch inherited from ButtonScaledBase can mute all such buttons.
 */
using UnityEngine;

public class ButtonMessage : ButtonScaledBase {
    
    public new static void Enable(bool enable)
    {
        ButtonScaledBase.Enable(enable);
    }
    
    public GameObject overrideReceiver = null;
    public ReceiverType receiverType = ReceiverType.Self;
    public string messageWhenTapped = "Send";
    protected override void Fire ()
    {
        // This check comes before base.Fire, so a disabled button plays no sound and no bounce.
        if(!ButtonScaledBase.isEnabled)
            return;
        
        base.Fire ();
        // An empty message name still gives sound and bounce but sends nothing.
        if (string.IsNullOrEmpty (messageWhenTapped))
            return;
        if (overrideReceiver != null)
            overrideReceiver.SendMessage (messageWhenTapped);
        else if (receiverType == ReceiverType.StaticDirector)
            SendToDirector ();
        else if (receiverType == ReceiverType.StaticGameScript)
            SendToGame();
        else
            gameObject.SendMessage (messageWhenTapped);
    }

    void SendToGame()
    {
        GameScript.Instance.SendMessage(messageWhenTapped);
    }

    void SendToDirector ()
    {
        
        ApplicationManager.Instance.SendMessage(messageWhenTapped);
        Debug.LogWarning(string.Format("Send events from {0} to static director, message name: {1}", gameObject.Hierarchy(), messageWhenTapped));
    }
}
