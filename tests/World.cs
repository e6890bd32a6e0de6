using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using static Scenery;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world and builds its scene as the game's scene files would.
/// </summary>
public abstract class World
{
    protected GameObject player, floor, leftWall, rightWall, ground;

    protected World() => Host.Reset();

    protected static GameController Controller => GameController.Instance;
    protected PlayerMovement Moves => player.GetComponent<PlayerMovement>();
    protected Rigidbody2D Body => player.GetComponent<Rigidbody2D>();
    protected Animator Anim => player.GetComponent<Animator>();

    protected static void Load(string name, Action build)
    {
        Host.AddScene(name, build);
        SceneManager.LoadSceneAsync(name);
    }

    /// <summary>
    /// A level with the GameController and ChangerTimes (changeTime 1 s), the player and its sensors,
    /// the ground, a spawn checkpoint at (0,1), a camera and a death screen; more adds the test's own.
    /// </summary>
    protected void Level(Action more = null, string name = "Level", string[] levels = null)
    {
        Host.AddScene("Loading", () => new GameObject("LoadingScreen"));
        Load(name, () =>
        {
            Stage();
            var controller = new GameObject("GameController");
            controller.AddComponent<GameController>().Set("loadingScene", "Loading").Set("levels", levels ?? new string[0]);
            controller.AddComponent<ChangerTimes>().changeTime = 1;
            (player, floor, leftWall, rightWall) = Player(new Vector2(0, 1));
            ground = Solid("Ground", Vector2.zero, "Ground");
            Solid("Spawn", new Vector2(0, 1)).AddComponent<Checkpoint>();
            more?.Invoke();
        });
    }

    /// <summary>
    /// The camera and the death screen each scene holds.
    /// </summary>
    protected static void Stage()
    {
        new GameObject("Camera").AddComponent<CinemachineVirtualCamera>();
        new GameObject("DeathScreen") { tag = "DeathScreen" }.AddComponent<CanvasGroup>().alpha = 0;
    }

    protected static GameObject Pickup(string layer = "Water")
    {
        var water = Solid("Water", new Vector2(3, 1), layer);
        water.AddComponent<SpriteRenderer>();
        water.AddComponent<AudioSource>();
        water.AddComponent<Water>();
        return water;
    }

    protected static InputAction.CallbackContext Input(InputActionPhase phase, float value = 0) => new InputAction.CallbackContext(phase, value);

    protected static void At(Vector2 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 2);
        Assert.Equal(expected.y, actual.y, 2);
    }
}
