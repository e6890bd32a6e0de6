// How the scenes of the start and the tests place the game's pieces, as its scene files and prefabs
// would, and deliver the contacts the physics engine would.
using System;
using UnityEngine;

public static class Scenery
{
    public static GameObject Solid(string name, Vector2 position, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.position = position;
        go.AddComponent<Collider2D>();
        return go;
    }

    /// <summary>
    /// A trigger whose contacts are relayed through Trigger's events.
    /// </summary>
    public static GameObject Sensor(string name, Action<Collider2D> enter, Action<Collider2D> exit)
    {
        var trigger = new GameObject(name).AddComponent<Trigger>();
        trigger.onEnterAction.AddListener(enter);
        trigger.onExitAction.AddListener(exit);
        return trigger.gameObject;
    }

    /// <summary>
    /// The player as its prefab holds it: tagged and on the Player layer, with its floor and wall sensors.
    /// </summary>
    public static (GameObject player, GameObject floor, GameObject leftWall, GameObject rightWall) Player(Vector2 position)
    {
        var player = Solid("Player", position, "Player");
        player.tag = "Player";
        var movement = player.AddComponent<PlayerMovement>();
        player.AddComponent<Death>();
        player.AddComponent<WaterCollector>();
        return (player, Sensor("FloorSensor", movement.OnFloorEnter, movement.OnFloorExit),
            Sensor("LeftWallSensor", movement.OnLeftWallEnter, movement.OnLeftWallExit),
            Sensor("RightWallSensor", movement.OnRightWallEnter, movement.OnRightWallExit));
    }

    public static void Enter(GameObject at, GameObject other) => at.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());

    public static void Exit(GameObject at, GameObject other) => at.SendMessage("OnTriggerExit2D", other.GetComponent<Collider2D>());
}
