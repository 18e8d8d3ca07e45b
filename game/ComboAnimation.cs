/*
 * Shows a combo counter next to the current ball when several feathers are collected.
 * StartAnimation runs a coroutine that scales the label in, punches it once per extra feather
 * while updating its multiplier and bonus text, and then flies it to a final point. The tween's
 * completion calls SelfDestroy, which spawns a finish effect there. Update keeps the label over
 * the ball every frame, and Reset stops the sequence and hides the label.
 */
using UnityEngine;
using System.Collections;

public class ComboAnimation : MonoBehaviour
{
    [SerializeField]
    private Vector3 comboLabelOffset = Vector3.one;
    [SerializeField]
    private GameObject[] effectsOnFinish;
    [SerializeField]
    private TextMesh comboLabel;
    [SerializeField]
    private Transform finalPositionTransform;
    [SerializeField]
    private AudioSource comboTickSource;
    [SerializeField]
    private AudioSource comboToPointSource;
    [SerializeField]
    private float flyInAnimationTime = 0.2f;
    [SerializeField]
    private float flyOutAnimationTime = 0.6f;
    [SerializeField]
    private iTween.EaseType flyAnimationEaseType = iTween.EaseType.easeOutCirc;
    [SerializeField]
    private Vector3 flyAnimationTargetScale = new Vector3(0.25f, 0.25f, 0.25f);
    [SerializeField]
    private Vector3 punchScale = new Vector3(0.5f, 0.5f, 0.5f);
    [SerializeField]
    private float punchTime = 0.2f;
    [SerializeField]
    private iTween.EaseType punchEaseType = iTween.EaseType.easeInOutBounce;

    private Vector3 defaultComboScale;
    private int effectIndex;
   
    private void Update() {
        if (GameScript.Instance) {
            var distance = 10.0f;
            
            // Projects the ball to screen space through the main camera, then takes the point 10
            // units along the UI camera's ray through that pixel, so the label sits over the ball
            // in UI space.
            comboLabel.transform.position = GameScript.Instance.Gui.UICamera.ScreenPointToRay(Camera.main.WorldToScreenPoint(GameScript.Instance.CurrentBall.transform.position)).GetPoint(distance) + comboLabelOffset;
        }
    }

    public void StartAnimation(int feathers)
    {
        // The coroutine is started by method name so that Reset can stop it by the same name;
        // Unity's string-based StopCoroutine only stops coroutines that were started that way.
        StartCoroutine(Utils.GetFunctionName(new System.Func<int, IEnumerator>(CollectComboCoroutine)),feathers);
    }
    
    public void Reset() {
        // Unity also calls a method named Reset in the editor when the component is added or
        // reset.
        StopCoroutine(Utils.GetFunctionName(new System.Func<int, IEnumerator>(CollectComboCoroutine)));
        comboLabel.transform.localScale = Vector3.zero;
        comboLabel.gameObject.SetActive(false);
        
        iTween.Stop(comboLabel.gameObject);
    }
    
    private IEnumerator CollectComboCoroutine(int feathers) {
        // A single feather is no combo, so nothing is shown.
        if(feathers <= 1)
            yield break;

        yield return new WaitForSeconds(StartComboEffect());
        // The label already reads x2 after the scale-in. Each pass punches the label and shows
        // count i, so 4 feathers give punches for 2, 3 and 4, each lasting punchTime.
        for(var i = 2; i <= feathers; i++) {
            // Stopping the previous tween and waiting a frame lets the new punch start from a
            // settled label.
            iTween.Stop(comboLabel.gameObject);
            
            yield return new WaitForEndOfFrame();
            var time = DoPunchEffect();
            
            SetLabelText(i);

            comboTickSource.Play();
            yield return new WaitForSeconds(time);
        }
        
        // Picks the finish effect by feather count, capped at the last entry: with three effects
        // and 5 feathers, the index is 2.
        effectIndex = this.effectsOnFinish != null ? Mathf.Clamp (feathers, 0, effectsOnFinish.Length - 1) : 0;
        
        yield return new WaitForSeconds(FlyToFinalPosition());
    }
    
     private void SetLabelText(int feathers) {
        if(comboLabel)
        {
            int score = 0;
            int scoreForFeather = Profile.GetScoreForFeather();

            // The bonus sums, for each count from 2 up, how much the nth feather scores above a
            // plain feather.
            for (int i = 2; i <= feathers; i++)
                score += Profile.GetScoreForNFeather(i) - scoreForFeather;

            comboLabel.text = string.Format("<quad material=1/><size=30>x</size>{0} +{1} ", feathers, score);
        }
    }
    
    private float DoPunchEffect() {
        // Resetting to the default scale first keeps successive punches from compounding.
        comboLabel.transform.localScale = defaultComboScale;

        var tweenParameters = new Hashtable();
        tweenParameters["time"] = punchTime;
        tweenParameters["amount"] = punchScale;
        tweenParameters["easetype"] = punchEaseType;
        tweenParameters["ignoretimescale"] = true;
        
        iTween.PunchScale(comboLabel.gameObject, tweenParameters);

        return punchTime;
    }
    
    private float StartComboEffect() {
        // Starting from zero scale makes the label grow to the scale captured in Start.
        comboLabel.transform.localScale = Vector3.zero;
        comboLabel.gameObject.SetActive(true);
        
        SetLabelText(2);
        
        var tweenParameters = new Hashtable();
        tweenParameters["time"] = flyInAnimationTime;
        tweenParameters["scale"] = defaultComboScale;
        tweenParameters["easetype"] = punchEaseType;
        tweenParameters["ignoretimescale"] = true;
        
        iTween.ScaleTo(comboLabel.gameObject, tweenParameters);
        
        return flyInAnimationTime;
    }
    
    private float FlyToFinalPosition() {
        comboToPointSource.Play();
        
        var tweenParameters = new Hashtable();
        tweenParameters["time"] = flyOutAnimationTime;
        tweenParameters["position"] = finalPositionTransform.position;
        // When the move completes, iTween calls SelfDestroy by name on this object.
        tweenParameters["oncomplete"] = Utils.GetActionName(new System.Action(SelfDestroy));
        tweenParameters["oncompletetarget"] = gameObject;
        tweenParameters["easetype"] = flyAnimationEaseType;
        tweenParameters["ignoretimescale"] = true;

        iTween.MoveTo(comboLabel.gameObject, tweenParameters);
        // Shrinks the label over the same time as the move.
        iTween.ScaleTo(comboLabel.gameObject, flyAnimationTargetScale, (float) tweenParameters["time"]);
        
        return flyOutAnimationTime;
    }
    
    private void Start() {
        if(!finalPositionTransform && GameScript.Instance)
            finalPositionTransform = GameScript.Instance.Gui.FinalPointTransform;
         
        // Captured before any animation changes the label, so this is the inspector scale;
        // StartComboEffect and DoPunchEffect depend on it.
        defaultComboScale = comboLabel.transform.localScale;
    }
    
    public void SelfDestroy() {
        if(effectsOnFinish != null) {
            // Only the spawned effect is destroyed, after its particle system's duration. This
            // object stays, and the label is left hidden.
            comboLabel.gameObject.SetActive(false);
            
            // The clone is placed at the final point with an identity local transform and moved to
            // the UI layer, so it renders with the interface.
            var clone = (GameObject) Instantiate(effectsOnFinish[effectIndex]);
            
            clone.transform.parent = finalPositionTransform;
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localRotation = Quaternion.identity;
            clone.transform.localScale = Vector3.one;
            
            clone.layer = LayerMask.NameToLayer("UI");
            
            Destroy(clone, clone.particleSystem.duration);
        }        
    }

    internal float GetTime(int feathersCount)
    {
        // Total time for a given count: with the defaults 0.2, 0.2 and 0.6, four feathers give 0.2
        // + 0.8 + 0.6 = 1.6 seconds.
        return flyInAnimationTime + punchTime*feathersCount + flyOutAnimationTime;
    }
}
