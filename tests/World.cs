using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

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
            player = Solid("Player", new Vector2(0, 1), "Player");
            player.tag = "Player";
            var movement = player.AddComponent<PlayerMovement>();
            player.AddComponent<Death>();
            player.AddComponent<WaterCollector>();
            floor = Sensor(movement.OnFloorEnter, movement.OnFloorExit);
            leftWall = Sensor(movement.OnLeftWallEnter, movement.OnLeftWallExit);
            rightWall = Sensor(movement.OnRightWallEnter, movement.OnRightWallExit);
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

    protected static GameObject Solid(string name, Vector2 position, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.position = position;
        go.AddComponent<Collider2D>();
        return go;
    }

    protected static GameObject Sensor(Action<Collider2D> enter, Action<Collider2D> exit)
    {
        var trigger = new GameObject("Sensor").AddComponent<Trigger>();
        trigger.onEnterAction.AddListener(enter);
        trigger.onExitAction.AddListener(exit);
        return trigger.gameObject;
    }

    protected static GameObject Pickup(string layer = "Water")
    {
        var water = Solid("Water", new Vector2(3, 1), layer);
        water.AddComponent<SpriteRenderer>();
        water.AddComponent<AudioSource>();
        water.AddComponent<Water>();
        return water;
    }

    protected static void Enter(GameObject at, GameObject other) => at.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());

    protected static void Exit(GameObject at, GameObject other) => at.SendMessage("OnTriggerExit2D", other.GetComponent<Collider2D>());

    protected static InputAction.CallbackContext Input(InputActionPhase phase, float value = 0) => new InputAction.CallbackContext(phase, value);

    protected static void At(Vector2 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 2);
        Assert.Equal(expected.y, actual.y, 2);
    }
}
