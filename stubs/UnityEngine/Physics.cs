// Stand-in for the Unity engine, written for this project: 2D bodies, box colliders, landing,
// collision and trigger messages and raycasts, as far as the game's scripts and its start use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// A moving body: gravity and forces change its velocity, which moves its object.
/// </summary>
public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1f;
    public float mass = 1f;

    public void AddForce(Vector2 force)
    {
        velocity += force * (Time.fixedDeltaTime / mass);
    }
}

/// <summary>
/// Surface settings of a collider.
/// </summary>
public class PhysicsMaterial2D : Object
{
    public float bounciness;
}

/// <summary>
/// An axis-aligned box around the object's position plus offset.
/// </summary>
public abstract class Collider2D : Behaviour
{
    public Vector2 offset;
    public bool isTrigger;
    public PhysicsMaterial2D sharedMaterial;

    protected abstract Vector2 Size { get; }

    public Bounds bounds
    {
        get { return new Bounds(transform.position + (Vector3)offset, Size); }
    }
}

/// <summary>
/// A box collider.
/// </summary>
public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1f, 1f);

    protected override Vector2 Size => size;
}

/// <summary>
/// A capsule collider, taken as its bounding box.
/// </summary>
public class CapsuleCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1f, 1f);

    protected override Vector2 Size => size;
}

/// <summary>
/// A circle collider, taken as its bounding box.
/// </summary>
public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;

    protected override Vector2 Size => new Vector2(radius * 2f, radius * 2f);
}

/// <summary>
/// What OnCollisionEnter2D is told: the other collider.
/// </summary>
public class Collision2D
{
    public Collider2D collider;

    public Transform transform => collider.transform;
}

/// <summary>
/// A raycast's nearest hit; transform is null when nothing was hit.
/// </summary>
public struct RaycastHit2D
{
    public Transform transform;
    public Vector2 normal;
}

/// <summary>
/// The 2D physics world.
/// </summary>
public static class Physics2D
{
    public static Vector2 gravity = new Vector2(0f, -9.81f);

    private static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
    private static HashSet<(GameObject, Collider2D)> contacts = new HashSet<(GameObject, Collider2D)>();
    private static HashSet<(GameObject, GameObject)> overlaps = new HashSet<(GameObject, GameObject)>();

    public static void IgnoreCollision(Collider2D a, Collider2D b)
    {
        ignored.Add((a, b));
        ignored.Add((b, a));
    }

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        RaycastHit2D hit = new RaycastHit2D();
        foreach (Collider2D collider in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
        {
            // Slab test: the ray's span inside the box on each axis, kept within the distance.
            Bounds box = collider.bounds;
            float enter = 0f, exit = distance;
            Vector2 normal = new Vector2();
            for (int axis = 0; axis < 2; axis++)
            {
                float from = axis == 0 ? origin.x : origin.y, step = axis == 0 ? direction.x : direction.y;
                float center = axis == 0 ? box.center.x : box.center.y, extent = axis == 0 ? box.extents.x : box.extents.y;
                if (step == 0f)
                {
                    if (Math.Abs(from - center) > extent)
                        exit = -1f;
                    continue;
                }
                float near = (center - Math.Sign(step) * extent - from) / step;
                if (near > enter)
                {
                    enter = near;
                    normal = axis == 0 ? new Vector2(-Math.Sign(step), 0f) : new Vector2(0f, -Math.Sign(step));
                }
                exit = Math.Min(exit, (center + Math.Sign(step) * extent - from) / step);
            }
            if (enter <= exit)
            {
                distance = enter;
                hit = new RaycastHit2D { transform = collider.transform, normal = normal };
            }
        }
        return hit;
    }

    /// <summary>
    /// One physics step: bodies fall and move, land on solid colliders without a body, and the
    /// contacts and trigger overlaps that started in this step are told to their objects.
    /// </summary>
    internal static void Simulate()
    {
        List<Collider2D> colliders = Colliders();
        HashSet<(GameObject, Collider2D)> touching = new HashSet<(GameObject, Collider2D)>();
        foreach (Rigidbody2D body in PlayerLoop.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList())
        {
            Transform transform = body.transform;
            float startY = transform.position.y, lift = 0f;
            body.velocity += gravity * (body.gravityScale * Time.fixedDeltaTime);
            transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);

            // Every solid collider that a solid collider of the body came down into holds it up.
            foreach (Collider2D own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
            {
                foreach (Collider2D ground in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null && !ignored.Contains((own, c))))
                {
                    float bottom = own.bounds.center.y - own.bounds.extents.y;
                    float top = ground.bounds.center.y + ground.bounds.extents.y;
                    if (body.velocity.y <= 0f && Overlap(own, ground) && bottom - (transform.position.y - startY) >= top - 0.01f)
                    {
                        lift = Math.Max(lift, top - bottom);
                        touching.Add((body.gameObject, ground));
                    }
                }
            }
            if (lift > 0f)
            {
                transform.position += new Vector3(0f, lift);
                body.velocity = new Vector2(body.velocity.x, 0f);
            }
        }
        foreach ((GameObject obj, Collider2D other) in touching.Except(contacts).ToList())
            PlayerLoop.Send(obj, "OnCollisionEnter2D", new Collision2D { collider = other });
        contacts = touching;

        Dictionary<(GameObject, GameObject), Collider2D> overlapping = new Dictionary<(GameObject, GameObject), Collider2D>();
        foreach (Collider2D a in colliders)
        {
            foreach (Collider2D b in colliders)
            {
                if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && !ignored.Contains((a, b)) && Overlap(a, b))
                    overlapping.TryAdd((a.gameObject, b.gameObject), b);
            }
        }
        foreach (KeyValuePair<(GameObject, GameObject), Collider2D> pair in overlapping.Where(p => !overlaps.Contains(p.Key)).ToList())
            PlayerLoop.Send(pair.Key.Item1, "OnTriggerEnter2D", pair.Value);
        overlaps = overlapping.Keys.ToHashSet();
    }

    private static bool Overlap(Collider2D a, Collider2D b)
    {
        Bounds p = a.bounds, q = b.bounds;
        return Math.Abs(p.center.x - q.center.x) < p.extents.x + q.extents.x
            && Math.Abs(p.center.y - q.center.y) < p.extents.y + q.extents.y;
    }

    private static List<Collider2D> Colliders()
    {
        return PlayerLoop.objects.Where(obj => obj.activeInHierarchy)
            .SelectMany(obj => obj.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
    }
}
