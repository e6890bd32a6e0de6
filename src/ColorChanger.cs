/*
 * Drives a sprite's colour from its starting colour toward a random nearby colour and back. Each
 * frame is stepped by hand rather than tweened. Awake captures the base colour. Start registers
 * with ChangerTimes and begins the forward blend at once. Update refreshes the durations and
 * advances the phase named by mode. ResetMovement starts a backward blend over resetTime; when it
 * reaches the base colour, it picks a new random target and blends forward again over changeTime.
 */
using UnityEngine;

public class ColorChanger : MonoBehaviour, IChanger
{
    [SerializeField] TimeMode timeMode = TimeMode.Singleton;

    [SerializeField] private float changeTime;
    [SerializeField] private float resetTime;

    [SerializeField] bool resetAfterEnd;

    /// <summary>
    /// Largest HSV offset applied to the base colour when a new target is picked.
    /// </summary>
    [SerializeField] Vector3 randomColorOffsetHSV;

    ChangeMode mode = ChangeMode.None;

    Color baseColor;
    Vector3 baseColorHSV;
    Vector3 finalHSV = Vector3.zero;

    SpriteRenderer _sr;

    float t;

    void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
        baseColor = _sr.color;
        Color.RGBToHSV(baseColor, out float h, out float s, out float v);
        baseColorHSV = new Vector3(h, s, v);
    }

    // Start is called before the first frame update
    void Start()
    {
        ChangerTimes.Instance.Subscribe(this);
        setTime();
        resetMovement(true);
    }

    void Update()
    {
        setTime();
        switch (mode)
        {
            case ChangeMode.Forward:
                OnForward();
                break;
            case ChangeMode.Backward:
                OnBackward();
                break;
        }
    }

    void setTime()
    {
        switch (timeMode)
        {
            case TimeMode.Singleton:
                changeTime = ChangerTimes.Instance.changeTime;
                resetTime = ChangerTimes.Instance.resetTime;
                break;
            case TimeMode.Changer:
                Changer changer = GetComponent<Changer>();
                changeTime = changer.ChangeTime;
                resetTime = changer.ResetTime;
                break;
        }
    }

    Vector3 GetRandomColor()
    {
        // Offsets the base colour by randomColorOffsetHSV combined through MultParts with three
        // independent Random.value draws, so each target differs.
        return baseColorHSV + randomColorOffsetHSV.MultParts(new Vector3(Random.value, Random.value, Random.value));
    }

    /// <summary>
    /// instant snaps to baseColor and then starts forward. Otherwise it starts the backward blend
    /// and returns. ignoreReset goes straight to forward.
    /// </summary>
    void resetMovement(bool instant = false, bool ignoreReset = false)
    {
        t = 0;
        if (!ignoreReset)
        {
            if (instant)
            {
                _sr.color = baseColor;
            }
            else
            {
                OnBackwardStart();
                return;
            }
        }

        OnForwardStart();
    }

    void OnForwardStart()
    {
        t = 0f;
        finalHSV = GetRandomColor();
        mode = ChangeMode.Forward;
    }

    void OnBackwardStart()
    {
        t= 0f;
        mode = ChangeMode.Backward;
    }

    void OnForward()
    {
        t += Time.deltaTime;
        float time = t / changeTime;

        // Linear blend in HSV space: time 0.25 gives three quarters base and one quarter target.
        Vector3 c = finalHSV * time + baseColorHSV * (1 - time);
        _sr.color = Color.HSVToRGB(c.x, c.y, c.z);
        if (time >= 1)
        {
            t = changeTime;
            // With resetAfterEnd, reaching the target starts the backward blend at once, so the
            // colour cycles.
            if (resetAfterEnd)
            {
                resetMovement();
            }
        }
    }

    void OnBackward()
    {
        t += Time.deltaTime;
        float time = t / resetTime;

        // Mirror of the forward blend, weighting toward the base as time grows. It starts from
        // finalHSV, not from the colour shown when the reset was called.
        Vector3 c = finalHSV * (1 - time) + baseColorHSV * time;
        _sr.color = Color.HSVToRGB(c.x, c.y, c.z);
        if (time >= 1)
        {
            // Snaps exactly to the base colour before a new random target is chosen.
            _sr.color = baseColor;
            OnForwardStart();
        }
    }

    public void ResetMovement()
    {
        resetMovement();
    }
}
