using UnityEngine;

/// <summary>
/// Tracks the moving platform under the character; exit clears the reference.
/// </summary>
public class MoveWithPlatforms : MonoBehaviour
{
    private ReferenceVelocity refVel;
    private Rigidbody2D _rb;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnFloorEnter(Collider2D other)
    {
        int layer = other.gameObject.layer;
        if (layer == LayerMask.NameToLayer("MovingPlatform"))
        {
            other.gameObject.TryGetComponent(out refVel);
        }
    }

    public void OnFloorExit(Collider2D other)
    {
        // The layer is looked up by name each call; it must exist in the project layers or the
        // comparison never matches.
        if (other.gameObject.layer == LayerMask.NameToLayer("MovingPlatform"))
        {
            refVel = null;
        }
    }
}
