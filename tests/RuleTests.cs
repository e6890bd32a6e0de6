/*
 * Pins down single rules and edge branches of the game scripts in short scenes built by Level.
 * Each test isolates one condition, such as contact with a wall, a second GameController, a scene
 * name shorter than twelve characters or a null volume stack. It checks that the asserted branch
 * holds. Frames run at 0.02 s as in JobTests, whose Gate and Fade fixtures are reused here.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;
using static Scenery;

/// <summary>
/// The faults mended in the scripts, then the rules and branches the jobs rest on.
/// </summary>
public class RuleTests : World
{
    [Fact]
    public void BothWalls_StopThePushIntoThem()
    {
        Level();
        // Against either wall, pushing into it for 20 frames must leave x at 0. The left contact
        // is ended first, so the right wall is tested alone.
        Enter(leftWall, ground);
        Moves.OnMove(Input(InputActionPhase.Performed, -1));
        Host.Frames(20);
        Assert.Equal(0f, Body.velocity.x);
        Exit(leftWall, ground);
        Enter(rightWall, ground);
        Moves.OnMove(Input(InputActionPhase.Performed, 1));
        Host.Frames(20);
        Assert.Equal(0f, Body.velocity.x);
    }

    [Fact]
    public void Wall_TurnsSolidOncePerForwardPass_KillingThePlayerInsideOnce()
    {
        GameObject inside = null;
        Level(() => (_, inside) = JobTests.Gate());
        // The player stays inside for 80 frames (1.6 s) yet dies only once. After a reset, another
        // 80 frames bring the second death, one per forward pass.
        Enter(inside, player);
        Host.Frames(80);
        Assert.Equal(1, Controller.GetDeaths());
        ChangerTimes.Instance.WaterCollected();
        Host.Frames(80);
        Assert.Equal(2, Controller.GetDeaths());
    }

    [Fact]
    public void SceneNamesShorterThanTwelve_StillPlaceThePlayerAndBindTheCamera()
    {
        // "Level01" has only seven characters, and the player must still be placed and the camera
        // bound to it.
        Level(name: "Level01", levels: new[] { "Level01", "Level02" });
        Assert.Same(player.transform, Object.FindObjectOfType<Cinemachine.CinemachineVirtualCamera>().Follow);
    }

    [Fact]
    public void ALevelsOwnGameController_DestroysItself_AndSceneChangesGoOn()
    {
        Level();
        Host.AddScene("Next", () =>
        {
            Stage();
            // The incoming scene has its own GameController. After the load only the original may
            // remain, and the respawn (4, 4) still places the player.
            new GameObject("GameController").AddComponent<GameController>();
        });
        var controller = Controller;
        controller.RespawnPos = new Vector2(4, 4);
        controller.LoadScene("Next");
        Assert.Same(controller, Assert.Single(Object.FindObjectsOfType<GameController>()));
        At(new Vector2(4, 4), player.transform.position);
    }

    [Fact]
    public void CounterLit_OperatorsGiveNewCounters_AddAndSubtractChangeThisOne_ZeroOrBelowIsFalse()
    {
        var counter = new CounterLit();
        Assert.False(counter);
        // Worked value: counter + 2 is a new counter of 2 while counter stays at 0 (false), and
        // two - 2 is a new 0 while two stays true.
        var two = counter + 2;
        Assert.True(two);
        Assert.False(counter);
        Assert.False(two - 2);
        Assert.True(two);
        counter.Add();
        Assert.True(counter);
        // Worked value: Add takes the count from 0 to a true 1, and Subtract(2) takes it to -1,
        // which is false like 0.
        counter.Subtract(2);
        Assert.False(counter);
    }

    [Fact]
    public void Jump_NotInTheAir_FallsCapped_LandingSetsRunOrIddle()
    {
        Level();
        Host.Frame();
        // No floor contact has been entered, so the player counts as airborne: the jump must leave
        // y at 0 and set no Jump flag.
        Moves.OnJump(Input(InputActionPhase.Started));
        Assert.Equal(0f, Body.velocity.y);
        Assert.False(Anim.GetBool("Jump"));
        // A fall of -30 must be capped to -10 after one frame.
        Body.velocity = new Vector2(0, -30);
        Host.Frame();
        Assert.Equal(-10f, Body.velocity.y);
        Moves.OnMove(Input(InputActionPhase.Performed, 1));
        // Landing with move input held sets Run; landing after a cancel sets Iddle instead.
        Enter(floor, ground);
        Assert.True(Anim.GetBool("Run"));
        Assert.False(Anim.GetBool("Iddle"));
        Exit(floor, ground);
        Moves.OnMove(Input(InputActionPhase.Canceled));
        Enter(floor, ground);
        Assert.False(Anim.GetBool("Run"));
        Assert.True(Anim.GetBool("Iddle"));
    }

    [Fact]
    public void Checkpoint_Static_SetsResetPositionAsItIs_OnlyForThePlayer()
    {
        GameObject checkpoint = null;
        Level(() => (checkpoint = Solid("Checkpoint", new Vector2(10, 2))).AddComponent<Checkpoint>()
            .Set("resetPosDetermination", ResetPosDetermination.STATIC).Set("resetPosition", new Vector2(4, 4)));
        // A contact from something other than the player leaves the respawn at the spawn (0, 1).
        // STATIC then uses (4, 4) as given, not offset from the checkpoint's (10, 2).
        Enter(checkpoint, ground);
        At(new Vector2(0, 1), Controller.RespawnPos);
        Enter(checkpoint, player);
        At(new Vector2(4, 4), Controller.RespawnPos);
    }

    [Fact]
    public void Water_IsCappedAtMaxWaterCount()
    {
        Level();
        // With the cap lowered to 2, a third AddWater must leave the count at 2.
        Controller.Set("maxWaterCount", 2);
        for (int i = 0; i < 3; i++)
        {
            Controller.AddWater();
        }
        Assert.Equal(2, Controller.GetWaterCount());
    }

    [Fact]
    public void Contacts_OffTheWaterOrPlayerLayer_AreIgnored()
    {
        GameObject water = null, pit = null, crate = null;
        Level(() =>
        {
            // The water pickup sits on Default and the crate is not the player, so neither contact
            // may change the counters.
            water = Pickup("Default");
            (pit = Solid("Pit", new Vector2(5, -5))).AddComponent<Deathzone>();
            (crate = Solid("Crate", new Vector2(5, -5))).AddComponent<Animator>().gameObject.AddComponent<Death>();
        });
        Enter(player, water);
        Enter(pit, crate);
        Assert.Equal(0, Controller.GetWaterCount());
        Assert.Equal(0, Controller.GetDeaths());
    }

    [Fact]
    public void TimeMode_TakesTimesFromChangerTimes_TheChanger_OrItself()
    {
        SpriteRenderer singleton = null, changer = null, self = null;
        Level(() =>
        {
            singleton = Painted(TimeMode.Singleton);
            changer = Painted(TimeMode.Changer);
            changer.gameObject.AddComponent<Changer>().Set("timeFromSingleton", false).Set("changeTime", 2f)
                .Set("imposter", new GameObject("Impostor").AddComponent<SpriteRenderer>());
            self = Painted(TimeMode.Self);
        });
        // Worked values: black to white makes r the elapsed fraction at 0.5 s. That is 0.5 from
        // the shared times, 0.25 from the Changer's changeTime of 2, and 0.125 from the
        // component's own changeTime of 4.
        Host.Frames(25);
        Assert.Equal(0.5f, singleton.color.r, 0.001f);
        Assert.Equal(0.25f, changer.color.r, 0.001f);
        Assert.Equal(0.125f, self.color.r, 0.001f);
    }

    [Fact]
    public void ColorChanger_ResetAfterEnd_CyclesOn_WithoutItHoldsTheTarget()
    {
        SpriteRenderer cycling = null, holding = null;
        Level(() =>
        {
            cycling = Tinted(true);
            holding = Tinted(false);
        });
        // 55 frames (1.1 s) pass the end first. Over 25 more frames, only the cycling tint may
        // change.
        Host.Frames(55);
        Color cycled = cycling.color, held = holding.color;
        Host.Frames(25);
        Assert.NotEqual(cycled, cycling.color);
        Assert.Equal(held, holding.color);
    }

    [Fact]
    public void VolumeChanger_DoesNothingWhileTheStackIsNull()
    {
        Level(() => new GameObject("PostProcessing").AddComponent<VolumeChanger>());
        // Thirty frames run with the stack still null. Once it is set, 26 frames must give the
        // same 0.15 as when the stack exists from the start.
        Host.Frames(30);
        var stack = VolumeManager.instance.stack = new VolumeStack();
        Host.Frames(26);
        Assert.Equal(0.6f * 0.25f, stack.GetComponent<Vignette>().intensity.value, 0.001f);
    }

    [Fact]
    public void Changer_InEditMode_RefreshesItsValuesFromTheImpostor()
    {
        // isPlaying false stands for the editor's edit mode in the stub.
        Application.isPlaying = false;
        GameObject ghost = null;
        Changer changer = null;
        Load("Edit", () =>
        {
            ghost = new GameObject("Impostor");
            var impostor = ghost.AddComponent<Impostor>();
            ghost.AddComponent<SpriteRenderer>();
            var platform = new GameObject("Platform");
            impostor.Set("parent", platform.AddComponent<SpriteRenderer>());
            changer = platform.AddComponent<Changer>().Set("imposter", ghost.GetComponent<SpriteRenderer>());
        });
        Host.Frame();
        ghost.transform.position = new Vector2(7, 8);
        ghost.GetComponent<SpriteRenderer>().size = new Vector2(2, 2);
        // A frame after the impostor moves and resizes, the changer's final values must follow it.
        // The impostor stays active, unlike in play, where it is hidden.
        Host.Frame();
        At(new Vector2(7, 8), changer.finalPosition);
        At(new Vector2(2, 2), changer.finalSpriteSize);
        Assert.True(ghost.activeSelf);
    }

    /// <summary>
    /// changeTime 4 is set on each painted component but asserted to matter only in Self mode.
    /// </summary>
    static SpriteRenderer Painted(TimeMode mode)
    {
        var renderer = new GameObject("Painted").AddComponent<SpriteRenderer>();
        renderer.gameObject.AddComponent<StaticColorChanger>().Set("timeMode", mode).Set("changeTime", 4f)
            .Set("colorGradient", JobTests.Fade(new Color(0, 0, 0), new Color(1, 1, 1)));
        return renderer;
    }

    /// <summary>
    /// Mid grey leaves room for an offset of 0.3 in hue, saturation and value in either direction.
    /// </summary>
    static SpriteRenderer Tinted(bool resetAfterEnd)
    {
        var renderer = new GameObject("Tinted").AddComponent<SpriteRenderer>();
        renderer.color = new Color(0.5f, 0.5f, 0.5f);
        renderer.gameObject.AddComponent<ColorChanger>().Set("resetAfterEnd", resetAfterEnd).Set("randomColorOffsetHSV", new Vector3(0.3f, 0.3f, 0.3f));
        return renderer;
    }
}
