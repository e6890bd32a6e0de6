/*
 * Loads the configured scene through GameController when a Player-layer collider enters this
 * trigger; the layer index is cached in Awake.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    [SerializeField] private string scene;
    private int playerLayer;

    private void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == playerLayer)
        {
            GameController.Instance.LoadScene(scene);
        }
    }
}
