/*
 * Kills whatever enters this trigger if it is on the Player layer and has a Death component; the
 * layer index is looked up once in Awake.
 */
using UnityEngine;

public class Deathzone : MonoBehaviour
{
    private int playerLayer;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == playerLayer
            && collision.gameObject.TryGetComponent(out Death death))
        {
            death.Die_You_MOTHERFUCKA();
        }
    }

    private void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }
}
