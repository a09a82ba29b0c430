/*
 * Sound effect IDs for AudioController.Play; numbering starts at 1, so 0 names none.
 */
using UnityEngine;

public enum GameAudio
{
    Jump = 1,
    Stumble,
    ChangeDimension,
    ChargePickUp,
    StartLevel,
    Tackle,
    PlayerDeath
}
