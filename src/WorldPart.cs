/*
 * Measures a piece's horizontal extent from the world-space bounds of the 2D colliders on it and
 * its children. WorldGenerator uses the right edge as piece length.
 */
using UnityEngine;

public class WorldPart : MonoBehaviour
{
    public Vector3 CalculateCenter()
    {
        return transform.position;
    }

    public float CalculateMaxX()
    {
        // Center plus extent gives each collider's right edge.
        Collider2D[] Colliders = transform.GetComponentsInChildren<Collider2D>();
        // With no colliders found, the result stays float.MinValue.
        Vector2 maxValue = new Vector2(float.MinValue, float.MinValue);
        for (int i = 0; i < Colliders.Length; i++)
        {
            if (Colliders[i].bounds.extents.x + Colliders[i].bounds.center.x > maxValue.x)
            {
                maxValue.x = Colliders[i].bounds.extents.x + Colliders[i].bounds.center.x;
            }
        }
        Debug.Log(gameObject.name + ": max: " + maxValue.x);
        return maxValue.x;
    }

    public float CalculateMinX()
    {
        Collider2D[] Colliders = transform.GetComponentsInChildren<Collider2D>();
        // With no colliders found, the result stays float.MaxValue.
        Vector2 minValue = new Vector2(float.MaxValue, float.MaxValue);
        for (int i = 0; i < Colliders.Length; i++)
        {
            if (Colliders[i].bounds.center.x - Colliders[i].bounds.extents.x < minValue.x)
            {
                minValue.x = Colliders[i].bounds.center.x - Colliders[i].bounds.extents.x;
            }
        }
        return minValue.x;
    }
}
