// Stand-in for the Unity engine, written for this project: vectors, rotations, time, random
// numbers and curves, as far as the game's scripts and its start use them.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// A 2D vector.
/// </summary>
public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 up => new Vector2(0f, 1f);
    public static Vector2 down => new Vector2(0f, -1f);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }
}

/// <summary>
/// A 3D vector.
/// </summary>
public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0f)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 up => new Vector3(0f, 1f);
    public static Vector3 right => new Vector3(1f, 0f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

/// <summary>
/// A rotation; a 2D game only turns about z, so that angle is all it holds.
/// </summary>
public struct Quaternion
{
    private readonly float angle;

    internal Quaternion(float degrees)
    {
        angle = (degrees % 360f + 360f) % 360f;
    }

    public static Quaternion identity => new Quaternion(0f);

    public Vector3 eulerAngles => new Vector3(0f, 0f, angle);

    internal float Radians => angle * MathF.PI / 180f;

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        return new Quaternion(a.angle + (b.angle - a.angle) * Mathf.Clamp(t, 0f, 1f));
    }

    public static bool operator ==(Quaternion a, Quaternion b) => a.angle == b.angle;
    public static bool operator !=(Quaternion a, Quaternion b) => a.angle != b.angle;
    public override bool Equals(object obj) => obj is Quaternion other && other == this;
    public override int GetHashCode() => angle.GetHashCode();
}

/// <summary>
/// A box in space.
/// </summary>
public struct Bounds
{
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size)
    {
        this.center = center;
        extents = size * 0.5f;
    }
}

/// <summary>
/// Number helpers.
/// </summary>
public static class Mathf
{
    public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

/// <summary>
/// Random numbers: a float range holds both ends, an int range leaves out the upper one.
/// </summary>
public static class Random
{
    private static readonly System.Random random = new System.Random();

    public static float Range(float min, float max)
    {
        return min + (max - min) * random.Next(int.MaxValue) / (int.MaxValue - 1f);
    }

    public static int Range(int min, int max)
    {
        return max > min ? random.Next(min, max) : min;
    }
}

/// <summary>
/// Frame time: every frame is one fixed step long.
/// </summary>
public static class Time
{
    public static float time;
    public static int frameCount;
    public static float fixedDeltaTime = 0.02f;
    public static float deltaTime = 0.02f;
}

/// <summary>
/// A colour; drawing does nothing here, so it holds no value.
/// </summary>
public struct Color
{
    public static Color green => new Color();
    public static Color red => new Color();
    public static Color cyan => new Color();
}

/// <summary>
/// A point on an animation curve.
/// </summary>
public struct Keyframe
{
    public float time, value;

    public Keyframe(float time, float value)
    {
        this.time = time;
        this.value = value;
    }
}

/// <summary>
/// A curve through its keys, straight between them and flat beyond the ends.
/// </summary>
public class AnimationCurve
{
    private readonly Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys)
    {
        this.keys = keys;
    }

    public float Evaluate(float time)
    {
        if (time <= keys[0].time)
            return keys[0].value;
        for (int i = 1; i < keys.Length; i++)
        {
            if (time <= keys[i].time)
                return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
        }
        return keys.Last().value;
    }
}

/// <summary>
/// A set of layers as bits; the layer table holds Unity's built-in names.
/// </summary>
public struct LayerMask
{
    /// <summary>
    /// Stand-in only: the project's settings add their own layers here.
    /// </summary>
    public static readonly string[] layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.Concat(new string[26]).ToArray();

    private int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };

    public static int NameToLayer(string layerName)
    {
        return Array.IndexOf(layerNames, layerName);
    }
}
