// Stand-in for the Unity engine, written for this project: animation, sound, camera, input,
// console output, events and UI text, as far as the game's scripts and its start use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Holds the animation parameters (bools, floats and triggers) and the state set by Play.
/// </summary>
public class Animator : Behaviour
{
    public float speed = 1f;
    private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    private string state;

    public void Play(string stateName)
    {
        state = stateName;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
        return new AnimatorStateInfo(state);
    }

    public void SetBool(string name, bool value)
    {
        parameters[name] = value ? 1f : 0f;
    }

    /// <summary>
    /// A trigger reads as true once set.
    /// </summary>
    public bool GetBool(string name)
    {
        return parameters.TryGetValue(name, out float value) && value != 0f;
    }

    public void SetFloat(string name, float value)
    {
        parameters[name] = value;
    }

    public void SetTrigger(string name)
    {
        parameters[name] = 1f;
    }
}

/// <summary>
/// The current animation state; it stays in its first loop.
/// </summary>
public struct AnimatorStateInfo
{
    private readonly string name;

    public AnimatorStateInfo(string name)
    {
        this.name = name;
    }

    public float normalizedTime => 0f;

    public bool IsName(string stateName)
    {
        return stateName == name;
    }
}

/// <summary>
/// A sound; the blank placeholder has only its name.
/// </summary>
public class AudioClip : Object
{
}

/// <summary>
/// Plays sounds; here it writes a line naming each clip in place of the sound device.
/// </summary>
public class AudioSource : Behaviour
{
    public void PlayOneShot(AudioClip clip)
    {
        Debug.Log("Sound: " + clip.name);
    }
}

/// <summary>
/// The view; it draws nothing, and a screen point is a point relative to it.
/// </summary>
public class Camera : Behaviour
{
    public static Camera main
    {
        get { return PlayerLoop.objects.Where(obj => obj.activeInHierarchy).Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        return position - transform.position;
    }
}

/// <summary>
/// Draws a sprite; here it draws nothing.
/// </summary>
public class SpriteRenderer : Behaviour
{
}

/// <summary>
/// Console output; drawing does nothing.
/// </summary>
public static class Debug
{
    public static void Log(object message)
    {
        Console.WriteLine(message);
    }

    public static void DrawRay(Vector3 start, Vector3 direction, Color color)
    {
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
    }
}

/// <summary>
/// Keys by name.
/// </summary>
public enum KeyCode
{
    Space
}

/// <summary>
/// Virtual buttons, keys and axes by name; a press or release shows as down or up in the one
/// frame after it.
/// </summary>
public static class Input
{
    private static readonly Dictionary<string, (float value, float before, int frame)> controls = new Dictionary<string, (float, float, int)>();

    /// <summary>
    /// Stand-in only: what the player does to a button, key or axis.
    /// </summary>
    public static void Set(string name, float value)
    {
        controls[name] = (value, GetAxis(name), Time.frameCount + 1);
    }

    public static float GetAxis(string axisName)
    {
        return controls.TryGetValue(axisName, out var control) ? control.value : 0f;
    }

    public static bool GetButton(string buttonName)
    {
        return GetAxis(buttonName) != 0f;
    }

    public static bool GetButtonDown(string buttonName)
    {
        return controls.TryGetValue(buttonName, out var control) && control.frame == Time.frameCount && control.before == 0f && control.value != 0f;
    }

    public static bool GetButtonUp(string buttonName)
    {
        return controls.TryGetValue(buttonName, out var control) && control.frame == Time.frameCount && control.before != 0f && control.value == 0f;
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return GetButtonUp(key.ToString());
    }
}
