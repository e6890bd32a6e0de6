/*
 * When the animator state carrying this behaviour exits, respawns the object through
 * GameController and only then lifts the movement lock that Death set.
 */
using UnityEngine;

public class DeathAnimationBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameController.Instance.Respawn(animator.gameObject);
        if (animator.gameObject.TryGetComponent(out PlayerMovement pm))
        {
            pm.lockMovement = false;
        }
    }
}
