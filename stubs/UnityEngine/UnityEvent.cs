// Stand-in for the Unity engine, written for this project: the UnityEvent that the editor wires to listeners.
namespace UnityEngine.Events;

/// <summary>
/// A listener of a UnityEvent.
/// </summary>
public delegate void UnityAction();

/// <summary>
/// An event that the editor wires to listeners.
/// </summary>
public class UnityEvent
{
    private UnityAction listeners;

    public void AddListener(UnityAction call)
    {
        listeners += call;
    }

    public void Invoke()
    {
        listeners?.Invoke();
    }
}
