/*
 * Lists input setups: one controller, keyboard, two controllers, or keyboard plus controller.
 */
using UnityEngine;

public enum Controls
{
    Controller,
    Keyboard,
    TwoControllers,
    KeyboardAndController
}
