/*
 * Estimates a reference object's velocity in the world XY plane from its movement between physics
 * steps. The result is exposed, with a jump multiplier, for other code to read.
 */
using UnityEngine;

public class ReferenceVelocity : MonoBehaviour
{
    [SerializeField] GameObject referencePoint;
    [SerializeField] float jumpMultiplier = 1f;
    Vector2 lastPosition;

    Vector2 velocity;

    public float JumpMultiplier => jumpMultiplier;
    public Vector2 Velocity => velocity;

    // Start is called before the first frame update
    void Start()
    {
        lastPosition = referencePoint.transform.position.ToVec2();
    }

    private void FixedUpdate()
    {
        Vector2 currentPosition = referencePoint.transform.position.ToVec2();
        // Finite difference: moving 0.1 units in a 0.02 s step gives 5 units per second.
        velocity = (currentPosition - lastPosition) / Time.fixedDeltaTime;
        lastPosition = currentPosition;
    }
}
