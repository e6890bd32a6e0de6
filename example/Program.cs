// The start: Unity's part for the game's scripts, and no more. It registers the scenes, built from the
// scripts with their fields set as the scene files would, runs frames, feeds the input, the contacts and
// the death state's exit at the moments a player would cause them, and prints what the player sees.
using System;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using static Scenery;

GameObject player = null, floor = null, leftWall = null, rightWall = null, ground = null, wall = null, platform = null,
    ghost = null, sign = null, gate = null, inWall = null, pit = null, water = null, checkpoint = null, pauseMenu = null, door = null;
MainMenuController menu = null, quit = null;
Pause pause = null;
TextMeshProUGUI deathsText = null, waterText = null;
string[] levels = { "Level01", "Level02" };

// LoadSceneAsync gives a scene the index of its registration, so MainMenu is buildIndex 0, Loading
// 1, Level01 2 and Level02 3. Each lambda runs while that scene is the one being built, so the
// objects it makes belong to it.
Host.AddScene("MainMenu", () =>
{
    // Awake runs only after the whole lambda returns, once for each active object in creation
    // order, so Stage's camera, death screen and HUD wake before the scripts made after them.
    Stage();
    var controller = new GameObject("GameController");
    // Set assigns the field by reflection and returns its target, which lets calls chain. A field
    // name that does not exist makes GetField return null and the call throw.
    controller.AddComponent<GameController>().Set("loadingScene", "Loading").Set("levels", levels);
    controller.AddComponent<ChangerTimes>().changeTime = 4;
    (player, floor, leftWall, rightWall) = Player(new Vector2(0, 1));
    // The sensors are the player's children in the scene file; with no parenting here they are kept with it.
    Object.DontDestroyOnLoad(floor);
    Object.DontDestroyOnLoad(leftWall);
    Object.DontDestroyOnLoad(rightWall);
    // The spawn checkpoint sits at the same point the player is created.
    Solid("Spawn", new Vector2(0, 1)).AddComponent<Checkpoint>();
    menu = new GameObject("StartButton").AddComponent<MainMenuController>();
});
Host.AddScene("Loading", () => new GameObject("LoadingScreen"));
Host.AddScene("Level01", () =>
{
    Stage();
    ground = Solid("Ground", new Vector2(0, 0), "Ground");
    ground.AddComponent<SpriteRenderer>();
    ground.AddComponent<MaterialChanger>();
    wall = Solid("Wall", new Vector2(-5, 1), "Ground");
    // Made without Solid, so this object has no Collider2D; only its renderer and Impostor are
    // added.
    ghost = new GameObject("PlatformImpostor");
    ghost.transform.position = new Vector2(8, 4);
    ghost.transform.rotation = Quaternion.Euler(0, 0, 30);
    ghost.transform.localScale = new Vector3(2, 1, 1);
    ghost.AddComponent<SpriteRenderer>().size = new Vector2(3, 1);
    var impostor = ghost.AddComponent<Impostor>();
    platform = Solid("Platform", new Vector2(2, 0.5f), "MovingPlatform");
    var platformRenderer = platform.AddComponent<SpriteRenderer>();
    platformRenderer.color = new Color(0.8f, 0.3f, 0.2f);
    // The platform's renderer must be added before this line, because it is the value handed to
    // the impostor.
    impostor.Set("parent", platformRenderer);
    platform.AddComponent<Changer>().Set("imposter", ghost.GetComponent<SpriteRenderer>());
    // The platform is its own reference point.
    platform.AddComponent<ReferenceVelocity>().Set("referencePoint", platform).Set("jumpMultiplier", 0.5f);
    platform.AddComponent<ColorChanger>().Set("timeMode", TimeMode.Changer).Set("randomColorOffsetHSV", new Vector3(0.3f, 0, 0));
    sign = new GameObject("Sign");
    sign.AddComponent<SpriteRenderer>();
    // Two colour keys: white at time 0, a dark blue at time 1.
    sign.AddComponent<StaticColorChanger>().Set("colorGradient", new Gradient
    {
        colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(new Color(0.2f, 0.2f, 0.6f), 1) }
    });
    gate = Solid("Gate", new Vector2(6, 1));
    gate.AddComponent<Rigidbody2D>();
    gate.AddComponent<SpriteRenderer>();
    // Set returns the SimulatedRBChanger itself, so its trigger methods can be handed to the
    // sensor on the next line.
    var solidify = gate.AddComponent<SimulatedRBChanger>().Set("simLayer", "Ground").Set("notSimLayer", "Ghost");
    // The sensor is a separate object; contacts sent to it are relayed to the gate's callbacks
    // through Trigger's events.
    inWall = Sensor("GateInside", solidify.OnTriggerInWallEnter, solidify.OnTriggerInWallExit);
    new GameObject("PostProcessing").AddComponent<VolumeChanger>();
    pit = Solid("Pit", new Vector2(3, -5));
    pit.AddComponent<Deathzone>();
    water = Solid("Water", new Vector2(8, 1), "Water");
    water.AddComponent<SpriteRenderer>();
    water.AddComponent<AudioSource>();
    water.AddComponent<Water>();
    checkpoint = Solid("Checkpoint", new Vector2(10, 0));
    checkpoint.AddComponent<Checkpoint>().Set("resetPosition", new Vector2(0, 1));
    pauseMenu = new GameObject("PauseMenu");
    // Deactivated before the lambda returns, so LoadSceneAsync does not wake its components and
    // Live leaves it out of every frame.
    pauseMenu.SetActive(false);
    pause = new GameObject("PauseButton").AddComponent<Pause>().Set("pauseMenu", pauseMenu);
    door = Solid("Door", new Vector2(12, 1));
    door.AddComponent<Teleporter>().Set("scene", "Level02");
});
Host.AddScene("Level02", () =>
{
    Stage();
    // Level02 has its own GameController; the count printed after the teleport shows how many of
    // them exist.
    new GameObject("GameController").AddComponent<GameController>().Set("loadingScene", "Loading").Set("levels", levels);
    Solid("Start", new Vector2(0, 1)).AddComponent<Checkpoint>();
    new GameObject("PostProcessing").AddComponent<VolumeChanger>();
    quit = new GameObject("QuitButton").AddComponent<MainMenuController>();
});

// What the render pipeline and the Exit button's platform would do.
VolumeManager.instance.stack = new VolumeStack();
// Prints only when the quitting event is raised.
Application.quitting += () => Console.WriteLine("[main menu] Exit: Application.Quit called, the game closes");
// The load builds and wakes MainMenu before returning, but Start runs only on the next Frame.
SceneManager.LoadSceneAsync("MainMenu");
Host.Frame();
Show("main menu", "menu up; Start pushed");
// Coroutines it starts run at once up to their first real wait; a finished AsyncOperation does not
// wait, so a scene change can complete within the next Frame.
menu.OnStartButtonPush();
Host.Frame();
Show("scene change", $"through Loading; camera follows {Camera().Follow.gameObject.name}, looks at {Camera().LookAt.gameObject.name}");
Show("checkpoints", $"the first checkpoint found is the spawn: RespawnPos {GameController.Instance.RespawnPos}");
// Puts the player on the ground's top: y = 0 + 1 = 1.
Land(ground);

Moves().OnMove(new InputAction.CallbackContext(InputActionPhase.Performed, 1));
Host.Frames(5);
Show("run", "right held 0.1 s: speeding up");
Host.Frames(20);
Show("run", $"right held 0.5 s: full speed; flipX {player.GetComponent<SpriteRenderer>().flipX}");
// The contact goes to the wall sensor, not to the player; leaving it at 114 clears it before the
// left-wall test.
Enter(rightWall, wall);
Host.Frames(2);
Show("run", "right wall touched: no push into it");
Exit(rightWall, wall);
Moves().OnMove(new InputAction.CallbackContext(InputActionPhase.Performed, -1));
Enter(leftWall, wall);
Host.Frames(20);
Show("run", $"left held against a left wall: no push into it; flipX {player.GetComponent<SpriteRenderer>().flipX}");
Exit(leftWall, wall);
// A cancelled move carries 0, the released stick.
Moves().OnMove(new InputAction.CallbackContext(InputActionPhase.Canceled, 0));
Host.Frames(15);
Show("run", "released: slowed to a stop");

// The jump is pressed while the floor contact still holds; only then is the floor left.
Moves().OnJump(new InputAction.CallbackContext(InputActionPhase.Started));
Exit(floor, ground);
Show("jump", $"pressed on the floor: Jump trigger {Anim().GetBool("Jump")}");
Host.Frames(5);
Moves().OnJump(new InputAction.CallbackContext(InputActionPhase.Canceled));
Show("jump", "released while rising: the rise halves");
Host.Frames(5);
Show("jump", "rising without jump held: damped to a stop");
// The physics step in Host.Frame only moves bodies by velocity times fixedDeltaTime, with no
// gravity, so the fall speed is set here by hand.
Body().velocity = new Vector2(0, -30);
Host.Frame();
Show("jump", "a long fall (set as gravity would): capped");
// The floor contact ended at 125 and has not come back.
Moves().OnJump(new InputAction.CallbackContext(InputActionPhase.Started));
Show("jump", "pressed in the air: nothing");
Land(ground);
Show("jump", $"landed standing: Run {Anim().GetBool("Run")}, Iddle {Anim().GetBool("Iddle")}");

// The ground contact ends before landing on the platform, so the floor sensor holds one contact: y
// = 0.5 + 1 = 1.5.
Exit(floor, ground);
Land(platform);
Host.Frames(3);
// Read after the frames so the platform has had updates to move in.
var platformVelocity = platform.GetComponent<ReferenceVelocity>().Velocity;
Show("moving platforms", $"on the platform, moving {platformVelocity}: carried along");
Moves().OnJump(new InputAction.CallbackContext(InputActionPhase.Started));
Show("moving platforms", "jump from the rising platform: boosted");
Moves().OnJump(new InputAction.CallbackContext(InputActionPhase.Canceled));
Exit(floor, platform);
Host.Frames(2);
Show("moving platforms", "left it: no longer carried");
Land(ground);

Show("water", $"before: {Changers()}");
// SendMessage delivers the water's collider to the player's own scripts.
Enter(player, water);
Show("water", $"collected: sound {water.GetComponent<AudioSource>().isPlaying}, pickup {water.GetComponent<SpriteRenderer>().color}; tweens completed: {Changers()}");
// Sent right after the first touch, with no frame between.
Enter(player, water);
Show("water", "touched again while re-arming: ignored");
Host.Frames(12);
Show("changers", $"rewound over resetTime, the platform's eased sequence still going back: {Changers()}");
Host.Frames(35);
Show("transform changer", $"the platform is back at its start and sets off again: {Changers()}");
Host.Frames(65);
Show("changers", $"forward again, 2 s in: {Changers()}");

// The gate's sensor receives the player's collider and keeps it until 175.
Enter(inWall, player);
Host.Frames(110);
Show("solidifying wall", $"the player stood inside as it turned solid: {Changers()}; Death trigger {Anim().GetBool("Death")}");
Host.Frames(60);
Show("solidifying wall", "it stays solid: the player died once");
Show("water", $"re-armed and blinked: pickup {water.GetComponent<SpriteRenderer>().color}");
Moves().OnMove(new InputAction.CallbackContext(InputActionPhase.Performed, 1));
Host.Frames(5);
Show("death and respawn", $"movement locked: lockMovement {Moves().lockMovement}");
// Calls the death state's exit directly, with a default state info and layer 0.
new DeathAnimationBehaviour().OnStateExit(Anim(), default, 0);
Exit(inWall, player);
Moves().OnMove(new InputAction.CallbackContext(InputActionPhase.Canceled, 0));
Host.Frames(15);
Show("death and respawn", $"death state left: at RespawnPos, lockMovement {Moves().lockMovement}");

// Delivered to the checkpoint's scripts, with the player's collider.
Enter(checkpoint, player);
Show("checkpoints", $"DYNAMIC checkpoint at {(Vector2)checkpoint.transform.position} touched: RespawnPos {GameController.Instance.RespawnPos}");
Enter(pit, player);
Host.Frame();
Show("death and respawn", $"fell in the pit: lockMovement {Moves().lockMovement}");
new DeathAnimationBehaviour().OnStateExit(Anim(), default, 0);
Show("death and respawn", "respawned at the checkpoint");

pause.OnPauseBTN(new InputAction.CallbackContext(InputActionPhase.Started));
// Recorded before the frames run, for comparison after 10 of them.
var platformAt = (Vector2)platform.transform.position;
Host.Frames(10);
Show("pause", $"paused: menu shown {pauseMenu.activeSelf}, timeScale {Time.timeScale}, platform at {platformAt} then {(Vector2)platform.transform.position} 10 frames on");
// A Performed phase, then a second Started, which is the one that resumes.
pause.OnPauseBTN(new InputAction.CallbackContext(InputActionPhase.Performed));
pause.OnPauseBTN(new InputAction.CallbackContext(InputActionPhase.Started));
Show("pause", $"resumed: menu shown {pauseMenu.activeSelf}, timeScale {Time.timeScale}");

Enter(door, player);
// Counted before Frame, which runs Start for Level02's new scripts first, so the two counts
// compare before and after Start.
int subscribed = ChangerTimes.Instance.changers.Count(changer => changer != null);
Host.Frame();
Show("scene change", $"teleported: player at RespawnPos; camera follows {Camera().Follow.gameObject.name}; "
    + $"GameControllers {Object.FindObjectsOfType<GameController>().Length}; changers subscribed {subscribed} on arrival, "
    + $"{ChangerTimes.Instance.changers.Count(changer => changer != null)} once Level02's started");

// Stage tags each scene's death screen, so this finds the current scene's one.
var deathScreen = GameObject.FindWithTag("DeathScreen").GetComponent<CanvasGroup>();
GameController.Instance.StartBackgroundChange();
// Three checks, 17 frames apart.
for (int i = 0; i < 3; i++)
{
    Host.Frames(17);
    Show("death-screen fade", $"alpha {deathScreen.alpha:F3}");
}
quit.OnExitButtonPush();

// These helpers look up the component on each call, so they follow whatever object player holds.
Rigidbody2D Body() => player.GetComponent<Rigidbody2D>();

Animator Anim() => player.GetComponent<Animator>();

PlayerMovement Moves() => player.GetComponent<PlayerMovement>();

// The camera, the death screen and the HUD that each scene holds.
void Stage()
{
    new GameObject("Camera").AddComponent<CinemachineVirtualCamera>();
    // Alpha starts at 0.
    new GameObject("DeathScreen") { tag = "DeathScreen" }.AddComponent<CanvasGroup>().alpha = 0;
    deathsText = new GameObject("Deaths").AddComponent<TextMeshProUGUI>();
    waterText = new GameObject("WaterCount").AddComponent<TextMeshProUGUI>();
    new GameObject("HUD").AddComponent<UIUpdater>().Set("deaths", deathsText).Set("water", waterText);
}

// The first camera found; unloading a scene destroys its camera, so after a Single load the new
// scene's one is found.
CinemachineVirtualCamera Camera() => Object.FindObjectOfType<CinemachineVirtualCamera>();

// The collision solver's part: the player stops falling on top of what it lands on, and the floor sensor touches it.
void Land(GameObject on)
{
    // Keeps x and puts the player one unit above the surface's origin.
    player.transform.position = new Vector2(player.transform.position.x, on.transform.position.y + 1);
    Body().velocity = new Vector2(Body().velocity.x, 0);
    // The floor contact comes last, after position and velocity are settled.
    Enter(floor, on);
}

string Changers()
{
    // One line with every changed value: the platform's transform, size and colour, the imposter,
    // the sign, the ground material's _Change_T, the vignette and grain, and the gate's body.
    var t = platform.transform;
    var stack = VolumeManager.instance.stack;
    return $"platform at {(Vector2)t.position} turned {t.rotation.eulerAngles.z:F1} scale {(Vector2)t.localScale} size {platform.GetComponent<SpriteRenderer>().size} "
        + $"colour {platform.GetComponent<SpriteRenderer>().color}; imposter shown {ghost.activeSelf}; sign {sign.GetComponent<SpriteRenderer>().color}; "
        + $"ground _Change_T {ground.GetComponent<SpriteRenderer>().material.GetFloat("_Change_T"):F3}; "
        + $"vignette {stack.GetComponent<Vignette>().intensity.value:F3} grain {stack.GetComponent<FilmGrain>().intensity.value:F3}; "
        + $"gate simulated {gate.GetComponent<Rigidbody2D>().simulated}";
}

void Show(string job, string what)
{
    // Each line gives the active scene, the player's position and velocity, and the HUD texts,
    // then the step's own note.
    Console.WriteLine($"[{job}] {SceneManager.GetActiveScene().name}: player {(Vector2)player.transform.position} velocity {Body().velocity}, "
        + $"HUD deaths {deathsText.text} water {waterText.text} | {what}");
}
