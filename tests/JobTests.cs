/*
 * Drives the game scripts end to end, one test per job. Each test builds a scene through Level,
 * sometimes with extra objects, then feeds it input callbacks, Enter and Exit calls and host
 * frames. It then asserts on bodies, animator flags, colours, counters and scenes. Host frames run
 * on the stub Time, whose deltaTime is 0.02 s at timeScale 1, so 25 frames are 0.5 s. Fade and
 * Gate at the end are shared with RuleTests.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;
using static Scenery;

/// <summary>
/// One test a job, through the scripts as the game's scenes join them.
/// </summary>
public class JobTests : World
{
    [Fact]
    public void Run_RampsToSpeedBothWaysAndFlips()
    {
        Level();
        Moves.OnMove(Input(InputActionPhase.Performed, 1));
        // Five frames (0.1 s) must leave the speed strictly between the start and the cap, so the
        // run ramps up rather than jumping to 10.
        Host.Frames(5);
        Assert.InRange(Body.velocity.x, 1f, 9f);
        // With 25 frames in all, the speed must sit exactly at 10, which the later checks treat as
        // the run speed in both directions.
        Host.Frames(20);
        Assert.Equal(10f, Body.velocity.x);
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);
        // Reversing from +10 to -10 must finish within 30 frames and flip the sprite; the flip
        // follows the sign of the input.
        Moves.OnMove(Input(InputActionPhase.Performed, -1));
        Host.Frames(30);
        Assert.Equal(-10f, Body.velocity.x);
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
        // A Canceled context carries the default value 0, and the speed must reach 0 within 15
        // frames.
        Moves.OnMove(Input(InputActionPhase.Canceled));
        Host.Frames(15);
        Assert.Equal(0f, Body.velocity.x);
    }

    [Fact]
    public void Jump_FromTheFloor_ReleaseHalvesTheRise_ThenDamped()
    {
        Level();
        // One frame runs before the floor contact, so the jump is tested from a started scene.
        Host.Frame();
        Enter(floor, ground);
        // The rise is checked right after the callback, with no frame between, so the Started
        // phase alone must set the y velocity to 10.
        Moves.OnJump(Input(InputActionPhase.Started));
        Assert.Equal(10f, Body.velocity.y);
        Assert.True(Anim.GetBool("Jump"));
        Host.Frames(5);
        Assert.Equal(10f, Body.velocity.y);
        // Releasing mid-rise halves the y velocity at once, from 10 to 5; five more frames must
        // bring it to 0.
        Moves.OnJump(Input(InputActionPhase.Canceled));
        Assert.Equal(5f, Body.velocity.y);
        Host.Frames(5);
        Assert.Equal(0f, Body.velocity.y);
    }

    [Fact]
    public void MovingPlatform_CarriesThePlayer_BoostsTheJump_UntilLeft()
    {
        GameObject platform = null;
        Level(() =>
        {
            platform = Solid("Platform", Vector2.zero, "MovingPlatform");
            platform.AddComponent<ReferenceVelocity>().Set("referencePoint", platform).Set("jumpMultiplier", 2f);
        });
        Host.Frame();
        Enter(floor, platform);
        for (int i = 0; i < 3; i++)
        {
            // Each frame moves the platform by (0.02, 0.01). At 0.02 s a frame that is a speed of
            // (1, 0.5) units per second, hence the x velocity of 1 checked below.
            platform.transform.position += new Vector3(0.02f, 0.01f, 0);
            Host.Frame();
        }
        Assert.Equal(1f, Body.velocity.x, 0.01f);
        Moves.OnJump(Input(InputActionPhase.Started));
        // Worked value: the jump of 10 plus the platform's y speed 0.5 times jumpMultiplier 2
        // gives 11.
        Assert.Equal(10f + 0.5f * 2, Body.velocity.y, 0.01f);
        // After the floor contact with the platform ends, one frame must drop the carried x
        // velocity to 0.
        Exit(floor, platform);
        Host.Frame();
        Assert.Equal(0f, Body.velocity.x);
    }

    [Fact]
    public void Deathzone_KillsAndLocks_StateExitRespawns()
    {
        GameObject pit = null;
        Level(() => (pit = Solid("Pit", new Vector2(5, -5))).AddComponent<Deathzone>());
        Host.Frame();
        // A velocity of (3, -4) is set first so the check below shows the death zeroing the fall.
        Body.velocity = new Vector2(3, -4);
        Enter(pit, player);
        Assert.True(Anim.GetBool("Death"));
        Assert.Equal(1, Controller.GetDeaths());
        Assert.Equal(0f, Body.velocity.y);
        // Move input given while dead must leave x at 0 through five frames, so the lock holds
        // during the death.
        Moves.OnMove(Input(InputActionPhase.Performed, 1));
        Host.Frames(5);
        Assert.Equal(0f, Body.velocity.x);
        // The player is placed in the pit before OnStateExit is called directly, with a default
        // state info and layer 0. The respawn must then carry the player back to the spawn (0, 1).
        player.transform.position = new Vector2(5, -5);
        new DeathAnimationBehaviour().OnStateExit(Anim, default, 0);
        At(new Vector2(0, 1), player.transform.position);
        Assert.False(Moves.lockMovement);
    }

    [Fact]
    public void FirstCheckpointIsTheSpawn_DynamicOneOffsetsFromItself()
    {
        GameObject checkpoint = null;
        Level(() => (checkpoint = Solid("Checkpoint", new Vector2(10, 2))).AddComponent<Checkpoint>().Set("resetPosition", new Vector2(0, 1)));
        // Before any checkpoint is touched, the respawn point is already (0, 1), the first
        // checkpoint's resetPosition.
        At(new Vector2(0, 1), Controller.RespawnPos);
        Enter(checkpoint, player);
        // Worked value: the dynamic checkpoint at (10, 2) yields (10, 3), its own position plus
        // the offset (0, 1).
        At(new Vector2(10, 3), Controller.RespawnPos);
    }

    [Fact]
    public void Water_CountsRewindsChangers_IgnoredUntilRearmed_ThenBlinks()
    {
        GameObject water = null, sign = null;
        Level(() =>
        {
            water = Pickup();
            sign = new GameObject("Sign");
            sign.AddComponent<SpriteRenderer>();
            sign.AddComponent<MaterialChanger>();
        });
        var material = sign.GetComponent<SpriteRenderer>().material;
        // 25 frames (0.5 s) put the sign's _Change_T midway before the pickup, so the rewind below
        // has something to undo.
        Host.Frames(25);
        Enter(player, water);
        // The second touch must not count: the pickup is disarmed, shown by its alpha of 0.2 and
        // the count staying at 1.
        Enter(player, water);
        Assert.Equal(1, Controller.GetWaterCount());
        Assert.True(water.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0.2f, water.GetComponent<SpriteRenderer>().color.a, 0.001f);
        // Twelve frames after the pickup, the sign's _Change_T must be back near 0.
        Host.Frames(12);
        Assert.InRange(material.GetFloat("_Change_T"), 0f, 0.05f);
        // 124 frames (2.48 s) after the pickup its alpha is 1 again, and a new touch must count,
        // raising the total to 2.
        Host.Frames(112);
        Assert.Equal(1f, water.GetComponent<SpriteRenderer>().color.a);
        Enter(player, water);
        Assert.Equal(2, Controller.GetWaterCount());
    }

    [Fact]
    public void Changer_TweensToTheImpostorsPose_WaterCompletesItThenRewindsAndRepeats()
    {
        GameObject platform = null, ghost = null, water = null;
        Level(() =>
        {
            // The Changer starts before its impostor: the impostor's Start must not compound the scale.
            platform = new GameObject("Platform");
            platform.transform.position = new Vector2(1, 1);
            var renderer = platform.AddComponent<SpriteRenderer>();
            var changer = platform.AddComponent<Changer>();
            ghost = new GameObject("Impostor");
            ghost.transform.position = new Vector2(4, 2);
            ghost.transform.rotation = Quaternion.Euler(0, 0, 90);
            ghost.transform.localScale = new Vector3(2, 3, 1);
            ghost.AddComponent<SpriteRenderer>().size = new Vector2(3, 1);
            changer.Set("imposter", ghost.GetComponent<SpriteRenderer>());
            ghost.AddComponent<Impostor>().Set("parent", renderer);
            water = Pickup();
        });
        var body = platform.transform;
        // 25 frames in, the impostor must be hidden and the platform partway, with x strictly
        // inside 1.1..4.9.
        Host.Frames(25);
        Assert.False(ghost.activeSelf);
        Assert.InRange(body.position.x, 1.1f, 4.9f);
        Enter(player, water);
        // Water completes the tween at once. The expected end (5, 3) is the platform's start (1,
        // 1) plus the impostor's (4, 2), with the impostor's 90 degree turn and its (2, 3) scale.
        At(new Vector2(5, 3), body.position);
        Assert.Equal(90f, body.rotation.eulerAngles.z, 0.01f);
        At(new Vector2(2, 3), body.localScale);
        At(new Vector2(3, 1), platform.GetComponent<SpriteRenderer>().size);
        float nearest = float.MaxValue;
        // Over 62 frames (1.24 s) the lowest x is recorded. It must come back to within 0.1 of the
        // start x of 1, and the last frame must find the platform at the end pose again, so the
        // cycle repeats.
        for (int i = 0; i < 62; i++)
        {
            Host.Frame();
            nearest = System.Math.Min(nearest, body.position.x);
        }
        Assert.InRange(nearest, 1f, 1.1f);
        At(new Vector2(5, 3), body.position);
        At(new Vector2(2, 3), body.localScale);
    }

    [Fact]
    public void ColorChangers_BlendToTheirTargets_AndBackOnReset()
    {
        GameObject tinted = null, painted = null;
        var baseColor = new Color(0.2f, 0.4f, 0.8f);
        Level(() =>
        {
            tinted = new GameObject("Tinted");
            tinted.AddComponent<SpriteRenderer>().color = baseColor;
            tinted.AddComponent<ColorChanger>().Set("randomColorOffsetHSV", new Vector3(0.2f, 0, 0));
            painted = new GameObject("Painted");
            painted.AddComponent<SpriteRenderer>();
            painted.AddComponent<StaticColorChanger>().Set("colorGradient", Fade(new Color(1, 0, 0), new Color(0, 0, 1)));
        });
        // The base colour's HSV is the reference, since ColorChanger may offset only hue here: the
        // offset vector is (0.2, 0, 0).
        Color.RGBToHSV(baseColor, out float h, out float s, out float v);
        // 51 frames are 1.02 s, past the point where the painted gradient reaches blue (b = 1).
        Host.Frames(51);
        Color.RGBToHSV(tinted.GetComponent<SpriteRenderer>().color, out float hue, out float saturation, out float value);
        Assert.InRange(hue, h, h + 0.21f);
        Assert.Equal(s, saturation, 0.001f);
        Assert.Equal(v, value, 0.001f);
        Assert.Equal(1f, painted.GetComponent<SpriteRenderer>().color.b, 0.001f);
        // WaterCollected is called directly, without a pickup. Five frames later the painted blue
        // must be halfway back (0.5), and after eleven frames near the start of the gradient.
        ChangerTimes.Instance.WaterCollected();
        Host.Frames(5);
        Assert.Equal(0.5f, painted.GetComponent<SpriteRenderer>().color.b, 0.001f);
        Host.Frames(6);
        Color.RGBToHSV(tinted.GetComponent<SpriteRenderer>().color, out hue, out _, out _);
        Assert.InRange(hue, h - 0.001f, h + 0.01f);
        Assert.InRange(painted.GetComponent<SpriteRenderer>().color.b, 0f, 0.05f);
    }

    [Fact]
    public void MaterialChanger_RunsChangeT_UpOverChangeTime_DownOnReset()
    {
        GameObject sign = null;
        Level(() => (sign = new GameObject("Sign")).AddComponent<SpriteRenderer>().gameObject.AddComponent<MaterialChanger>());
        var material = sign.GetComponent<SpriteRenderer>().material;
        Host.Frames(25);
        // Worked value: 25 frames of 0.02 s give 0.5, so _Change_T must track elapsed time over a
        // change time of one second.
        Assert.Equal(0.5f, material.GetFloat("_Change_T"), 0.001f);
        ChangerTimes.Instance.WaterCollected();
        // Three frames after the reset it must read 0.7 and after eleven it must be near 0, so the
        // reset must not simply zero it.
        Host.Frames(3);
        Assert.Equal(0.7f, material.GetFloat("_Change_T"), 0.001f);
        Host.Frames(8);
        Assert.InRange(material.GetFloat("_Change_T"), 0f, 0.05f);
    }

    [Fact]
    public void Wall_TurnsSolidAfterChangeTime_KillingThePlayerInside_ResetMakesItPassable()
    {
        GameObject gate = null, inside = null;
        Level(() => (gate, inside) = Gate());
        var body = gate.GetComponent<Rigidbody2D>();
        Host.Frame();
        // Before its change time the gate must be passable: not simulated and on the Ghost layer.
        Assert.False(body.simulated);
        Assert.Equal(LayerMask.NameToLayer("Ghost"), gate.layer);
        Enter(inside, player);
        // The loop stops as soon as the body simulates, with a cap of 60 frames (1.2 s) so a gate
        // that never turns solid fails the assert instead of looping.
        for (int i = 0; i < 60 && !body.simulated; i++)
        {
            Host.Frame();
        }
        Assert.True(body.simulated);
        Assert.Equal(LayerMask.NameToLayer("Ground"), gate.layer);
        Assert.Equal(1, Controller.GetDeaths());
        ChangerTimes.Instance.WaterCollected();
        // The reset must make the gate passable again within the call itself; no frame runs before
        // the check.
        Assert.False(body.simulated);
        Assert.Equal(LayerMask.NameToLayer("Ghost"), gate.layer);
    }

    [Fact]
    public void VolumeChanger_RaisesEffectsAsTSquared_LowersThemOnReset()
    {
        Level(() => new GameObject("PostProcessing").AddComponent<VolumeChanger>());
        // The stack is assigned only after Level. VolumeChanger must reach it through
        // VolumeManager.instance on later frames, since the stub stack is null until set.
        var stack = VolumeManager.instance.stack = new VolumeStack();
        Host.Frames(26);
        // Worked value: the maximum 0.6 times t squared at t = 0.5 gives 0.15 for both effects.
        Assert.Equal(0.6f * 0.25f, stack.GetComponent<Vignette>().intensity.value, 0.001f);
        Assert.Equal(0.6f * 0.25f, stack.GetComponent<FilmGrain>().intensity.value, 0.001f);
        ChangerTimes.Instance.WaterCollected();
        Host.Frames(5);
        Assert.Equal(0.6f * 0.75f, stack.GetComponent<Vignette>().intensity.value, 0.001f);
        Assert.Equal(0.6f * 0.75f, stack.GetComponent<FilmGrain>().intensity.value, 0.001f);
    }

    [Fact]
    public void Hud_ShowsDeathsAndWater_SkippingAnUnassignedText()
    {
        TextMeshProUGUI deaths = null, water = null, deathsOnly = null;
        Level(() =>
        {
            deaths = new GameObject("Deaths").AddComponent<TextMeshProUGUI>();
            water = new GameObject("Water").AddComponent<TextMeshProUGUI>();
            new GameObject("HUD").AddComponent<UIUpdater>().Set("deaths", deaths).Set("water", water);
            deathsOnly = new GameObject("DeathsOnly").AddComponent<TextMeshProUGUI>();
            // SmallHUD gets no water text; it must still show the death count, as checked below.
            new GameObject("SmallHUD").AddComponent<UIUpdater>().Set("deaths", deathsOnly);
        });
        Controller.AddDeath();
        Controller.AddDeath();
        Controller.AddWater();
        // One frame runs so the HUDs can copy the two deaths and one water into their texts.
        Host.Frame();
        Assert.Equal("2", deaths.text);
        Assert.Equal("1", water.text);
        Assert.Equal("2", deathsOnly.text);
    }

    [Fact]
    public void Pause_TogglesOnStartedOnly()
    {
        GameObject menu = null;
        Pause pause = null;
        Level(() =>
        {
            (menu = new GameObject("PauseMenu")).SetActive(false);
            pause = new GameObject("PauseButton").AddComponent<Pause>().Set("pauseMenu", menu);
        });
        // Only Started toggles. Pausing sets timeScale to 0, which makes the stub deltaTime 0, and
        // the second Started must restore timeScale to 1.
        pause.OnPauseBTN(Input(InputActionPhase.Started));
        Assert.True(menu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        pause.OnPauseBTN(Input(InputActionPhase.Performed));
        Assert.True(menu.activeSelf);
        pause.OnPauseBTN(Input(InputActionPhase.Canceled));
        Assert.True(menu.activeSelf);
        pause.OnPauseBTN(Input(InputActionPhase.Started));
        Assert.False(menu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MainMenu_StartLoadsTheStartRoom_ExitQuits()
    {
        MainMenuController menu = null;
        Level(() => menu = new GameObject("Menu").AddComponent<MainMenuController>(), "MainMenu");
        // Level01 is registered only after the menu scene loads, before the start button is
        // pushed.
        Host.AddScene("Level01", Stage);
        menu.OnStartButtonPush();
        Assert.Equal("Level01", SceneManager.GetActiveScene().name);
        bool quit = false;
        // The stub Quit only raises quitting, so this handler is how the test sees the exit.
        Application.quitting += () => quit = true;
        menu.OnExitButtonPush();
        Assert.True(quit);
    }

    [Fact]
    public void Teleporter_SwapsLevels_CarryingControllerAndPlayer()
    {
        GameObject door = null;
        Level(() =>
        {
            (door = Solid("Door", new Vector2(9, 1))).AddComponent<Teleporter>().Set("scene", "Next");
            new GameObject("Sign").AddComponent<SpriteRenderer>().gameObject.AddComponent<MaterialChanger>();
        });
        Host.AddScene("Next", () =>
        {
            Stage();
            new GameObject("Sign").AddComponent<SpriteRenderer>().gameObject.AddComponent<MaterialChanger>();
        });
        var controller = Controller;
        Host.Frame();
        // A set RespawnPos gives the arrival position a known value to check after the swap.
        controller.RespawnPos = new Vector2(7, 7);
        Enter(door, player);
        Assert.Equal("Next", SceneManager.GetActiveScene().name);
        // The door belonged to the old scene; the test requires that it compares equal to null
        // after the swap.
        Assert.True(door == null);
        Assert.Same(controller, Controller);
        At(new Vector2(7, 7), player.transform.position);
        var camera = Object.FindObjectOfType<CinemachineVirtualCamera>();
        Assert.Same(player.transform, camera.Follow);
        Assert.Same(player.transform, camera.LookAt);
        // Right after the load, every registered changer entry is null. One frame later exactly
        // one live entry exists, the new scene's Sign.
        Assert.All(ChangerTimes.Instance.changers, Assert.Null);
        Host.Frame();
        Assert.Single(ChangerTimes.Instance.changers, changer => changer != null);
        Controller.StartBackgroundChange();
        // StartBackgroundChange must find the death screen of the new scene, by its tag, and start
        // fading it in.
        Assert.True(GameObject.FindWithTag("DeathScreen").GetComponent<CanvasGroup>().alpha > 0);
    }

    [Fact]
    public void DeathScreen_FadesInAsOneMinusRSquared()
    {
        Level();
        var screen = GameObject.FindWithTag("DeathScreen").GetComponent<CanvasGroup>();
        Controller.StartBackgroundChange();
        // 24 frames must give an alpha of 0.75, which is 1 minus 0.5 squared; 30 more frames must
        // reach 1.
        Host.Frames(24);
        Assert.Equal(0.75f, screen.alpha, 0.001f);
        Host.Frames(30);
        Assert.Equal(1f, screen.alpha, 0.01f);
    }

    /// <summary>
    /// With keys at 0 and 1, Evaluate(t) blends straight from one colour to the other, and the stub
    /// Gradient holds the end colours outside that range.
    /// </summary>
    internal static Gradient Fade(Color from, Color to)
    {
        return new Gradient { colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) } };
    }

    /// <summary>
    /// A wall that solidifies on the Ground layer, passable on Ghost, with its in-wall trigger.
    /// </summary>
    internal static (GameObject, GameObject) Gate()
    {
        var gate = Solid("Gate", new Vector2(6, 1));
        gate.AddComponent<Rigidbody2D>();
        gate.AddComponent<SpriteRenderer>();
        var changer = gate.AddComponent<SimulatedRBChanger>().Set("simLayer", "Ground").Set("notSimLayer", "Ghost");
        // The second item is the object made by Sensor with the changer's in-wall enter and exit
        // handlers; tests pass it to Enter to put the player inside the wall.
        return (gate, Sensor("GateInside", changer.OnTriggerInWallEnter, changer.OnTriggerInWallExit));
    }
}
