/*
 * Fan that, while blowing, pushes rigidbodies in front of it during a shot, and animates its
 * wings, gear, wind sheet and sound. Update eases the wing spin toward the blow or idle speed and
 * drives the audio from that spin. OnTriggerStay applies the push, and OnAction switches blowing
 * on and off.
 */
using UnityEngine;

public class Blower : MonoBehaviour
{
    public GameObject windSheet;
    public RotateScript wings;
    public RotateScript gear;
    public float maxDistance = 10f;
    
    public float visualBlowSpeed = 720f;
    public float visualIdleSpeed = 100f;

    public bool blow = true;
    public float blowPower = 2f;
    public float windScroll = 1f;

	private AudioSource audioSource;

	void Start()
	{
		audioSource = audio;
	}

	void Update()
	{
        float targetWingSpeed = visualIdleSpeed;

        if (blow)
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }

            // Sound follows wing speed relative to full blow speed: at 360 of 720 degrees per
            // second, pitch is 0.25 and volume reaches its cap of 1.
            float speedRel = wings.yDegreesPerSecond / visualBlowSpeed;
            audioSource.pitch = speedRel * 0.5f;
            audioSource.volume = Mathf.Min(1, speedRel * 2f);

            targetWingSpeed = visualBlowSpeed;
            windSheet.renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(Time.timeSinceLevelLoad * -windScroll, 0));
            if (!windSheet.activeInHierarchy)
            {
                windSheet.SetActive(true);
            }
        }
        else 
        {
            if (audioSource.isPlaying)
            {
                float speedRel = wings.yDegreesPerSecond / visualBlowSpeed;
                audioSource.pitch = speedRel * 0.5f;
                audioSource.volume = Mathf.Min(1, speedRel * 2f);

                // With blowing off, the sound fades as the wings slow and stops once they fall
                // below a tenth of the blow speed.
                if (speedRel < 0.1f)
                {
                    audioSource.Stop();
                }
            }

            if (windSheet.activeInHierarchy)
            {
                windSheet.SetActive(false);
            }
        }

        // Each frame the wings close a fraction of the gap to the target, so speed changes
        // gradually; the gear turns the other way by the same step. From 100 toward 720 at 0.02 s
        // per frame, the first step adds 24.8.
        float wingAccel = targetWingSpeed - wings.yDegreesPerSecond;

        wings.yDegreesPerSecond += wingAccel * Time.deltaTime * 2 ;
        gear.zDegreesPerSecond -= wingAccel * Time.deltaTime * 2;
	}

	void OnTriggerStay (Collider other)
	{
        if (!GameScript.Instance.ShotIsInProgress)
        {
            return;
        }
        if (!blow)
        {
            return;
        }

        // Only bodies ahead along the blower's local X axis and within maxDistance are pushed. The
        // push points from the blower to the body and shrinks linearly with distance: at 2.5 of 10
        // it is 0.75 of blowPower.
        Vector3 fromThis = other.transform.position - transform.position;
        Vector3 dir = transform.rotation * new Vector3(1, 0, 0);

        float d = Vector3.Dot(fromThis, dir);
        if (d > 0 && d <= maxDistance)
        {
            float blowProgress = 1 - d / maxDistance;
            Vector3 force = fromThis.normalized * blowProgress * blowPower * Time.fixedDeltaTime;
			other.rigidbody.AddForce(force, ForceMode.VelocityChange);
        }
    }
	
	void OnAction (ActionType type)
	{
		blow = !blow;
	}
}
