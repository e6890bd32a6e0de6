using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    public Vector2 RespawnPos = Vector2.zero;
    public static GameController _instance;

    [SerializeField] string loadingScene;

    int deathCount = 0;
    int waterCount = 0;
   
    public static GameController Instance { get => _instance; }

    private void Awake()
    {
        // A second controller leaves the existing instance in place but is not itself destroyed,
        // so it stays in the scene.
        if (_instance != null)
        {
            return;
        }
        else
        {
            _instance = this;
            // Persists across loads, so death and water counts survive scene changes.
            DontDestroyOnLoad(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Respawn(GameObject gameObject)
    {
        gameObject.transform.position = RespawnPos;
    }


    public void AddDeath()
    {
        deathCount++;
    }    

    public void AddWater()
    {
        waterCount++;
    }

    public int GetDeaths()
    {
        return deathCount;
    }

    public int GetWaterCount()
    {
        return waterCount;
    }

    public void LoadScene(string sceneName)
    {
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    /// <summary>
    /// Swaps scenes through the loading scene: load it additively, unload the current one, load the
    /// target additively, then unload the loading scene.
    /// </summary>
    IEnumerator LoadSceneAsync(string sceneName)
    {
        Debug.Log("loadingScene " + loadingScene);
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(loadingScene, LoadSceneMode.Additive);
        yield return asyncOperation;

        Debug.Log("unloadingCurrentScene");
        // The build index is read while the old scene is still active; after the next step the
        // active scene is the loading scene.
        int currentScene = SceneManager.GetActiveScene().buildIndex;

        // The loading scene becomes active before the old scene is unloaded, so there is always an
        // active scene during the unload.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(loadingScene));

        asyncOperation = SceneManager.UnloadSceneAsync(currentScene);
        yield return asyncOperation;

        Debug.Log("loadingNewScene");
        // Additive load, so the loading scene stays up and visible until the target scene is
        // ready.
        asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        yield return asyncOperation;

        Debug.Log("unloadingLoadingScene");

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        // Unloading the loading scene is not awaited; the coroutine ends as soon as the unload is
        // requested.
        SceneManager.UnloadSceneAsync(loadingScene);
    }

}
