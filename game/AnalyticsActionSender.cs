using UnityEngine;

/// <summary>
/// Add this script to object that you want to track
/// </summary>
class AnalyticsActionSender : MonoBehaviour
{
    /// <summary>
    /// Subclasses decide when to report; this sends the object's hierarchy path as an Action event.
    /// </summary>
    protected virtual void Send()
    {
        Statistics.Analytics.Action(gameObject);
    }
}
