// Stand-in for the Unity engine, written for this project: scene objects, components, Instantiate,
// Destroy and the player loop, as far as the game's scripts and its start use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Base of everything in a scene; a missing object tests false.
/// </summary>
public class Object
{
    public string name;

    public static implicit operator bool(Object obj)
    {
        return (object)obj != null;
    }

    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        GameObject copy = Copy(original);
        copy.transform.SetParent(parent, false);
        PlayerLoop.Wake(copy);
        return copy;
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = Copy(original);
        copy.transform.SetParent(null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        PlayerLoop.Wake(copy);
        return copy;
    }

    /// <summary>
    /// Takes the object out of the scene at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
        PlayerLoop.pendingDestroy.Add((GameObject)obj);
    }

    /// <summary>
    /// Copies the object, its children and components, then points every reference inside the
    /// copy that named a part of the original at the copied part.
    /// </summary>
    private static GameObject Copy(GameObject original)
    {
        Dictionary<object, object> map = new Dictionary<object, object>();
        GameObject copy = Clone(original, map);

        foreach (Component component in map.Values.OfType<Component>())
        {
            for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object[] items)
                    {
                        Object[] copies = (Object[])items.Clone();
                        for (int i = 0; i < copies.Length; i++)
                            copies[i] = (Object)Remap(map, copies[i]);
                        value = copies;
                    }
                    field.SetValue(component, Remap(map, value));
                }
            }
        }
        return copy;
    }

    private static object Remap(Dictionary<object, object> map, object value)
    {
        return value != null && map.TryGetValue(value, out object copy) ? copy : value;
    }

    private static GameObject Clone(GameObject original, Dictionary<object, object> map)
    {
        GameObject copy = (GameObject)original.MemberwiseClone();
        map[original] = copy;
        copy.components = new List<Component>();
        foreach (Component component in original.components)
        {
            Component clone = (Component)component.MemberwiseClone();
            map[component] = clone;
            copy.components.Add(clone);
        }

        copy.transform.children = new List<Transform>();
        foreach (Transform child in original.transform.children)
            copy.transform.children.Add(Clone(child.gameObject, map).transform);

        PlayerLoop.objects.Add(copy);
        return copy;
    }
}

/// <summary>
/// A scene object: a transform, other components, and children through the transform.
/// </summary>
public class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        PlayerLoop.objects.Add(this);
    }

    public Transform transform
    {
        get { return (Transform)components[0]; }
    }

    public bool activeInHierarchy
    {
        get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public static GameObject Find(string name)
    {
        return PlayerLoop.objects.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);
    }

    public void SetActive(bool value)
    {
        activeSelf = value;
    }

    /// <summary>
    /// A transform type, such as RectTransform, takes the place of the object's transform.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        if (component is Transform && components.Count > 0)
            components[0] = component;
        else
            components.Add(component);
        return component;
    }

    public T GetComponent<T>()
    {
        return components.OfType<T>().FirstOrDefault();
    }

    public T[] GetComponentsInChildren<T>()
    {
        return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
    }
}

/// <summary>
/// A part of a GameObject.
/// </summary>
public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform
    {
        get { return gameObject.transform; }
    }

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>()
    {
        return gameObject.GetComponentsInChildren<T>().FirstOrDefault();
    }

    public T[] GetComponentsInChildren<T>()
    {
        return gameObject.GetComponentsInChildren<T>();
    }

    public bool CompareTag(string tag)
    {
        return gameObject.tag == tag;
    }
}

/// <summary>
/// A component that can be switched off.
/// </summary>
public class Behaviour : Component
{
    public bool enabled = true;
}

/// <summary>
/// A script: the player loop calls its messages (Awake, Start, Update...) by name.
/// </summary>
public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public static void print(object message)
    {
        Debug.Log(message);
    }
}

/// <summary>
/// Position, rotation about z and scale; the world position is the parent's plus the local one.
/// </summary>
public class Transform : Component
{
    internal Transform parent;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation;

    public Vector3 position
    {
        get { return parent == null ? localPosition : parent.position + localPosition; }
        set { localPosition = parent == null ? value : value - parent.position; }
    }

    public Vector3 up
    {
        get { return new Vector3(-MathF.Sin(rotation.Radians), MathF.Cos(rotation.Radians)); }
        set { rotation = new Quaternion(MathF.Atan2(-value.x, value.y) * 180f / MathF.PI); }
    }

    public Vector3 right
    {
        get { return new Vector3(MathF.Cos(rotation.Radians), MathF.Sin(rotation.Radians)); }
    }

    public int childCount
    {
        get { return children.Count; }
    }

    public Transform GetChild(int index)
    {
        return children[index];
    }

    public void SetParent(Transform newParent, bool worldPositionStays = true)
    {
        Vector3 worldPosition = position;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        if (worldPositionStays)
            position = worldPosition;
    }
}

/// <summary>
/// The transform of a UI object.
/// </summary>
public class RectTransform : Transform
{
}

/// <summary>
/// Runs the scene: one call a frame, and one that unloads every object. Stand-in only.
/// </summary>
public static class PlayerLoop
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();

    public static void RunFrame()
    {
        Time.frameCount++;
        Time.time += Time.deltaTime;

        // Wake goes through the children, so only the roots are handed to it.
        foreach (GameObject obj in objects.Where(obj => obj.transform.parent == null).ToList())
            Wake(obj);
        foreach (MonoBehaviour behaviour in Live(false))
        {
            behaviour.started = true;
            Send(behaviour, "Start");
        }

        Each("FixedUpdate");
        Physics2D.Simulate();
        Each("Update");
        Each("LateUpdate");
        DestroyPending();
    }

    public static void UnloadScene()
    {
        pendingDestroy.AddRange(objects.Where(obj => obj.transform.parent == null));
        DestroyPending();
    }

    internal static void Wake(GameObject obj)
    {
        foreach (MonoBehaviour behaviour in obj.GetComponentsInChildren<MonoBehaviour>())
        {
            if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }
    }

    internal static void Send(GameObject obj, string message, object argument)
    {
        foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
        {
            if (behaviour.enabled && obj.activeInHierarchy)
                Send(behaviour, message, argument);
        }
    }

    private static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
    {
        MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
    }

    private static List<MonoBehaviour> Live(bool started)
    {
        return objects.Where(obj => obj.activeInHierarchy)
            .SelectMany(obj => obj.components.OfType<MonoBehaviour>())
            .Where(behaviour => behaviour.enabled && behaviour.started == started).ToList();
    }

    private static void Each(string message)
    {
        foreach (MonoBehaviour behaviour in Live(true))
            Send(behaviour, message);
    }

    private static void DestroyPending()
    {
        foreach (GameObject obj in pendingDestroy.ToList())
            Remove(obj);
        pendingDestroy.Clear();
    }

    private static void Remove(GameObject obj)
    {
        if (!objects.Remove(obj))
            return;
        foreach (Transform child in obj.transform.children.ToList())
            Remove(child.gameObject);
        obj.transform.SetParent(null);
        foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>())
        {
            if (behaviour.awoken)
                Send(behaviour, "OnDestroy");
        }
    }
}

/// <summary>
/// Marks a private field that the editor fills in.
/// </summary>
public class SerializeField : Attribute
{
}

/// <summary>
/// Editor heading above a field.
/// </summary>
public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

/// <summary>
/// Editor gap above a field.
/// </summary>
public class SpaceAttribute : Attribute
{
    public SpaceAttribute(float height)
    {
    }
}

/// <summary>
/// Editor hint on a field.
/// </summary>
public class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip)
    {
    }
}
