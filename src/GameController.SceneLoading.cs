/*
 * Switches scenes through an intermediate loading scene. The loading scene stays loaded while the
 * old level unloads and the new one loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public partial class GameController : MonoBehaviour
{
    public static GameController _instance;

    [SerializeField] string loadingScene;

    // Update is called once per frame
    void Update()
    {
    }

    public void LoadScene(string sceneName)
    {
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    IEnumerator LoadSceneAsync(string sceneName)
    {
        Debug.Log("loadingScene " + loadingScene);
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(loadingScene, LoadSceneMode.Additive);
        yield return asyncOperation;

        Debug.Log("unloadingCurrentScene");
        // Captured before the active scene changes, because it identifies the level being left.
        int currentScene = SceneManager.GetActiveScene().buildIndex;

        // Making the loading scene active raises activeSceneChanged, which
        // GameController.OnActiveSceneChanged handles.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(loadingScene));

        asyncOperation = SceneManager.UnloadSceneAsync(currentScene);
        yield return asyncOperation;

        Debug.Log("loadingNewScene");
        asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        yield return asyncOperation;

        Debug.Log("unloadingLoadingScene");

        // Activating the new level raises activeSceneChanged again, which places the player and
        // rebinds the camera there. The loading scene's unload is not awaited.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        SceneManager.UnloadSceneAsync(loadingScene);
    }

}
