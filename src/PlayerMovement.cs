/*
 * Drives a 2D character from Input System callbacks: Update ramps separate rightward and leftward
 * factors toward plus and minus one and sums them, and FixedUpdate turns the sum into horizontal
 * velocity plus a moving platform's x velocity. Jumps start only on the floor; the rise is left
 * alone while the button is held, up to maxJumpTime, then damped. Trigger handlers feed floor and
 * wall counters that are read as bools.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SpriteRenderer))]
public class PlayerMovement : MonoBehaviour
{
    [SerializeField] private float speedUp = 3f;
    [SerializeField] private float slowUp = 5f;
    [SerializeField] private float velocityClamp = 0.2f;
    [SerializeField] private float jumpForce = 10;
    [SerializeField] private float maxJumpTime = 1;
    [SerializeField] private float speed = 10;
    [SerializeField] private float velocityDeathZone = 0.01f;
    [SerializeField] private float minVelocityY = -10;
    private float direction;

    private CounterLit onFloor = new();
    private CounterLit onLeftWall = new();
    private CounterLit onRightWall = new();

    private Rigidbody2D _rb;
    private Animator _anim;
    private SpriteRenderer _sr;

    private ReferenceVelocity refVel;

    /// <summary>
    /// Set by Death, cleared by DeathAnimationBehaviour; while true, input is ignored and velocity
    /// is held at zero.
    /// </summary>
    public bool lockMovement = false;

    private float pos_movementX_t;
    private float neg_movementX_t;
    private float movementX_t;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _anim = GetComponent<Animator>();
        _sr = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (lockMovement) return;
        if (direction > 0) _sr.flipX = false;
        else if (direction < 0) _sr.flipX = true;

        // Grows by speedUp per second times the axis: speedUp 3 with a full axis takes about 0.33
        // s, and an analog axis only slows the ramp, as the cap stays 1.
        if (Mathf.Abs(pos_movementX_t) < 1 && direction > 0)
        {
            pos_movementX_t += Time.deltaTime * direction * speedUp;
        }
        else if (direction > 0)
        {
            pos_movementX_t = 1;
        }
        else if (pos_movementX_t > 0)
        {
            // On release it decays at slowUp per second, 0.2 s from 1 with slowUp 5, then is reset
            // to 0.
            pos_movementX_t -= Time.deltaTime * slowUp;
        }
        else
        {
            pos_movementX_t = 0;
        }

        // A right wall cancels rightward drive, so pressing into it does not push.
        if (onRightWall)
        {
            Debug.Log("OnRightWall");
            pos_movementX_t = 0;
        }

        // Mirror of the rightward ramp; reversing lets one factor decay while the other grows.
        if (Mathf.Abs(neg_movementX_t) < 1 && direction < 0)
        {
            neg_movementX_t += Time.deltaTime * direction * speedUp;
        }
        else if (direction < 0)
        {
            neg_movementX_t = -1;
        }
        else if (neg_movementX_t < 0)
        {
            neg_movementX_t += Time.deltaTime * slowUp;
        }
        else
        {
            neg_movementX_t = 0;
        }

        if (onLeftWall)
        {
            neg_movementX_t = 0;
        }

        movementX_t = pos_movementX_t + neg_movementX_t;

        // Once held past maxJumpTime, or released, jump clears and FixedUpdate starts damping.
        if (Mathf.Abs(jump_t) < maxJumpTime && jump)
        {
            jump_t += Time.deltaTime;
        }
        else
        {
            jump_t = 0;
            jump = false;
        }
    }

    private void FixedUpdate()
    {
        if (lockMovement)
        {
            _rb.velocity = Vector3.zero;
            return;
        }

        // Unheld rise is scaled by velocityClamp each step: with 0.2, 10 goes 2, 0.4, 0.08, 0.016,
        // 0.0032, then snaps to 0 below velocityDeathZone, ignoring gravity.
        if (_rb.velocity.y > 0 && !jump)
        {
            _rb.velocity = _rb.velocity.MultY(velocityClamp);
            if (_rb.velocity.y <= velocityDeathZone)
            {
                _rb.velocity = _rb.velocity.WithY(0);
            }
        }

        // X is overwritten each step, so only input and the platform move the body sideways.
        _rb.velocity = _rb.velocity.WithX(speed * movementX_t);
        var mov = Vector2.zero;

        if (refVel != null)
        {
            mov.x = refVel.Velocity.x;
        }

        _rb.velocity += mov;
        if (_rb.velocity.y < minVelocityY)
        {
            _rb.velocity = _rb.velocity.WithY(minVelocityY);
        }
    }

    public void OnMove(InputAction.CallbackContext context)
    {
        direction = context.action.ReadValue<float>();
    }

    public void OnJump(InputAction.CallbackContext context)
    {
        if (context.started)
        {
            OnJumpPress();
        }
        if (context.canceled)
        {
            OnJumpRelease();
        }

    }

    private void OnJumpPress()
    {
        if (onFloor)
        {
            jump = true;
            var force = jumpForce;
            // A rising platform adds its upward speed times JumpMultiplier; a sinking one adds
            // nothing.
            if (refVel != null)
            {
                force += refVel.Velocity.y > 0 ? refVel.Velocity.y * refVel.JumpMultiplier : 0;
            }

            _rb.velocity = _rb.velocity.AddY(force);
            _anim.SetTrigger("Jump");
        }
    }

    private void OnJumpRelease()
    {
        // Early release while still rising halves the upward speed once.
        if (_rb.velocity.y > 0 && jump_t < maxJumpTime)
        {
            _rb.velocity = _rb.velocity.MultY(0.5f);
        }
        jump_t = 0;
        jump = false;
    }

    private bool jump = false;
    private float jump_t;


    public void OnFloorEnter(Collider2D collision)
    {
        onFloor.Add();
        if (direction != 0)
        {
            _anim.SetBool("Run", true);
            _anim.SetBool("Iddle", false);
        }
        else
        {
            _anim.SetBool("Run", false);
            _anim.SetBool("Iddle", true);
        }

        // Picks up the platform's ReferenceVelocity; leaving any MovingPlatform-layer object
        // clears it.
        if (collision.gameObject.layer == LayerMask.NameToLayer("MovingPlatform"))
        {
            collision.gameObject.TryGetComponent(out refVel);
        }
    }

    public void OnFloorExit(Collider2D collision)
    {
        _anim.SetBool("Run", false);
        _anim.SetBool("Iddle", false);
        onFloor.Subtract();

        if (collision.gameObject.layer == LayerMask.NameToLayer("MovingPlatform"))
        {
            refVel = null;
        }
    }

    public void OnLeftWallEnter(Collider2D collision)
    {
        onLeftWall.Add();
    }

    public void OnRightWallEnter(Collider2D collision)
    {
        onRightWall.Add();
    }

    public void OnLeftWallExit(Collider2D collision)
    {
        onLeftWall.Subtract();
    }

    public void OnRightWallExit(Collider2D collision)
    {
        onRightWall.Subtract();
    }
}
