/*
 * Animates a shader float, named by t_name, on the sprite's material. It rises from 0 to 1 over
 * changeTime and falls back to 0 over resetTime. Start registers with ChangerTimes and begins the
 * forward ramp. ResetMovement switches to the backward ramp, which restarts the forward one on
 * reaching 0. Each frame, durations come from ChangerTimes or from a Changer on the same object,
 * depending on timeMode.
 */
using UnityEngine;

public class MaterialChanger : MonoBehaviour, IChanger
{
    private const string t_name = "_Change_T";

    [SerializeField] TimeMatMode timeMode = TimeMatMode.Singleton;

    [SerializeField] private float changeTime;
    [SerializeField] private float resetTime;

    [SerializeField] bool resetAfterEnd;

    ChangeMatMode mode = ChangeMatMode.None;

    SpriteRenderer _sr;
    Material _mat;

    float t;

    void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so the property change
        // affects only this sprite.
        _mat = GetComponent<SpriteRenderer>().material;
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
            case ChangeMatMode.Forward:
                OnForward();
                break;
            case ChangeMatMode.Backward:
                OnBackward();
                break;
        }
    }

    /// <summary>
    /// For a timeMode other than these two cases, the inspector durations are kept.
    /// </summary>
    void setTime()
    {
        switch (timeMode)
        {
            case TimeMatMode.Singleton:
                changeTime = ChangerTimes.Instance.changeTime;
                resetTime = ChangerTimes.Instance.resetTime;
                break;
            case TimeMatMode.Changer:
                // Requires a Changer on the same GameObject.
                Changer changer = GetComponent<Changer>();
                changeTime = changer.ChangeTime;
                resetTime = changer.ResetTime;
                break;
        }
    }

    void resetMovement(bool instant = false, bool ignoreReset = false)
    {
        t = 0;
        if (!ignoreReset)
        {
            if (instant)
            {
                _mat.SetFloat(t_name, 0f);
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
        mode = ChangeMatMode.Forward;
    }

    void OnBackwardStart()
    {
        t = 0f;
        mode = ChangeMatMode.Backward;
    }

    void OnForward()
    {
        t += Time.deltaTime;
        // Normalised progress: changeTime 5 and t 2 give 0.4.
        float time = t / changeTime;

        _mat.SetFloat(t_name, time);
        if (time >= 1)
        {
            // With resetAfterEnd, reaching 1 starts the backward ramp at once.
            t = changeTime;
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

        // Runs the property from 1 down to 0: resetTime 0.2 and t 0.05 give 0.75. It starts at 1
        // whatever the value was when the reset began.
        _mat.SetFloat(t_name, 1 - time);
        if (time >= 1)
        {
            _mat.SetFloat(t_name, 0f);
            OnForwardStart();
        }
    }

    public void ResetMovement()
    {
        resetMovement();
    }
}
