/*
 * A tappable bookmark tied to one section and to a list of related sections. Its ButtonMessage
 * sends "Flip" when tapped, which hands the bookmark to the scene's BookmarkManager. It is raised
 * or laid flat by playing one clip forwards or backwards, or by sampling a single frame of it. It
 * also shows download progress by giving its renderer a per-instance material whose cutoff
 * property follows the progress value.
 */
using UnityEngine;

[RequireComponent (typeof (ButtonMessage))]
public class Bookmark : MonoBehaviour
{ 
    [SerializeField] private EBookSection section;
    
    private BookmarkManager bookmarkManager;
    
    [SerializeField] private string animationClipName = "bookmark";
    [SerializeField] private Animation animController;
    [SerializeField] private bool isActive;
    [SerializeField] private EBookSection[] relatedSection;
    [SerializeField] private ReconditionsCounter counterItemChanged;
    
    [SerializeField] private string materialProgressPropertyName = "_Cutoff";
    [SerializeField] private Material notLoadedMaterial;
    private Material loadedMaterial;
    private Material lastMaterial;

    private SkinnedMeshRenderer bookmarkRenderer;
    
    public float AnimationLength
    {
        // Throws if the clip named in animationClipName is missing from animController.
        get { return animController[animationClipName].length; }
    }

    public EBookSection Section
    {
        get { return this.section; }
    }

    public EBookSection[] RelatedToSection
    {
        get { return this.relatedSection; }
    }

    /// <summary>
    /// Lazily falls back to the first ReconditionsCounter found in the children when none was
    /// assigned.
    /// </summary>
    public ReconditionsCounter CounterItemChanged
    {
        get
        {
            if (counterItemChanged == null)
            {
                counterItemChanged = this.GetComponentInChildren<ReconditionsCounter>();
            }

            return counterItemChanged;
        }
    }

    private void Awake()
    {
        CheckInit();
    }

    private void OnEnable()
    {
        CheckInit();
    }

    private bool isInit = false;
    /// <summary>
    /// Called from Awake, OnEnable and SetDownloadStatus; the isInit flag makes the work run only
    /// once, whichever call comes first.
    /// </summary>
    private void CheckInit()
    {
        if (isInit)
        {
            return;
        }
        
        isInit = true;

        if (!this.bookmarkManager)
        {
            this.bookmarkManager = GameObject.FindObjectOfType<BookmarkManager>();
        }

        if (!this.bookmarkRenderer)
        {
            SkinnedMeshRenderer[] comps = this.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            if (comps.Length > 0)
            {
                bookmarkRenderer = comps[0];
            }
            else
            {
                Debug.Log("Renderer not found ", this.gameObject);
            }
        }

        if (bookmarkRenderer != null)
        {
            // Keeps the renderer's original shared material as the template cloned for the loaded
            // state.
            this.loadedMaterial = bookmarkRenderer.sharedMaterial;
        }

        ButtonMessage buttonMessage = GetComponent<ButtonMessage>();
        // Routes taps to Flip below; this overwrites any message name set in the inspector.
        buttonMessage.messageWhenTapped = "Flip";
    }


    public void Flip()
    {
        this.bookmarkManager.Flip(this, false);
    }

    public void Activate(bool newState, bool instant = false)
    {
        if (instant)
        {
            InstantTo(newState);
        }
        else
        {
            AnimatedTo(newState);
        }
    }

    /// <summary>
    /// Returns early if already in the requested state. Going flat starts at the clip's end with
    /// speed -1 and plays back to time 0; raising plays forwards from 0, so the flat pose is the
    /// clip's first frame.
    /// </summary>
    public void AnimatedTo(bool isFlat)
    {
        AnimationState anim = animController[animationClipName];

        if (this.isActive == isFlat)
        {
            return;
        }

        anim.time = isFlat ? anim.length : 0f;
        anim.speed = isFlat ? -1 : 1;

        this.animController.Play(anim.name);
        this.isActive = isFlat;
    }

    /// <summary>
    /// Unlike AnimatedTo it does not compare with isActive. It poses the bookmark by enabling the
    /// state at full weight, sampling one frame and disabling it again, so the clip does not keep
    /// running.
    /// </summary>
    public void InstantTo(bool isFlat)
    {
        AnimationState anim = animController[animationClipName];

        anim.time = isFlat ? 0f : anim.length;

        anim.enabled = true;
        anim.weight = 1f;
        this.animController.Sample();
        anim.enabled = false;

        this.isActive = isFlat;
    }

    /// <summary>
    /// Starts true, so the first loaded call still clones a material because lastMaterial is null.
    /// </summary>
    private bool lastloaded = true;
    /// <summary>
    /// A new material instance is created only when the loaded flag changes or no material exists
    /// yet. Every call then writes the progress, clamped to 0–1, into the cutoff property. Example:
    /// a progress of 1.3 is written as 1.
    /// </summary>
    internal void SetDownloadStatus(bool loaded, float progress)
    {
        CheckInit();
        
        if(this.bookmarkRenderer != null)
        {
            if(loaded)
            {
                if (lastloaded != loaded || lastMaterial == null)
                {
                    var mat = new Material(loadedMaterial);
                    bookmarkRenderer.material = mat;
                    lastMaterial = mat;
                }
            }
            else
            {
                if (lastloaded != loaded || lastMaterial == null)
                {
                    var mat = new Material(notLoadedMaterial);
                    bookmarkRenderer.material = mat;
                    lastMaterial = mat;
                }
            }

            lastloaded = loaded;
            lastMaterial.SetFloat(this.materialProgressPropertyName, Mathf.Clamp01(progress));
        }
        else
        {
            Debug.LogWarning("(bookmarkRenderer == null)",gameObject);
        }
    }
}
