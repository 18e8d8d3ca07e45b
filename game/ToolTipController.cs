/*
 * Shows a tooltip and its shadow copy for life_time seconds of real time. Update animates the
 * scale and fades the alpha, then hides the tooltip. The priority gate lets a shown text be
 * replaced only by an equal or higher priority until it expires and currentPriority returns to -1.
 */
using UnityEngine;

public class ToolTipController : MonoBehaviour {
    public TextMesh tooltip;
    public TextMesh shadowTooltip;
    Vector3 tooltipScale;

    bool isImportant;
    float pointsTextTimer;
    [SerializeField]
    float life_time = 1.7f;

    /// <summary>
    /// Currently active priority.
    /// -1 means there is no active priority and any priority is acceptable.
    /// </summary>
    int currentPriority = -1;

    void Start(){
        tooltipScale = tooltip.transform.localScale;
        tooltip.gameObject.SetActive(false);
    }
    
    public void ShowText(string text, bool important, int priority = 0)
    {
        // Empty text, or a priority lower than the one currently showing, is dropped without
        // touching the current tooltip.
        if (string.IsNullOrEmpty(text) || currentPriority > priority)
        {
            return;
        }

        isImportant = important;
        tooltip.text = text;
        shadowTooltip.text = text;
        pointsTextTimer = life_time;
        currentPriority = priority;
        tooltip.gameObject.SetActive(true);
    }

    /// <summary>
    /// This overload skips the priority check and keeps isImportant from the previous call.
    /// </summary>
    public void ShowText(EText text, int priority = 0)
    {
        Text.GetText(text).SetText(tooltip);
        Text.GetText(text).SetText(shadowTooltip);
        pointsTextTimer = life_time;
        currentPriority = priority;
        tooltip.gameObject.SetActive(true);
    }

    void IncreaseTween(){

    }
    
    public void Update(){
        if (pointsTextTimer <= 0) { return; }
        
         // cur_time drops from 1 to 0 over the first second. For example, with life_time 1.7 and
         // 1.6 left it is 0.9, and the scale lerp factor (1 - 0.9) * 10 = 1 has already brought
         // the scale from 1.5 down to 1.
         float cur_time = 1- Mathf.Clamp(life_time - pointsTextTimer, 0, 1);
         // Alpha stays 1 and then fades out over the last 0.15 seconds.
         float alpha = Mathf.Min(pointsTextTimer / 0.15f, 1); 
         float scale = Mathf.Lerp(1.5f, 1, (1 - cur_time) * 10);        
         

         // The wobble is nonzero only while cur_time is above 0.75, which is the first 0.25
         // seconds.
         scale +=  Mathf.Sin(pointsTextTimer*40) * 0.5f *  Mathf.Max(cur_time-0.75f, 0);

         tooltip.transform.localScale = tooltipScale * scale * (isImportant ? 1.3f : 0.8f);
         
         MathUtils.SetColor(tooltip.gameObject, new Color(1, 1, 1, alpha));
         MathUtils.SetColor(shadowTooltip.gameObject, new Color(0, 0, 0, alpha));
         
         pointsTextTimer -=  TimeManager.Instance.DeltaRealTime;

         if (pointsTextTimer > 0){ return; }
         
         tooltip.gameObject.SetActive(false);
         // Resetting the priority lets any later text show again.
         currentPriority = -1;
    }
}
