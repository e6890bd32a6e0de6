/*
 * Turns a wall's Rigidbody2D off while a change runs and back on when it ends, moving the object
 * between two named layers to match. Start registers with ChangerTimes and begins with simulation
 * off. After changeTime, the wall is simulated and mode goes to None. ResetMovement disables
 * simulation, waits resetTime and then starts the timer again. The public OnTriggerInWall methods
 * count player overlaps, so a player inside the wall when it turns solid is killed.
 */
using UnityEngine;

public class SimulatedRBChanger : MonoBehaviour, IChanger
{
    [SerializeField] TimeMode timeMode = TimeMode.Singleton;

    [SerializeField] private float changeTime;
    [SerializeField] private float resetTime;
    [SerializeField] private string simLayer;
    [SerializeField] private string notSimLayer;

    int simLayerID;
    int notSimLayerID;
    int playerLayerID;

    ChangeMode mode = ChangeMode.None;

    Rigidbody2D _rb;
    SpriteRenderer _sr;
    GameObject player;

    /// <summary>
    /// Counts player colliders currently overlapping the wall and is true while any are inside.
    /// </summary>
    CounterLit playerInWall = new CounterLit();

    float t;

    void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
        _rb = GetComponent<Rigidbody2D>();
        // LayerMask.NameToLayer returns -1 for a name that is not a defined layer.
        simLayerID = LayerMask.NameToLayer(simLayer);
        notSimLayerID = LayerMask.NameToLayer(notSimLayer);
        playerLayerID = LayerMask.NameToLayer("Player");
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
                // Instant start: simulation goes off, then the forward timer starts.
                Simulate(false);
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
        // The wall stops simulating as soon as a reset begins, not after resetTime.
        Simulate(false);
    }

    void OnForward()
    {
        t += Time.deltaTime;
        float time = t / changeTime;

        // Only elapsed time matters here: with changeTime 5, the wall turns solid about 5 s after
        // the forward phase starts.
        if (time >= 1)
        {
            t = changeTime;
            // The forward pass ends here, so the wall turns solid once; it stays so until a reset.
            Simulate(true);
            mode = ChangeMode.None;
        }
    }

    void OnBackward()
    {
        t += Time.deltaTime;
        float time = t / resetTime;

        if (time >= 1)
        {
            OnForwardStart();
        } 
    }

    public void ResetMovement()
    {
        resetMovement();
    }

    void Simulate(bool simulate)
    {
        _rb.simulated = simulate;
        if (simulate)
        {
            gameObject.layer = simLayerID;
            // player is set by a trigger enter, and the counter can only be positive after one, so
            // it is set whenever this is true.
            if (playerInWall)
            {
                // The kill happens only if the player object has a Death component.
                if (player.TryGetComponent<Death>(out Death playerDeath))
                {
                    playerDeath.Die_You_MOTHERFUCKA();
                }
            }
        }
        else
        {
            gameObject.layer = notSimLayerID;
        }
    }

    public void OnTriggerInWallEnter(Collider2D collider)
    {
        if (collider.gameObject.layer == playerLayerID)
        {
            // Each player collider entering adds one, so several colliders on the player are
            // counted separately.
            playerInWall.Add(1);
            player = collider.gameObject;
        }
    }

    public void OnTriggerInWallExit(Collider2D collider)
    {
        if (collider.gameObject.layer == playerLayerID)
        {
            playerInWall.Subtract(1);
        }
    }
}
