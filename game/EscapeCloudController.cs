/*
 * Lets Escape react only while the assigned show/hide object is away from its hide position, and
 * never when none is assigned.
 */
using Common.Helpers;
using UnityEngine;

public class EscapeCloudController : EscapeButtonController
{
    [SerializeField]
    private ShowHideObject m_ShowHideObject;

    protected override bool IsEnabled
    {
        get
        {
            return m_ShowHideObject != null ? !m_ShowHideObject.IsAtHidePosition : false;
        }
    }
}
