/*
 * Builds the level as a chain of prefab pieces laid out left to right. Start measures each prefab
 * once on a temporary copy, then places the optional start piece at WorldEndPoint. Each Generate
 * call, from code or by setting Spawn, places a random piece at WorldEndPoint and advances that
 * point by the piece's length. It then destroys the oldest generated pieces beyond
 * MaxNumberOfParts.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldGenerator : MonoBehaviour
{
    public GameObject StartWorldPartPrefab;
    public GameObject[] WorldPartsPrefabs;
    private SpawnableWorldPart[] WorldParts;
    public float YOffset = -8;

    public float WorldEndPoint;

    public int MaxNumberOfParts = 7;

    public bool Spawn;
    private Queue<GameObject> LiveParts = new Queue<GameObject>();

    private void Start()
    {
        WorldParts = new SpawnableWorldPart[WorldPartsPrefabs.Length];
        for (int i = 0; i < WorldPartsPrefabs.Length; i++)
        {
            // The copy sits at the origin so its measured bounds are relative to its pivot.
            GameObject tempInstance = Instantiate(WorldPartsPrefabs[i], Vector3.zero, Quaternion.identity);
            WorldParts[i] = new SpawnableWorldPart { Prefab = WorldPartsPrefabs[i] };
            var worldPart = tempInstance.GetComponent<WorldPart>();
            WorldParts[i].MaxX = worldPart.CalculateMaxX();
            WorldParts[i].MinX = worldPart.CalculateMinX();
            // Length is the right edge measured from the pivot, so a piece is assumed to start at
            // its pivot: MaxX 20 advances WorldEndPoint by 20.
            WorldParts[i].Length = WorldParts[i].MaxX;
            Destroy(tempInstance);
        }

        if (StartWorldPartPrefab != null)
        {
            var wP = Instantiate(StartWorldPartPrefab, Vector3.zero, Quaternion.identity);
            float length = wP.GetComponent<WorldPart>().CalculateMaxX();
            wP.transform.position = Vector3.right * WorldEndPoint + Vector3.up * YOffset;
            // The start piece is not queued, so cleanup never removes it.
            WorldEndPoint += length;
        }
    }

    public void Update()
    {
        if (Spawn)
        {
            Generate();
            Spawn = false;
        }

        Debug.DrawLine(Vector3.right * WorldEndPoint + Vector3.up * 0, Vector3.right * WorldEndPoint + Vector3.up * 10, Color.red);
    }

    public void Generate()
    {
        SpawnableWorldPart wP = GetNextWorldPart();
        Vector3 center = new Vector3(WorldEndPoint, 0, 1) + Vector3.up * YOffset;

        GameObject part = Instantiate(wP.Prefab, center, Quaternion.identity);
        WorldEndPoint += wP.Length;
        LiveParts.Enqueue(part);
        RunCleanUp();
    }

    public void RunCleanUp()
    {
        // Oldest first: with 7 allowed, the eighth generated piece removes the first.
        while (LiveParts.Count > MaxNumberOfParts)
        {
            Destroy(LiveParts.Dequeue());
        }
    }

    private SpawnableWorldPart GetNextWorldPart()
    {
        // Needs at least one prefab, since the index range is empty otherwise.
        return WorldParts[Random.Range(0, WorldParts.Length)];
    }

    public class ParallaxLayer
    {
        public float Distance;
        public GameObject[] Prefabs;
    }

    private class SpawnableWorldPart
    {
        public GameObject Prefab;
        public float Length;
        public float MinX;
        public float MaxX;
    }
}
