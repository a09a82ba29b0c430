using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide state that outlives the scenes: the current world, the last match's winner and the
/// shared run speed.
/// </summary>
public static class GameController
{
    public static WorldState worldState;
    public static LastPlayerWon LastPlayerWon;
    public static float GlobalMoveSpeed = 1f;
    public static bool IsSinglePlayer = false;

    public static event System.Action<WorldState> WorldStateChanged;

    /// <summary>
    /// Moves to a random world other than the current one; the cave is only among the picks when
    /// unlock is true.
    /// </summary>
    public static void ChangeWorldState(bool unlock = true)
    {
        List<WorldState> worlds = new List<WorldState>();

        foreach (WorldState world in System.Enum.GetValues(typeof(WorldState)))
        {
            if (world != worldState && (unlock || world != WorldState.Cave))
                worlds.Add(world);
        }

        worldState = worlds[Random.Range(0, worlds.Count)];
        WorldStateChanged?.Invoke(worldState);
    }
}
