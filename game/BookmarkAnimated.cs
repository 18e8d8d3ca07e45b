/*
 * Shows or hides a bookmark by playing one of two configured clips, or by jumping straight to a
 * clip's end pose. The collider is enabled on show and disabled on hide, so hidden bookmarks stop
 * taking taps. BookmarkAnimationInfo holds the clip name and speed, and the sign of the speed
 * decides whether playback runs from normalized time 0 to 1 or from 1 to 0. If a configured clip
 * name is not found, the first clip on the Animation is used instead, and its name is written back
 * into the info.
 */
using UnityEngine;

[RequireComponent(typeof (Animation))]
class BookmarkAnimated : MonoBehaviour, IShowable
{
    [SerializeField] private BookmarkAnimationInfo show;
    [SerializeField] private BookmarkAnimationInfo hide;
    
    private Animation animation;
    private Collider collider;

    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
    }
    
    /// <summary>
    /// Re-run on every Awake and OnEnable; it also repairs the clip names through
    /// CheckAnimationName.
    /// </summary>
    private void Init()
    {
        animation = GetComponent<Animation>();
        collider = this.GetComponentInChildren<Collider>();
        CheckAnimationName(hide);
        CheckAnimationName(show);
    }

    public void Show(bool instant)
    {
        Play(instant, this.show);
        this.collider.enabled = true;
    }

    public void Hide(bool instant)
    {
        Play(instant, this.hide);
        this.collider.enabled = false;
    }

    /// <summary>
    /// Gives the real-time duration. Example: a 2 second clip at speed -2 takes 1 second.
    /// </summary>
    public float TimeToHide()
    {
        if (animation == null)
        {
            Init();
        }
        return animation[hide.name].length / Mathf.Abs(hide.speed);
    }
    public float TimeToShow()
    {
        if (animation == null)
        {
            Init();
        }
        return animation[show.name].length / Mathf.Abs(show.speed);
    }

    private void Play(bool instant, BookmarkAnimationInfo anim)
    {
        if (animation == null)
        {
            Init();
            if (animation == null)
            {
                Debug.LogError("(animation == null)", gameObject);
                return;
            }
        }
        var state = CheckAnimationName(anim);
        
        // The configured speed is applied before either branch, so its sign also sets the
        // direction of playback.
        state.speed = anim.speed;
        if (instant)
        {
            // Instant mode samples the end pose (time 1 for a forward clip, 0 for a reversed one)
            // and disables the state afterwards so it does not keep playing.
            state.normalizedTime = anim.finish;
            state.weight = 1f;
            state.enabled = true;
            this.animation.Sample();
            state.enabled = false;
        }
        else
        {
            state.normalizedTime = anim.start;
            this.animation.Play(state.name);
            
        }
    }

    /// <summary>
    /// When the name is missing, the first state on the Animation is used and the info is renamed
    /// to it; with no clips at all it logs a warning and returns null.
    /// </summary>
    private AnimationState CheckAnimationName(BookmarkAnimationInfo anim)
    {
        AnimationState state = animation[anim.name];
        if (state == null)
        {
            var k = animation.GetEnumerator();
            if(k.MoveNext() && k.Current != null)
            {
                state = k.Current as AnimationState;
                anim.name = state.name;
            }
            else
            {
                Debug.LogWarning("Animation " + anim.name + " is null!", this.gameObject);
            }
        }

        return state;
    }
}

[System.Serializable]
class BookmarkAnimationInfo
{
    public string name;
    public float speed;

    /// <summary>
    /// Start and finish are normalized times: a positive speed runs from 0 to 1, while zero or a
    /// negative speed runs from 1 to 0.
    /// </summary>
    public float start
    {
        get { return speed > 0 ? 0f : 1; }
    }
    
    public float finish
    {
        get { return speed > 0 ? 1f : 0; }
    }
}
