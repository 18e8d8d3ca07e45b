/*
 * Rolls a TextMesh number from its shown value toward target and displays the rounded result.
 * Linear mode moves at speed units per real second; otherwise it closes a share of the remaining
 * gap each frame. A linear roll plays the attached audio at most once per 0.05 s. Reset jumps
 * straight to a value without rolling.
 */
using UnityEngine;

[RequireComponent (typeof(TextMesh))]
public class NumberRoller : MonoBehaviour 
{
    public bool linear = true;
    public float speed = 5;
    
    public int   target;
    float current;

    TextMesh textMesh;
    
    void Start()
    {
        textMesh = GetComponent<TextMesh>();
        textMesh.text = 0.ToString();
    }
    
    float soundTimer;

    void PlaySound()
    {
        if (soundTimer > 0)
            return;
        audio.Play();
        soundTimer = 0.05f;
    }

    void Update()
    {
        soundTimer -= Time.deltaTime;

        // Rolling stops once the rounded value equals target, so eased mode can stop up to half a
        // unit short; for example, 99.6 shows 100.
        if (Mathf.RoundToInt(current) != target)
        {
            if (linear)
            {
                float dt  = target - current;
                float spd = TimeManager.Instance.DeltaRealTime * speed;
                if (dt > 0)
                {
                    // Clamping to target stops overshoot; speed 5 and a 0.1 s frame move 0.5
                    // units.
                    current           = Mathf.Min(target, current + spd); 
                    PlaySound();
                }
                else
                {
                    current           = Mathf.Max(target, current - spd);
                    PlaySound();
                }
                UpdateUI(current);
            }
            else
            {
                float dt = target - current;
                // With a gap of 10, speed 5 and a 0.1 s frame, half the gap closes and 5 remains.
                current += dt * TimeManager.Instance.DeltaRealTime * speed;
                UpdateUI(current);
            }
        }
    }
    
    void UpdateUI(float pts)
    {
        textMesh.text = Mathf.RoundToInt(pts).ToString();
    }

    public int Current
    {
        get { return Mathf.RoundToInt(current); }
    }
    
    public void Reset(int pts)
    {
        current = pts;
        target  = pts;
        UpdateUI(pts);
    }
}
