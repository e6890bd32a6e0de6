/*
 * Toggles the pause menu and frozen time on each press; reacting only to the Started phase keeps
 * one press from toggling twice, and timeScale 0 stops time-scaled updates.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Pause : MonoBehaviour
{
    [SerializeField] private GameObject pauseMenu;

    private bool paused = false;

    public void OnPauseBTN(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Started)
        {
            paused = !paused;
            
            pauseMenu.SetActive(paused);
            
            Time.timeScale = paused ? 0 : 1;
        }
    }
}
