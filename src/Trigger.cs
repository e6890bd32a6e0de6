/*
 * Relays this object's 2D trigger enter, exit and stay callbacks to UnityEvents set in the
 * inspector, passing the other collider, which matches the Collider2D handlers of PlayerMovement
 * and MoveWithPlatforms.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trigger : MonoBehaviour
{
    public UnityEvent<Collider2D> onEnterAction;
    public UnityEvent<Collider2D> onExitAction;
    public UnityEvent<Collider2D> onStayAction;
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        onEnterAction.Invoke(collision);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        onExitAction.Invoke(collision);
    }
    
    private void OnTriggerStay2D(Collider2D collision)
    {
        onStayAction.Invoke(collision);
    }
}
