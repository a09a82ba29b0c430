using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh title scene, plays it with typed commands and reads what it prints.
/// </summary>
public abstract class GameTest
{
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        System.Console.SetOut(output);
        PlayerLoop.UnloadScene();
        GameController.worldState = WorldState.Normal;
        GameController.LastPlayerWon = LastPlayerWon.None;
        GameController.IsSinglePlayer = false;
        Program.BuildTitle();
    }

    protected static void Type(params string[] lines)
    {
        foreach (string line in lines)
            Program.Run(line);
    }

    protected static void Tap(string button)
    {
        Type("press " + button, "wait 1", "release " + button, "wait 1");
    }

    /// <summary>
    /// Starts the level from the title; P1 (player number 1) comes first, then P2 (number 0).
    /// </summary>
    protected static PlayerController[] StartLevel()
    {
        Type("wait 1", "press Space", "wait 1", "release Space", "wait 2");
        return Program.Players;
    }

    protected static void ToCave()
    {
        while (GameController.worldState != WorldState.Cave)
            GameController.ChangeWorldState();
    }

    protected static Rigidbody2D Body(PlayerController player)
    {
        return player.GetComponent<Rigidbody2D>();
    }

    protected static Animator Anim(PlayerController player)
    {
        return player.GetComponent<Animator>();
    }

    protected static GameObject Spawned(string name)
    {
        while (GameObject.Find(name) == null)
            Program.Generator.Generate();
        Type("wait 1");
        return GameObject.Find(name);
    }
}
