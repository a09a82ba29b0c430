/*
 * The worlds players switch between; in Cave, players swim instead of running.
 */
using UnityEngine;

public enum WorldState
{
    Normal,
    Wild,
    Gloomy,
    Cave
}
