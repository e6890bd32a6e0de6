/*
 * Records a respawn point in GameController whenever a Player-layer collider enters this trigger;
 * each entry overwrites the last value, so the most recent checkpoint touched wins.
 */
using UnityEngine;
enum ResetPosDetermination
{
    STATIC, DYNAMIC
}
public class Checkpoint : MonoBehaviour
{
    private int playerLayer;
    /// <summary>
    /// STATIC uses resetPosition as a world position; DYNAMIC adds it to this object's position,
    /// e.g. object at (5,2) with (0,1) gives (5,3).
    /// </summary>
    [SerializeField] private ResetPosDetermination resetPosDetermination = ResetPosDetermination.DYNAMIC;
    [SerializeField] private Vector2 resetPosition = Vector2.zero;

    private void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void setRespawnPos()
    {
        switch (resetPosDetermination)
        {
            case ResetPosDetermination.STATIC:
                GameController.Instance.RespawnPos = resetPosition;
                break;
            case ResetPosDetermination.DYNAMIC:
                GameController.Instance.RespawnPos = transform.position.ToVec2() + resetPosition;
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == playerLayer)
        {
            setRespawnPos();
        }
    }
}
