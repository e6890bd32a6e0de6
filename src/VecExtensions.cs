/*
 * Extension helpers that return edited copies of Unity's struct vectors and colors; because the
 * receiver is a copy, callers must assign the result, as PlayerMovement does with _rb.velocity.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public static class VecExtensions
{
    public static Vector2 WithX(this Vector2 vec, float x)
    {
        vec.x = x;
        return vec;
    }

    public static Vector2 WithY(this Vector2 vec, float y)
    {
        vec.y = y;
        return vec;
    }

    public static Vector2 AddY(this Vector2 vec, float amountY)
    {
        vec.y += amountY;
        return vec;
    }

    public static Vector2 MultX(this Vector2 vec, float amountX)
    {
        vec.x *= amountX;
        return vec;
    }

    public static Vector2 MultY(this Vector2 vec, float amountY)
    {
        vec.y *= amountY;
        return vec;
    }

    /// <summary>
    /// Appends alpha as w: (1,2,3) with 0.5 gives (1,2,3,0.5).
    /// </summary>
    public static Vector4 WithAlpha(this Vector3 vec, float a)
    {
        return new Vector4(vec.x, vec.y, vec.z, a);
    }

    public static Color WithAlpha(this Color col, float a)
    {
        return new Color(col.r, col.g, col.b, a);
    }

    /// <summary>
    /// Drops z, e.g. (1,2,3) gives (1,2).
    /// </summary>
    public static Vector2 ToVec2(this Vector3 vec)
    {
        return new Vector2(vec.x, vec.y);
    }

    public static Vector3 ToVec3(this Vector2 vec, float z)
    {
        return new Vector3(vec.x, vec.y, z);
    }

    public static Vector3 WithZ(this Vector3 vec, float z)
    {
        vec.z = z;
        return vec;
    }

    /// <summary>
    /// Part-by-part product, e.g. (1,2,3) by (3,4,5) gives (3,8,15).
    /// </summary>
    public static Vector3 MultParts(this Vector3 vec, Vector3 other)
    {
        return new Vector3(vec.x * other.x, vec.y * other.y, vec.z * other.z);
    }

    /// <summary>
    /// Angle is in radians, as Mathf.Cos and Mathf.Sin expect: magnitude 2 at π/2 gives about
    /// (0,2), and at 0 gives (2,0).
    /// </summary>
    public static Vector2 FromMagnitudeAndAngle(float magnitude, float angle)
    {
        var x = magnitude * Mathf.Cos(angle);
        var y = magnitude * Mathf.Sin(angle);
        return new Vector2(x, y);
    }
}
