/*
 * A collectible that dims after collection and blinks back. CollectWater runs only while active:
 * it counts the water, plays the sound, completes all running DOTween tweens, notifies
 * ChangerTimes, then builds a sequence that fades toward half visibility over resetTime,
 * reactivates, blinks three times and ends fully opaque.
 */
using DG.Tweening;
using UnityEngine;

public class Water : MonoBehaviour
{
    private SpriteRenderer _sr;

    [SerializeField] private bool getTimeFromSingleton = true;
    [SerializeField] private float inactiveAlpha = 0.2f;
    [SerializeField] private float resetTime = 1;
    [SerializeField] private float blipTime = 0.2f;

    private bool active = true;
    private Sequence sequence;
    private AudioSource _as;

    private void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
        _as = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        if (getTimeFromSingleton)
        {
            // The fade then lasts ChangerTimes' reset time plus its change time.
            resetTime = ChangerTimes.Instance.resetTime + ChangerTimes.Instance.changeTime;
        }
    }

    public void CollectWater()
    {
        if (!active) return;
        
        GameController.Instance.AddWater();
        if (sequence != null)
        {
            sequence.Kill();
        }
        
        _as.Play();
        DOTween.CompleteAll();
        ChangerTimes.Instance.WaterCollected();
        
        active = false;
        _sr.color = _sr.color.WithAlpha(inactiveAlpha);
        sequence = DOTween.Sequence();
        // Target alpha is halfway from inactiveAlpha to 1: 0.6 when inactiveAlpha is 0.2.
        sequence.Append(_sr.DOColor(_sr.color.WithAlpha(inactiveAlpha + (1-inactiveAlpha) / 2), resetTime));
        // Reactivates before the blinks, so the water can be collected again while blinking; a new
        // collection kills this sequence.
        sequence.AppendCallback(Activate);
        var blip = _sr.color.WithAlpha(1f);
        var blap = _sr.color.WithAlpha(inactiveAlpha);
        for (int i = 0; i < 3; i++)
        {
            sequence.AppendCallback(() => { _sr.color = blip; });
            sequence.AppendInterval(blipTime);
            sequence.AppendCallback(() => { _sr.color = blap; });
            sequence.AppendInterval(blipTime);
        }
        sequence.AppendCallback(() => { _sr.color = blip; });
    }

    private void Activate()
    {
        active = true;
    }
}
