/*
 * Animates Vignette and FilmGrain intensity on the global volume stack with t-squared easing.
 * Start registers with ChangerTimes and enters Backward at t=1, so the first frame ends that phase
 * at once and switches to Forward, which ramps both effects from 0 to their maxima over changeTime
 * and then holds. ResetMovement, through IChanger, restarts Backward from t=0, fading both out
 * over resetTime before ramping up again.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class VolumeChanger : MonoBehaviour, IChanger
{
    [SerializeField] private float maxVignette = 0.6f;
    [SerializeField] private float maxFilmGrain = 0.6f;
    /// <summary>
    /// When set, both times are copied from ChangerTimes every frame, overriding the inspector
    /// values.
    /// </summary>
    [SerializeField] private bool timeFromSingleton = true;
    [SerializeField] private float changeTime = 1;
    [SerializeField] private float resetTime = 0.2f;
    private float t;


    private VolumeChangerMode mode = VolumeChangerMode.None;

    private void Start()
    {
        ChangerTimes.Instance.Subscribe(this);
        SetTime();
        resetMovement(true);
    }

    private void Update()
    {
        if (VolumeManager.instance.stack == null)
        {
            return;
        }

        if (t > 1) t = 1;
        SetTime();
        switch (mode)
        {
            case VolumeChangerMode.Forward:
                DoForwards();
                break;
            case VolumeChangerMode.Backward:
                DoBackwards();
                break;
        }
    }

    private void SetTime()
    {
        if (timeFromSingleton)
        {
            changeTime = ChangerTimes.Instance.changeTime;
            resetTime = ChangerTimes.Instance.resetTime;
        }
    }

    private void DoBackwards()
    {
        t += Time.deltaTime / resetTime;
        // Backward uses 1 minus t squared: with maxVignette 0.6, t 0.5 gives 0.45, so the fade
        // starts slowly.
        float squareT = t * t;
        Vignette vig = VolumeManager.instance.stack.GetComponent<Vignette>();
        if (vig != null)
        {
            vig.intensity = new ClampedFloatParameter((1 - squareT) * maxVignette, 0, 1);
        }

        FilmGrain grain = VolumeManager.instance.stack.GetComponent<FilmGrain>();
        if (grain != null)
        {
            grain.intensity = new ClampedFloatParameter((1 - squareT) * maxFilmGrain, 0, 1);
        }

        if (t > 1) DoBackwardsEnd();
    }

    private void DoForwards()
    {
        t += Time.deltaTime / changeTime;
        // Forward: t 0.5 gives 0.25 × 0.6 = 0.15 vignette, so the rise starts slowly and then
        // speeds up.
        float squareT = t * t;
        Vignette vig = VolumeManager.instance.stack.GetComponent<Vignette>();
        if (vig != null)
        {
            vig.intensity = new ClampedFloatParameter(squareT * maxVignette, 0, 1);
        }

        FilmGrain grain = VolumeManager.instance.stack.GetComponent<FilmGrain>();
        if (grain != null)
        {
            grain.intensity = new ClampedFloatParameter(squareT * maxFilmGrain, 0, 1);
        }

        if (t > 1) DoForwardsEnd();
    }
    
    /// <summary>
    /// Mode stays Forward, so the effect is held at its end value.
    /// </summary>
    private void DoForwardsEnd()
    {
        t = 1;
    }
    
    private void DoBackwardsEnd()
    {
        mode = VolumeChangerMode.Forward;
        t = 0;
    }
    
    private void resetMovement(bool instant = false)
    {
        if (instant)
        {
            t = 1;
            mode = VolumeChangerMode.Backward;
        }
        else
        {
            mode = VolumeChangerMode.Backward;
            t = 0;
        }
    }
    public void ResetMovement()
    {
        resetMovement();
    }
}
