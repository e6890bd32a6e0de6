/*
 * Starts the player's death: fires the Death animator trigger, adds to GameController's death
 * count, stops the Rigidbody2D and locks PlayerMovement until DeathAnimationBehaviour unlocks it.
 */
using UnityEngine;

public class Death : MonoBehaviour
{
    public void Die_You_MOTHERFUCKA()
    {
        GetComponent<Animator>().SetTrigger("Death");
        GameController.Instance.AddDeath();
        if (TryGetComponent(out Rigidbody2D rb))
        {
            rb.velocity = Vector3.zero;
        }
        if (TryGetComponent(out PlayerMovement pm))
        {
            pm.lockMovement = true;
        }
    }

}
