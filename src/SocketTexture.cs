/*
 * A ScriptableObject asset holding one texture, created from the Data/Texture menu, plus a
 * three-value mode enum.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

enum ChangeMatMode
{
    Forward, Backward, None
}
[CreateAssetMenu(fileName = "Texture", menuName = "Data/Texture")]
public class SocketTexture : ScriptableObject
{
    public Texture texture;
}
