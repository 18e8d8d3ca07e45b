/*
 * Turns an Escape key press into one SendMessage call and lets only one of several active
 * controllers react to each press. In Update, each enabled instance that sees the key go down
 * claims the shared static EventUsedBy slot if the slot is empty or holds a lower queue type. In
 * LateUpdate, or in OnDisable, a flagged instance checks that it still owns the slot, clears it,
 * and sends m_Message. The message goes to m_Receiver, the application manager, the game script or
 * its own GameObject. Subclasses gate the whole behaviour through IsEnabled.
 */
using UnityEngine;

/// <summary>
/// Компонент позволяющий использовать кнопку Escape на любой платформе
/// </summary>
public class EscapeButtonController : MonoBehaviour
{
    #region Inspector Property

    /// <summary>
    /// Used only when m_Receiver is null; StaticDirector and StaticGameScript pick those
    /// singletons, and any other value sends to this GameObject.
    /// </summary>
    public ReceiverType m_ReceiverType = ReceiverType.Self;
    public GameObject m_Receiver;
    public string m_Message = "Hide";
   
    /// <summary>
    /// Compared by enum order, so a larger value outranks a smaller one for the same press.
    /// </summary>
    public EscapeButtonReactionQueueType QueueType = EscapeButtonReactionQueueType.Cloud;

    #endregion

    /// <summary>
    /// Set when this instance claims a press and cleared by the next DoAction.
    /// </summary>
    private bool isReacted;
    /// <summary>
    /// Shared by every instance: holds the queue type that owns the pending press, or null when no
    /// instance owns it.
    /// </summary>
    public static EscapeButtonReactionQueueType? EventUsedBy
    {
        get;
        set;
    }

    #region Базовые функции

    protected virtual bool IsEnabled
    {
        get { return true; }
    }

    private void Update()
    {
        if (IsEnabled)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Example: a Cloud controller claims first, then a higher type overwrites the
                // slot. The Cloud controller keeps its flag, but later finds it no longer owns the
                // slot and does nothing. An equal type cannot displace the first claimer.
                if (!EventUsedBy.HasValue || EventUsedBy.Value < QueueType)
                {
                    EventUsedBy = QueueType;
                    isReacted = true;
                }
            }
        }
    }

    /// <summary>
    /// Acting in LateUpdate lets every instance's Update compete for the press before any of them
    /// sends.
    /// </summary>
    private void LateUpdate()
    {
        DoAction();
    }

    private void DoAction()
    {
        if (isReacted)
        {
            // Reset first, so the flag is used up even when another controller holds the slot.
            isReacted = false;
            if (EventUsedBy.HasValue)
            {
                if (QueueType == EventUsedBy.Value)
                {
                    // Clearing the slot before sending frees it for the next press. Lower-ranked
                    // instances that act later in the frame then see no owner.
                    EventUsedBy = null;
                    if (m_Receiver != null)
                        m_Receiver.SendMessage(m_Message);
                    else
                        if (m_ReceiverType == ReceiverType.StaticDirector)
                            SendToDirector();
                    else if (m_ReceiverType == ReceiverType.StaticGameScript)
                        SendToGame();
                    else
                        gameObject.SendMessage(m_Message);
                }
            }
        }      
    }

    /// <summary>
    /// Если думаешь, что произойдет логическая ошибка при работе с SendMessage в методах OnEnable, в дисейбле отправляем нашу команду
    /// </summary>
    private void OnDisable()
    {        
        // A disabled behaviour gets no LateUpdate, so a pending press is delivered here instead.
        DoAction();
    }

    #endregion

    #region Тоже базовые методы

    private void SendToGame()
    {
        GameScript.Instance.SendMessage(m_Message);
    }

    private void SendToDirector()
    {
        ApplicationManager.Instance.SendMessage(m_Message);
        // Each send to the director is also logged as a warning with the sender's hierarchy path
        // and the message name.
        Debug.LogWarning(string.Format("Send events from {0} to static director, message name: {1}",
            gameObject.Hierarchy(),m_Message));
    }

    #endregion
}
