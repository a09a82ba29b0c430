/*
 * Places a spawned object at start and after each world change. In the Cave world it goes to a
 * fixed height; otherwise it may get a random Y between MinimumY and MaximumY. Scale is randomized
 * whenever GiveRandomPos runs with the option set. OnWorldStateChanged is protected and virtual,
 * open to overriding.
 */
using UnityEngine;

public class SpawnRandomizer : MonoBehaviour
{
    [Header("Scale")]
    public bool RandomizeScale = false;

    public float MinimumScale = 1f;
    public float MaximumScale = 2f;

    [Header("Y Position")]
    public bool RandomizeY = false;

    public float MinimumY = 0f;
    public float MaximumY = 5f;

    private void Start()
    {
        GameController.WorldStateChanged += OnWorldStateChanged;
        // Outside the cave this already rolls a position, and the next call rolls again; the
        // second roll stands.
        OnWorldStateChanged(GameController.worldState);
        GiveRandomPos();
    }

    private void GiveRandomPos()
    {
        if (RandomizeScale)
            transform.localScale = Vector3.one * Random.Range(MinimumScale, MaximumScale);

        // In the cave, the height is left to OnWorldStateChanged.
        if (GameController.worldState == WorldState.Cave) return;

        if (RandomizeY)
            transform.position = new Vector2(transform.position.x, Random.Range(MinimumY, MaximumY));
    }

    protected virtual void OnWorldStateChanged(WorldState worldState)
    {
        // Reads GameController.worldState rather than the parameter.
        if (GameController.worldState == WorldState.Cave)
        {
            transform.position = new Vector3(transform.position.x, 13.22f);
        }
        else
        {
            GiveRandomPos();
        }
    }

    private void OnDestroy()
    {
        GameController.WorldStateChanged -= OnWorldStateChanged;
    }
}
