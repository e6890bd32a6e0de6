/*
 * Colours a sprite along a Gradient, evaluating it from 0 to 1 over changeTime going forward and
 * from 1 to 0 over resetTime going back. Start registers with ChangerTimes, sets the colour at
 * position 0 and starts forward. ResetMovement starts the backward pass, which ends by snapping to
 * position 0 and starting forward again. Each frame, durations are refreshed from ChangerTimes or
 * a Changer on the same object, per timeMode.
 */
using UnityEngine;

public class StaticColorChanger : MonoBehaviour, IChanger
{
    [SerializeField] TimeMode timeMode = TimeMode.Singleton;

    [SerializeField] private float changeTime;
    [SerializeField] private float resetTime;

    ChangeMode mode = ChangeMode.None;

    [SerializeField] Gradient colorGradient;

    SpriteRenderer _sr;

    float t;

    void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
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

    void resetMovement(bool instant = false, bool ignoreReset = false)
    {
        t = 0;
        if (!ignoreReset)
        {
            if (instant)
            {
                // Instant start shows the gradient's first colour before the forward pass begins.
                _sr.color = colorGradient.Evaluate(0);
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
        mode = ChangeMode.Forward;
    }

    void OnBackwardStart()
    {
        t = 0f;
        mode = ChangeMode.Backward;
    }

    void OnForward()
    {
        t += Time.deltaTime;
        float time = t / changeTime;

        // t 2.5 with changeTime 5 evaluates the gradient at 0.5.
        _sr.color = colorGradient.Evaluate(time);
        if (time >= 1)
        {
            // There is no automatic reset here; mode stays Forward until ResetMovement is called.
            t = changeTime;
        }
    }

    void OnBackward()
    {
        t += Time.deltaTime;
        float time = t / resetTime;

        // The backward pass always starts at the gradient's end: resetTime 0.2 and t 0.05 evaluate
        // at 0.75.
        _sr.color = colorGradient.Evaluate(1 - time);
        if (time >= 1)
        {
            // Sets exactly the gradient's start colour before the next forward pass.
            _sr.color = colorGradient.Evaluate(0f);
            OnForwardStart();
        }
    }

    public void ResetMovement()
    {
        resetMovement();
    }
}
