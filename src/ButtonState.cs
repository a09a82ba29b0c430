/*
 * Phases of a virtual button that the player's input code sets each frame.
 */
using UnityEngine;

public enum ButtonState
{
    Normal,
    Down,
    Held,
    Up
}
