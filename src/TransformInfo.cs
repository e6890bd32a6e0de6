/*
 * A private struct pairing a 2D movement with a time step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

struct TransformInfo
{
    private Vector2 movement;
    private float deltaTime;
}
