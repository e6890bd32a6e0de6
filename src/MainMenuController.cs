/*
 * Main menu button handlers: start loads the startRoom scene through GameController, and exit
 * quits the application.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    [SerializeField] private string startRoom = "Level01";
    public void OnStartButtonPush()
    {
        GameController.Instance.LoadScene(startRoom);
    }
    public void OnExitButtonPush()
    {
        Application.Quit();
    }
}
