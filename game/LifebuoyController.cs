using UnityEngine;

/// <summary>
/// The lifebuoy of the Float ability: put on flat when the ability is armed, pumped up when the egg
/// dips into water, taken off when floating ends.
/// </summary>
public class LifebuoyController : MonoBehaviour
{
    [SerializeField] private GameObject model;
    [SerializeField] private Vector3 preparedScale = new Vector3(1f, 0.3f, 1f);
    [SerializeField] private Vector3 pumpedScale = Vector3.one;
    [SerializeField] private float pumpTime = 0.3f;
    [SerializeField] private AudioClip selectedSound;
    [SerializeField] private AudioClip pumpUpSound;

    void Awake()
    {
        model.SetActive(false);
    }

    public void PlaySoundSelected()
    {
        PlaySound(selectedSound);
    }

    public void PrepareLifebuoy()
    {
        iTween.Stop(model);
        model.SetActive(true);
        model.transform.localScale = preparedScale;
    }

    public void PumpUp()
    {
        model.SetActive(true);
        PlaySound(pumpUpSound);
        iTween.ScaleTo(model, iTween.Hash("scale", pumpedScale, "islocal", true, "time", pumpTime));
    }

    public void TurnOff()
    {
        iTween.Stop(model);
        model.SetActive(false);
    }

    private void PlaySound(AudioClip clip)
    {
        AudioManager.PlaySoundAtPosition(clip, transform.position);
    }
}
