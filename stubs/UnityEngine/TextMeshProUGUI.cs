// Stand-in for the Unity engine, written for this project: the UI text of TextMesh Pro.
namespace TMPro;

/// <summary>
/// A UI text.
/// </summary>
public class TextMeshProUGUI : UnityEngine.Behaviour
{
    public string text;
}
