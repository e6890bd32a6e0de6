/*
 * Persistent controller holding the respawn position, the water and death counts, and per-scene
 * references. The first instance survives scene loads along with the player. On each active-scene
 * change, it finds the level index and moves the player to the respawn point. It also points the
 * scene's virtual camera at the player, finds the death-screen canvas and clears ChangerTimes'
 * subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GameController : MonoBehaviour
{
    [SerializeField] private int maxWaterCount = 200;

    [SerializeField] private float backgroundFadeTime = 1f;

    [SerializeField] private string[] levels;
    public Vector2 RespawnPos { get; set; }
    public static GameController Instance { get; private set; }
    private int currentScene;
    private CanvasGroup deathGroup;
    private int deaths = 0;

    private GameObject player;
    private CinemachineVirtualCamera virtualCamera;

    private int waterCount = 0;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            player = GameObject.FindWithTag("Player");
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(player);
            // The first Checkpoint that FindObjectsOfType returns sets the initial respawn point.
            RespawnPos = FindObjectsOfType<Checkpoint>()[0].transform.position.ToVec2();
            // Only the kept instance follows scene changes; a duplicate has no player to place.
            SceneManager.activeSceneChanged += OnActiveSceneChanged;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnActiveSceneChanged(Scene previous, Scene next)
    {
        // Compares whole names; a scene that is not a level gives -1.
        currentScene = Array.FindIndex(levels, (string level) => level == next.name);
        player.transform.position = RespawnPos;
        virtualCamera = FindObjectOfType<CinemachineVirtualCamera>();
        virtualCamera.Follow = player.transform;
        virtualCamera.LookAt = player.transform;
        var deathScreen = GameObject.FindWithTag("DeathScreen");
        deathGroup = deathScreen.GetComponent<CanvasGroup>();
        // Drops changers registered by the previous scene; the new scene's changers register in
        // their own Start.
        ChangerTimes.Instance.OnSceneChange();
    }

    public void StartBackgroundChange()
    {
        StartCoroutine(BackgroundChange());
    }

    /// <summary>
    /// Fades the death screen in over backgroundFadeTime with alpha = 1 - r², where r falls from 1
    /// to 0. Halfway, r = 0.5 gives alpha 0.75. It stops early if deathGroup is null.
    /// </summary>
    private IEnumerator BackgroundChange()
    {
        var t = backgroundFadeTime;
        while (t > 0 && deathGroup != null)
        {
            t -= Time.deltaTime;
            var timeRatio = t / backgroundFadeTime;
            deathGroup.alpha = 1 - timeRatio * timeRatio;
            yield return null;
        }
    }

    public void Respawn(GameObject obj)
    {
        obj.transform.position = RespawnPos;
    }

    public void AddWater()
    {
        waterCount++;
        // The count is clamped so it never exceeds maxWaterCount.
        if (waterCount >= maxWaterCount)
        {
            waterCount = maxWaterCount;
            Debug.Log("YOU WIN BITCH");
        }
    }

    public void AddDeath()
    {
        deaths++;
    }

    public int GetWaterCount()
    {
        return waterCount;
    }

    public int GetDeaths()
    {
        return deaths;
    }
}
