/*
 * Outcome of the last match, kept in GameController and read by the title screen.
 */
using UnityEngine;

public enum LastPlayerWon
{
    None,
    Player1,
    Player2
}
