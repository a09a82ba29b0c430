/*
 * Two ways to place parallax background pieces: at random or one after another.
 */
using UnityEngine;

public enum ParallaxBackgroundSpawnType
{
    Randomly,
    AfterEachother
}
