/*
 * Animates an idle bird's head, eyelids and beak on the fixed timestep. FixedUpdate counts down a
 * random interval, then ChangePose picks one of four poses: turn toward a nearby random point,
 * blink twice, tweet, or turn toward the main camera. A head turn blends from the previous
 * interest point to the new one through a Spring. A separate blink timer closes and reopens the
 * eyelids, possibly several times in a row. Awake must capture the head's local pose before
 * ResetHead or a tweet restores it.
 */
using UnityEngine;

public class CharacterScript : MonoBehaviour
{
    enum Behavior
    {
        None,
        TurnToInterest,
        Tweet
    }

    /// <summary>
    /// Set by LookAt; once usePendingLookat is on, every pose change becomes a turn toward this
    /// point.
    /// </summary>
    public Vector3 pendingLookat;
    public bool preventSamePoseTwice = false;
    public float headDamping = 0.2f;
    public float headStiffness = 10f;
    public Transform head;
    public Transform eyelids;
    public Transform beak;
    public float randomLookatHeight = 0.3f;

    public float tweetBob = 0.1f;
    public float tweetTime = 0.2f;
    public float blinkDelayWhenTurning = 0.5f;
    public float blinkTime = 0.1f;
    public float blinkInterval = 0.2f;
    public float turnHeadBob = 2f;
    public float headTurnSpeed = 0.3f;

    public float minTime = 0.5f;
    public float maxTime = 2f;
    public float headLean = 45f;
    public float maxHeadTurn = 45f;

    public bool changePoseAutomatically = true;

    public bool random = true;
    public Vector3 interestPoint = new Vector3(0, 0, 0);
    private Vector3 currentLookat = new Vector3(0, 0, 0);
    private Behavior state;

    /// <summary>
    /// Gaze target before the current turn; the spring blends away from it.
    /// </summary>
    private Vector3 prevPOI;
    Vector3 originalHeadPos;
    Quaternion originalHeadRotation;

    /// <summary>
    /// Last chosen pose; -1 means none, so sequential mode starts at pose 0.
    /// </summary>
    private int lastRandomValue = -1;

    private float timeLeftToNextPose = 0f;
    private float lean;
    private Spring spring = new Spring();
    private bool blinkWait;
    private float blinkTimer;
    private int blinksLeft;
    private float tweetTimer;
    private bool usePendingLookat;

    void Awake()
    {
        originalHeadPos = head.localPosition;
        originalHeadRotation = head.localRotation;
    }

    void Start()
    {
        // The first gaze target is one unit along world +X from the head.
        interestPoint = head.position + new Vector3(1, 0, 0);
        currentLookat = interestPoint;
    }

    /// <summary>
    /// Restores the pose captured in Awake, cancels the current behavior, waits the full maxTime
    /// before the next pose, and blinks once.
    /// </summary>
    public void ResetHead()
    {
        head.localPosition = originalHeadPos;
        head.localRotation = originalHeadRotation;
        state = Behavior.None;
        timeLeftToNextPose = maxTime;
        Blink(1);
    }

    void LookAt(Vector3 point)
    {
        pendingLookat = point;
        usePendingLookat = true;
    }

    void FixedUpdate()
    {
        if (changePoseAutomatically)
        {
            if (timeLeftToNextPose <= 0)
            {
                // The next interval is uniform between minTime and maxTime; e.g. the defaults with
                // Random.value 0.4 give 0.5 + 0.4 * 1.5 = 1.1 s.
                timeLeftToNextPose = Random.value * (maxTime - minTime) + minTime;
                ChangePose();
            }
            else
            {
                timeLeftToNextPose -= Time.fixedDeltaTime;
            }
        }
        switch (state)
        {
            case Behavior.TurnToInterest:
                LookToInterestPoint();
                break;
            case Behavior.Tweet:
                UpdateTweet();
                break;
        }

        UpdateBlink();
    }

    void LookToInterestPoint()
    {
        spring.Update(Time.fixedDeltaTime);

        // A spring value of 0 keeps the previous gaze and 1 reaches interestPoint.
        currentLookat = prevPOI + (interestPoint - prevPOI) * spring.Value;
        Vector3 direction = currentLookat - head.position;

        Quaternion q = Quaternion.LookRotation(direction, Vector3.up);
        Quaternion offset = Quaternion.Euler(-90, 0, 0);
        Quaternion lean = Quaternion.Euler(0, this.lean, 0);
        q = q * offset * lean;
        head.rotation = q;
        // The head is pushed back along local Z by up to turnHeadBob as a turn begins, and the
        // push shrinks to zero as the spring value reaches 1.
        Vector3 headBob = new Vector3(0, 0, (1 - spring.Value) * -turnHeadBob);
        head.localPosition = originalHeadPos + headBob;
    }

    /// <summary>
    /// Two phases share blinkTimer. With blinkWait off the eyes stay closed until the timer runs
    /// out, then they open and a blinkInterval wait starts. When that wait ends, any remaining
    /// blinks begin again.
    /// </summary>
    void UpdateBlink()
    {
        if (!blinkWait)
        {
            if (blinkTimer <= 0)
            {
                eyelids.localRotation = Quaternion.identity;
                blinkWait = true;
                blinkTimer = blinkInterval;
            }
        }
        else
        {
            if (blinkTimer <= 0)
            {
                blinkWait = false;
                if (blinksLeft > 0)
                {
                    Blink(blinksLeft);
                }
            }
        }
        blinkTimer -= Time.fixedDeltaTime;
    }

    void Blink(int num)
    {
        Blink(num, 0);
    }

    /// <summary>
    /// A positive delay waits with eyes open first and keeps the full count; otherwise the eyes
    /// close now and one blink is used up. e.g. Blink(2) closes, opens after blinkTime, waits
    /// blinkInterval, then closes once more.
    /// </summary>
    void Blink(int num, float delay)
    {
        blinkWait = delay > 0;
        blinkTimer = blinkWait ? delay : blinkTime;

        if (blinkWait == false)
        {
            eyelids.localRotation = Quaternion.Euler(180, 0, 0);
            blinksLeft = num - 1;
        }
        else
        {
            blinksLeft = num;
        }
    }

    /// <summary>
    /// Puts the beak and head back once tweetTime has elapsed.
    /// </summary>
    void UpdateTweet()
    {
        if (tweetTimer <= 0)
        {
            beak.localRotation = Quaternion.identity;
            head.localPosition = originalHeadPos;
        }
        else
        {
            tweetTimer -= Time.fixedDeltaTime;
        }
    }

    void Tweet()
    {
        beak.localRotation = Quaternion.Euler(50, 0, 0);
        head.localPosition = originalHeadPos + new Vector3(0, 0, tweetBob);
        tweetTimer = tweetTime;
        // Needs an AudioSource on the same GameObject.
        GetComponent<AudioSource>().Play();
    }

    void FindInterestPoint(bool camera)
    {
        prevPOI = interestPoint;
        spring.stiffness = headStiffness;
        spring.damping = headDamping;
        // Each new target restarts the spring, so every turn blends from prevPOI from the
        // beginning.
        spring.Reset();

        if (camera)
        {
            interestPoint = Camera.main.transform.position;
            // The target is one unit from the head toward the camera, not the camera position
            // itself.
            interestPoint = head.position + (interestPoint - head.position).normalized;

            // Rounding Random.value * 4 gives 0 and 4 an eighth of the time each and 1 to 3 the
            // other three quarters, so a quarter of camera looks lean the head to one side.
            switch (Mathf.RoundToInt(Random.value * 4))
            {
                case 0:
                    lean = headLean;
                    break;
                case 1:
                case 2:
                case 3:
                    lean = 0;
                    break;
                case 4:
                    lean = -headLean;
                    break;
            }
        }
        else
        {
            if (!usePendingLookat)
            {
                Vector3 randomHeadTurn = interestPoint - head.position;
                randomHeadTurn = randomHeadTurn.normalized;
                // Turns the current gaze direction by 0 to maxHeadTurn degrees around Y, then
                // fixes its height at randomLookatHeight above the head.
                randomHeadTurn = Quaternion.Euler(0, Random.value * maxHeadTurn, 0) * randomHeadTurn;
                randomHeadTurn.y = randomLookatHeight;
                interestPoint = head.position + randomHeadTurn;

            }
            else
            {
                interestPoint = pendingLookat;
            }
            lean = 0;
        }
    }

    void ChangePose()
    {
        int r;
        if (random)
        {
            while (true)
            {
                // Rounding Random.value * 3 makes 1 and 2 twice as likely as 0 and 3; with
                // preventSamePoseTwice the roll repeats until it differs from the last pose.
                r = Mathf.RoundToInt(Random.value * 3);

                if (r != lastRandomValue || !preventSamePoseTwice)
                    break;
            }
        }
        else
        {
            // Sequential mode cycles through 0, 1, 2, 3.
            r = (lastRandomValue + 1) % 4;
        }
        if (usePendingLookat)
        {
            r = 0;
        }

        ChangePose(r);
    }

    void ChangePose(int r)
    {
        switch (r)
        {
            case 0:
                FindInterestPoint(false);
                Blink(1, blinkDelayWhenTurning);
                state = Behavior.TurnToInterest;
                break;
            case 1:
                state = Behavior.None;
                Blink(2);
                break;
            case 2:
                state = Behavior.Tweet;
                Tweet();
                break;
            // Pose 3, or any other value, turns toward the camera.
            default:
                FindInterestPoint(true);
                Blink(1, blinkDelayWhenTurning);
                state = Behavior.TurnToInterest;
                break;
        }
        lastRandomValue = r;
    }
}
