/*
 * Animates a sprite between its saved start pose and a target pose read from a separate imposter
 * sprite, using a DOTween sequence. In play mode, Start records the start transform and sprite
 * size, copies the target from the imposter and registers with ChangerTimes. It then snaps to the
 * start and tweens toward the target. ChangerTimes later calls ResetMovement, which tweens back to
 * the start and then toward the target again. In the editor, ExecuteAlways runs Update, which
 * keeps the target fields in step with the imposter as it is moved.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteAlways]
public class Changer : MonoBehaviour, IChanger
{
    [SerializeField] private SpriteRenderer imposter;

    /// <summary>
    /// Target pose. finalPosition is an offset added to the start position, not an absolute
    /// position. finalScale and finalSpriteSize are absolute. finalRotation is degrees added to the
    /// angle held when the forward tween starts.
    /// </summary>
    public Vector2 finalPosition = Vector2.zero;
    public float finalRotation = 0f;
    public Vector2 finalScale = Vector2.one;
    public Vector2 finalSpriteSize = Vector2.one;
    /// <summary>
    /// Used as finalRotation only when rotFromImposter is false.
    /// </summary>
    [SerializeField] private float rotation = 0f;

    [SerializeField] bool timeFromSingleton = true;
    [SerializeField] private float changeTime = 1f;
    [SerializeField] private float resetTime = 0.2f;

    [SerializeField] bool rotFromImposter = true;

    public float ChangeTime => changeTime;

    public float ResetTime => resetTime;

    private Vector2 startPos;
    private Vector2 startScale;
    private Vector2 startSpriteSize;
    private Quaternion startRot;
    private SpriteRenderer _sr;
    Sequence sequence;

    private void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        // ExecuteAlways also runs Start in edit mode, where this returns before any value is
        // saved, any tween is built or ChangerTimes is touched.
        if (!Application.isPlaying)
        {
            EditStart();
            return;
        }

        //Save values
        startPos = transform.localPosition;
        startScale = transform.localScale;
        startRot = transform.localRotation;
        _sr = GetComponent<SpriteRenderer>();
        startSpriteSize = _sr.size;

        // The index returned as the unsubscribe token is not kept.
        ChangerTimes.Instance.Subscribe(this);

        //Set imposter values
        finalPosition = imposter.transform.localPosition;
        finalScale = imposter.transform.localScale;
        if (rotFromImposter)
        {
            finalRotation = imposter.transform.rotation.eulerAngles.z;
        }
        else
        {
            finalRotation = rotation;
        }
        finalSpriteSize = imposter.size;

        if (timeFromSingleton)
        {
            changeTime = ChangerTimes.Instance.changeTime;
            resetTime = ChangerTimes.Instance.resetTime;
        }

        // Instant reset snaps the transform to the saved start and queues only the forward phase.
        resetMovement(true);
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!Application.isPlaying)
        {
            EditUpdate();
            return;
        }

        // Hidden every frame in play mode so only the animated sprite shows; its values were
        // already copied in Start.
        imposter.gameObject.SetActive(false);
        if (timeFromSingleton)
        {
            // Durations are re-read every frame, but a built sequence keeps the durations it was
            // built with, so a change takes effect at the next reset.
            changeTime = ChangerTimes.Instance.changeTime;
            resetTime = ChangerTimes.Instance.resetTime;
        }
    }

    private void OnDestroy()
    {
        // Only this object's sequence is killed; other objects' tweens run on.
        if (sequence != null)
        {
            sequence.Kill();
        }
    }

    /// <summary>
    /// Para hacer el imposter de dentro de unity
    /// </summary>
    private void EditStart()
    {

    }

    /// <summary>
    /// Para hacer el imposter de dentro de unity
    /// </summary>
    private void EditUpdate()
    {
        //Set imposter values
        startPos = transform.localPosition;
        startScale = transform.localScale;
        startRot = transform.localRotation;
        // _sr is only assigned in play-mode Start, so in edit mode it stays null and
        // startSpriteSize keeps its last value.
        if (_sr != null)
        {
            startSpriteSize = _sr.size;
        }

        finalPosition = imposter.transform.localPosition;
        finalScale = imposter.transform.localScale;
        if (rotFromImposter)
        {
            finalRotation = imposter.transform.rotation.eulerAngles.z;
        }
        else
        {
            finalRotation = rotation;
        }
        finalSpriteSize = imposter.size;
    }

    #region movement

    /// <summary>
    /// Kills any running sequence and builds a new one: an optional reset phase back to the start
    /// pose, then the forward phase to the target. Because the tweens start from the current
    /// transform, a reset in mid-change returns from wherever the object is.
    /// </summary>
    void resetMovement(bool instant = false)
    {
        if (sequence != null)
        {
            sequence.Kill();
        }

        sequence = DOTween.Sequence();
        sequence.SetEase(Ease.InQuad);


        if (instant)
        {
            transform.localPosition = startPos;
            transform.localScale = startScale;
            transform.localRotation = startRot;
        }
        else
        {
            // Reset phase: the four tweens run together over resetTime, and RotateMode.Fast takes
            // the shorter way back to the saved z angle.
            sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, startRot.eulerAngles.z), resetTime, RotateMode.Fast))
                .Join(transform.DOLocalMove(startPos.ToVec3(0f), resetTime))
                .Join(transform.DOScale(startScale.ToVec3(0f), resetTime))
                .Join(_sr.DOSize(startSpriteSize, resetTime));
        }

        // Forward phase, appended after any reset phase. Rotation adds finalRotation to the angle
        // held then, so a start of 30° with finalRotation 90° ends at 120°. Position ends at
        // startPos + finalPosition, so (2,1) + (0,3) gives (2,4).
        sequence.Append(transform.DORotate(Vector3.zero.WithZ(finalRotation), changeTime, RotateMode.LocalAxisAdd))
            .Join(transform.DOLocalMove((startPos + finalPosition).ToVec3(0f), changeTime))
            .Join(transform.DOScale(finalScale.ToVec3(0f), changeTime))
            .Join(_sr.DOSize(finalSpriteSize, changeTime));
    }

    void OnMovementComplete()
    {
        resetMovement();
    }

    /// <summary>
    /// Called by ChangerTimes.WaterCollected through IChanger.
    /// </summary>
    public void ResetMovement()
    {
        resetMovement();
    }
    #endregion

}
