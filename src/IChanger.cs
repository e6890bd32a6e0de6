/*
 * Contract with one method that restarts a changer's effect; VolumeChanger implements it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public interface IChanger
{
    void ResetMovement();
}
